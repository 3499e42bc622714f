// Stand-in for java.util.UUID (Mono.Android Java.Util.UUID): a 128-bit id parsed from and printed as text.
using System;
using System.Globalization;

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        public long MostSignificantBits { get; }

        public long LeastSignificantBits { get; }

        public UUID(long mostSigBits, long leastSigBits)
        {
            MostSignificantBits = mostSigBits;
            LeastSignificantBits = leastSigBits;
        }

        public static UUID FromString(string name)
        {
            string[] parts = name.Split('-');
            if (parts.Length != 5) { throw new ArgumentException("Invalid UUID string: " + name); }
            // A part that is not hex throws FormatException here, where Java throws
            // NumberFormatException, an IllegalArgumentException.
            long[] p = Array.ConvertAll(parts, s => long.Parse(s, NumberStyles.HexNumber));
            return new UUID((p[0] << 32) | (p[1] << 16) | p[2], (p[3] << 48) | p[4]);
        }

        public override bool Equals(object obj) =>
            obj is UUID u && u.MostSignificantBits == MostSignificantBits && u.LeastSignificantBits == LeastSignificantBits;

        public override int GetHashCode() => (MostSignificantBits ^ LeastSignificantBits).GetHashCode();

        public override string ToString()
        {
            ulong m = (ulong)MostSignificantBits, l = (ulong)LeastSignificantBits;
            return string.Format("{0:x8}-{1:x4}-{2:x4}-{3:x4}-{4:x12}", m >> 32, (m >> 16) & 0xFFFF, m & 0xFFFF, l >> 48, l & 0xFFFFFFFFFFFFUL);
        }
    }
}
