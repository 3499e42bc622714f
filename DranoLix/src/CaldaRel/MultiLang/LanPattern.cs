namespace CaldaRel.MultiLang
{
    /// <summary>
    /// LanPattern
    /// </summary>
    public class LanPattern : LanStringMap
    {
        /// <summary>
        /// LanPattern
        /// </summary>
        /// <param name="appLan"></param>
        public LanPattern(AppLanguage appLan)
            : base("Lan/Lan_Pattern display data_Motor", appLan)
        {
        }

        /// <summary>
        /// LanPattern
        /// </summary>
        public LanPattern()
            : this(AppLanguage.EN)
        {
        }
    }
}
