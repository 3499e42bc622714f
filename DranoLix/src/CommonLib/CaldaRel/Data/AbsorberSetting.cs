namespace CommonLib.CaldaRel.Data
{
    /// <summary>
    /// Compress and extend values of one absorber in one mode, read from MelsaZo memory.
    /// </summary>
    public class AbsorberSetting
    {
        public int CompressValue;
        public int ExtendValue;
    }
}
