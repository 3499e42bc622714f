/*
 * Reads binary values from a stream or a byte array on top of BinaryReader, and can undo
 * big-endian byte order. Each numeric override gets its exact byte count from base.ReadBytes,
 * reverses the array when the order is BIG_ENDIAN, then converts it with BitConverter. The order
 * is fixed at construction and shared by every read. Seek and Position act directly on the
 * underlying stream, so callers can jump between fields and read from any offset.
 */
using System;
using System.Linq;
using System.IO;

namespace CaldaRel.Data
{
    /// <summary>
    /// ByteBufferReader
    /// </summary>
    public class ByteBufferReader : BinaryReader
    {
        /// <summary>
        /// Set once by either constructor and checked by every override; any value other than
        /// BIG_ENDIAN leaves the bytes in stream order.
        /// </summary>
        private ByteOrder mByteOrder;
        /// <summary>
        /// Never assigned or used.
        /// </summary>
        private object lockFunc;
        /// <summary>
        /// Each read replaces these with the array ReadBytes returns, so the arrays created here
        /// are never the ones read into.
        /// </summary>
        private byte[] a16 = new byte[2];
        private byte[] a32 = new byte[4];
        private byte[] a64 = new byte[8];

        public ByteBufferReader(Stream stream, ByteOrder byteOrder) : base(stream)
        {
            this.mByteOrder = byteOrder;
        }

        /// <summary>
        /// The array is wrapped in a MemoryStream, so reading starts at index 0 and Position counts
        /// from the start of the array.
        /// </summary>
        public ByteBufferReader(Byte[] input, ByteOrder byteOrder) : base(new MemoryStream(input))
        {
            this.mByteOrder = byteOrder;
        }

        public override int ReadInt32()
        {
            // ReadBytes can return fewer bytes at the end of the stream. BitConverter then throws
            // ArgumentException, not EndOfStreamException.
            this.a32 = base.ReadBytes(4);
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                // For bytes 00 00 03 E7, big-endian mode gives 999.
                Array.Reverse(this.a32);
            }
            return BitConverter.ToInt32(this.a32, 0);
        }

        public override short ReadInt16()
        {
            this.a16 = base.ReadBytes(2);
            // Works like ReadInt32 with two bytes: in big-endian mode, 01 02 gives 258.
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                Array.Reverse(this.a16);
            }
            return BitConverter.ToInt16(this.a16, 0);
        }

        public override long ReadInt64()
        {
            // All eight bytes are reversed, so in big-endian mode the first stream byte becomes
            // the most significant byte.
            this.a64 = base.ReadBytes(8);
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                Array.Reverse(this.a64);
            }
            return BitConverter.ToInt64(this.a64, 0);
        }

        public override uint ReadUInt32()
        {
            this.a32 = base.ReadBytes(4);
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                Array.Reverse(this.a32);
            }
            return BitConverter.ToUInt32(this.a32, 0);
        }
        public override int Read(byte[] buffer, int index, int count)
        {
            int read = base.Read(buffer, index, count);
            // The whole run is reversed as one block, not value by value: reading two 4-byte
            // values at once swaps their order as well as their bytes.
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                // The bytes just read into the caller's buffer are reversed in place.
                Array.Reverse(buffer, index, read);
            }
            return read;
        }
        public override int Read(char[] buffer, int index, int count)
        {
            int read = base.Read(buffer, index, count);
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                // The characters just read into the caller's buffer are reversed in place.
                Array.Reverse(buffer, index, read);
            }
            return read;
        }
        public override char[] ReadChars(int count)
        {
            char[] chars = base.ReadChars(count);
            // The base reader decodes the characters with its encoding first, so the reversal
            // reorders whole characters, not the bytes inside them.
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                // Reverses the order of the decoded characters, the mirror of the writer's
                // char-array handling.
                Array.Reverse(chars);
            }
            return chars;
        }

        public override double ReadDouble()
        {
            // Floating-point values get the same reversal as integers, so the IEEE bit pattern is
            // put in host order before conversion.
            this.a64 = base.ReadBytes(8);
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                Array.Reverse(this.a64);
            }
            return BitConverter.ToDouble(this.a64, 0);
        }
        public override float ReadSingle()
        {
            this.a32 = base.ReadBytes(4);
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                Array.Reverse(this.a32);
            }
            return BitConverter.ToSingle(this.a32, 0);
        }
        public override UInt16 ReadUInt16()
        {
            this.a16 = base.ReadBytes(2);
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                Array.Reverse(this.a16);
            }
            return BitConverter.ToUInt16(this.a16, 0);
        }

        public override UInt64 ReadUInt64()
        {
            this.a64 = base.ReadBytes(8);
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                Array.Reverse(this.a64);
            }
            return BitConverter.ToUInt64(this.a64, 0);
        }

        /// <summary>
        /// Seek to the specific position
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="origin"></param>
        public void Seek(long offset, SeekOrigin origin)
        {
            // Unlike Stream.Seek, no position is returned; the next read starts at the new offset.
            this.BaseStream.Seek(offset, origin);
        }
        /// <summary>
        /// Get current stream position
        /// </summary>
        public long Position
        {
            get
            {
                // This is the offset where the next read will begin.
                return this.BaseStream.Position;
            }
        }
    }
}
