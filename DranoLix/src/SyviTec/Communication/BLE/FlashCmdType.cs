namespace SyviTec.Communication.BLE
{
    /// <summary> 刷新命令種類 (second byte of the F7 flash commands) </summary>
    public enum FlashCmdType
    {
        CheckFlashFileIsExist = 0,
        GetFlashProgress = 1,
        CheckFlashEcuChipType = 2
    }
}
