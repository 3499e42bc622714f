using System;
using System.Collections.Generic;

namespace CaldaRel.Data
{
    /// <summary>
    /// IcmFlashUrlStruct
    /// </summary>
    public class IcmFlashUrlStruct
    {
        /// <summary>
        /// Hardware Serial Number
        /// </summary>
        public string HardwareSerialNumber = "";
        /// <summary>
        /// ECU Checking Version IP CALID
        /// </summary>
        public string EcuCheckVersion = "";
        /// <summary>
        /// IcmFlashStatus
        /// </summary>
        public IcmFlashStatus Status = IcmFlashStatus.None;
        /// <summary>
        /// Request IP Partly Re-flashing Flag
        /// </summary>
        public bool HasControlPoint;
        /// <summary>
        /// ECU Swap Serial Number
        /// key-Name
        /// value-CALID
        /// </summary>
        public Dictionary<string, string> CalibrationFiles = new Dictionary<string, string>();
        /// <summary>
        /// ECU Swap Serial Number
        /// key-Name
        /// value-CALID
        /// </summary>
        public Dictionary<string, string> SoftwareFiles = new Dictionary<string, string>();
        /// <summary>
        /// Dictionary for Icm and ECU each Msg ShowSignal
        /// key-Name
        /// value-Flag
        /// </summary>
        public Dictionary<string, bool> DisplayMemoShowFalgs = new Dictionary<string, bool>();
        /// <summary>
        /// Dictionary for Icm and ECU each Msg
        /// key-Name
        /// value-Msg
        /// </summary>
        public Dictionary<string, string> DisplayMemos = new Dictionary<string, string>();
        /// <summary>
        /// Request Password
        /// </summary>
        public string Password = "";
        /// <summary>
        /// EngineCode
        /// </summary>
        public string EngineCode = "";

        /// <summary>
        /// Clear
        /// </summary>
        public void Clear()
        {
            HardwareSerialNumber = "";
            EcuCheckVersion = "";
            Status = IcmFlashStatus.None;
            CalibrationFiles.Clear();
            SoftwareFiles.Clear();
            HasControlPoint = false;
            DisplayMemoShowFalgs.Clear();
            DisplayMemos.Clear();
            Password = "";
            EngineCode = "";
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public IcmFlashUrlStruct Clone()
        {
            // Copy: all four dictionaries are duplicated from the source, so Clear on either
            // object leaves the other intact.
            var clone = (IcmFlashUrlStruct)MemberwiseClone();
            clone.CalibrationFiles = new Dictionary<string, string>(CalibrationFiles, CalibrationFiles.Comparer);
            clone.SoftwareFiles = new Dictionary<string, string>(SoftwareFiles, SoftwareFiles.Comparer);
            clone.DisplayMemoShowFalgs = new Dictionary<string, bool>(DisplayMemoShowFalgs, DisplayMemoShowFalgs.Comparer);
            clone.DisplayMemos = new Dictionary<string, string>(DisplayMemos, DisplayMemos.Comparer);
            return clone;
        }
    }
}
