/*
 * Holds the IPE unit's memory settings: brightness for sun and night mode, the valve open/close
 * mode, and an RPM, TPS and delay value for each of three auto modes.
 */
namespace CommonLib.CaldaRel.Data
{
    /// <summary>
    /// Settings read from the IPE unit's memory, one field per setting id (BLEWrapper.SetRWMemoryValue).
    /// </summary>
    public class IPEReadWriteMemoryValue
    {
        public bool IsReadWriteOK;
        public int SunModeBrightnessValue;
        public int NightModeBrightnessValue;
        public int ValveNormalOpenCloseMode;
        public int AutoMode1RPM;
        public float AutoMode1TPS;
        public int AutoMode1DelayTime;
        public int AutoMode2RPM;
        public float AutoMode2TPS;
        public int AutoMode2DelayTime;
        public int AutoMode3RPM;
        public float AutoMode3TPS;
        public int AutoMode3DelayTime;

        /// <summary>
        /// Resets every setting to zero and IsReadWriteOK to false, so a success flag from an
        /// earlier read does not survive a reset.
        /// </summary>
        public void Clear()
        {
            IsReadWriteOK = false;
            SunModeBrightnessValue = NightModeBrightnessValue = ValveNormalOpenCloseMode = 0;
            AutoMode1RPM = AutoMode1DelayTime = AutoMode2RPM = AutoMode2DelayTime = AutoMode3RPM = AutoMode3DelayTime = 0;
            AutoMode1TPS = AutoMode2TPS = AutoMode3TPS = 0f;
        }
    }
}
