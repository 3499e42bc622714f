/*
 * Function codes of control commands: None is 0, and the rest run from 0xF0 to 0xF5. The four
 * members after the existing comment are alias names for these same values, two of them for
 * RecordActiveMode.
 */
namespace tw.com.kc.data.cmd
{
    /// <summary>
    /// 控制指令之功能
    /// </summary>
    public enum CtrlCmdFunction
    {
        None = 0,
        ProfessionalPermission = 0xF0,
        EcuSupportedLvItemsRequestMode = 0xF1,
        RemoteSelectedLvItemsActiveMode = 0xF2,
        RecordActiveMode = 0xF3,
        ExitProfessionalMode = 0xF4,
        BleConnectionStatus = 0xF5,
        //004 使用的名稱
        CCF_MHR3_0_CHANGE_TO_RECORD_MODE = RecordActiveMode,
        /// <summary>
        /// Shares 0xF3 with the member above, so ToString cannot tell the two names apart.
        /// </summary>
        CCF_MHR3_0_ACK_CHANGE_TO_RECORD_MODE = RecordActiveMode,
        CCF_STOP_PROFESSIONAL_DATA_RECORDING = RemoteSelectedLvItemsActiveMode,
        KcCtrlCmd_SetEDIT = ExitProfessionalMode,
    }
}
