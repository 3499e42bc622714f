/*
 * Diagnostic service request IDs backed by a byte, so a member casts straight to the byte it
 * names. For example, (byte)ServiceId.ReadDataByLocalIdentifier gives 0x21, and TesterPresent
 * gives 0x3E.
 */
using System;

namespace CaldaRel
{
  [Serializable]
  public enum ServiceId : byte
  {
    /// <summary>
    /// Zero is what an unset ServiceId field holds, so it stands for no chosen service.
    /// </summary>
    Invalid = 0,
    StartDiagnosticSession = 0x10,
    ECUReset = 0x11,
    ReadEreezeFrameData = 0x12,
    ReadDiagnosticTroubleCodes = 0x13,
    ClearDiagnosticlnformation = 0x14,
    ReadStatusOfDiagnosticTroubleCodes = 0x17,
    ReadDiagnosticTroubleCodesByStatus = 0x18,
    ReadECUIdentification = 0x1A,
    StopDiagnosticSession = 0x20,
    ReadDataByLocalIdentifier = 0x21,
    ReadDataByCommonIdentifier = 0x22,
    ReadMemoryByAddress = 0x23,
    SetDataRates = 0x26,
    SecurityAccess = 0x27,
    DynamicallyDefineLocalIdentifier = 0x2C,
    WriteDataByCommonIdentifier = 0x2E,
    InputOutputControlByCommonIdentifier = 0x2F,
    InputOutputControlByLocalIdentifier = 0x30,
    StartRoutineByLocalIdentifier = 0x31,
    StopRoutineByLocalIdentifier = 0x32,
    RequestRoutineResuItsByLocalIdentitier = 0x33,
    RequestDownload = 0x34,
    RequestUpload = 0x35,
    TransferData = 0x36,
    RequestTransferExit = 0x37,
    StartRoutineByAddress = 0x38,
    StopRoutineByAddress = 0x39,
    RequestRoutineResuItsByAddress = 0x3A,
    WriteDataByLocalIdentifier = 0x3B,
    WriteMemoryByAddress = 0x3D,
    TesterPresent = 0x3E,
    //k-9
    EscCode1 = 0x80
  }
}
