using System;
using System.Collections.Generic;

namespace CaldaRel.Utilities
{
    /// <summary> Byte array helpers for the VDI commands. </summary>
    public static class BytesTools
    {
        /// <summary> The 4 bytes of a number, most significant first when bigEndian. </summary>
        public static byte[] ConvertNumberToBytes(uint value, bool bigEndian)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (bigEndian == BitConverter.IsLittleEndian) { Array.Reverse(bytes); }
            return bytes;
        }

        /// <summary> Reads a number of type T from the start of the bytes. </summary>
        public static T ConvertBytesToNumber<T>(byte[] bytes, bool bigEndian) where T : struct
        {
            int size = System.Runtime.InteropServices.Marshal.SizeOf<T>();
            byte[] raw = new byte[size];
            Array.Copy(bytes, raw, size);
            if (bigEndian == BitConverter.IsLittleEndian) { Array.Reverse(raw); }
            return System.Runtime.InteropServices.MemoryMarshal.Read<T>(raw);
        }

        /// <summary> Cuts the bytes into pieces of at most size bytes. </summary>
        public static List<byte[]> SplitByteArray(byte[] bytes, int size)
        {
            var result = new List<byte[]>();
            for (int i = 0; i < bytes.Length; i += size)
            {
                byte[] piece = new byte[Math.Min(size, bytes.Length - i)];
                Array.Copy(bytes, i, piece, 0, piece.Length);
                result.Add(piece);
            }
            return result;
        }
    }
}
