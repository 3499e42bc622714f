namespace CaldaRel.Utilities
{
    /// <summary> Binary-coded decimal helpers. </summary>
    public static class BcdUtils
    {
        /// <summary> None: packed, two digits per byte; BCD_UP: unpacked, one digit per byte. </summary>
        public enum BcdType { None, BCD_UP }

        /// <summary> Digits are read most significant first, e.g. packed 0x12 0x34 gives 1234. </summary>
        public static long ToLong(byte[] datas, BcdType type)
        {
            long result = 0;
            foreach (byte b in datas)
            {
                if (type == BcdType.BCD_UP)
                    result = result * 10 + (b & 0x0F);
                else
                    result = result * 100 + (b >> 4) * 10 + (b & 0x0F);
            }
            return result;
        }
    }
}
