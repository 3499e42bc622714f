using System;
using System.Linq;
using System.Text;
using System.IO;

namespace CaldaRel.Data
{
    /// <summary>
    /// ByteBufferWriter
    /// </summary>
    public class ByteBufferWriter : BinaryWriter
    {
        private ByteOrder mByteOrder;
        /// <summary>
        /// These buffers are replaced on each call with the array BitConverter returns, so their
        /// starting size is never used.
        /// </summary>
        private byte[] a16 = new byte[2];
        private byte[] a32 = new byte[4];
        private byte[] a64 = new byte[8];

        /// <summary>
        /// ByteBufferWriter
        /// </summary>
        /// <param name="stream"></param>
        public ByteBufferWriter(Stream stream)
            : base(stream)
        {
        }

        /// <summary>
        /// ByteBufferWriter
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="byteOrder"></param>
        public ByteBufferWriter(Stream stream, ByteOrder byteOrder)
            : base(stream)
        {
            // The one-argument constructor leaves the order at the enum default, so it only writes
            // big-endian if that default is BIG_ENDIAN.
            this.mByteOrder = byteOrder;
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="value"></param>
        public override void Write(double value)
        {
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                // Reverses the bytes, then writes them through the base writer, which is
                // little-endian. For 1.0, the stream gets 3F F0 00 … 00.
                this.a64 = BitConverter.GetBytes(value);
                Array.Reverse(this.a64);
                value = BitConverter.ToDouble(this.a64, 0);
            }
            base.Write(value);
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="buffer"></param>
        public override void Write(byte[] buffer)
        {
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                // A reversed copy is written; the caller's array is left as it is.
                buffer = (byte[])buffer.Clone();
                Array.Reverse(buffer);
            }
            base.Write(buffer);
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="index"></param>
        /// <param name="count"></param>
        public override void Write(byte[] buffer, int index, int count)
        {
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                // Only the slice is reversed, in a copy: with index 0 and count 2 on {1,2,3}, the
                // bytes written are 2 1.
                buffer = buffer.AsSpan(index, count).ToArray();
                index = 0;
                Array.Reverse(buffer);
            }
            base.Write(buffer, index, count);
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="chars"></param>
        public override void Write(char[] chars)
        {
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                // Reverses the character order, not the bytes inside each character, in a copy.
                chars = (char[])chars.Clone();
                Array.Reverse(chars);
            }
            base.Write(chars);
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="chars"></param>
        /// <param name="index"></param>
        /// <param name="count"></param>
        public override void Write(char[] chars, int index, int count)
        {
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                // Only the slice is reversed, in a copy, as with byte arrays.
                chars = chars.AsSpan(index, count).ToArray();
                index = 0;
                Array.Reverse(chars);
            }
            base.Write(chars, index, count);
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="value"></param>
        public override void Write(float value)
        {
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                this.a32 = BitConverter.GetBytes(value);
                Array.Reverse(this.a32);
                value = BitConverter.ToSingle(this.a32, 0);
            }
            base.Write(value);
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="value"></param>
        public override void Write(int value)
        {
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                // For 0x01020304, the stream gets 01 02 03 04 in big-endian mode.
                this.a32 = BitConverter.GetBytes(value);
                Array.Reverse(this.a32);
                value = BitConverter.ToInt32(this.a32, 0);
            }
            base.Write(value);
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="value"></param>
        public override void Write(short value)
        {
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                this.a16 = BitConverter.GetBytes(value);
                Array.Reverse(this.a16);
                value = BitConverter.ToInt16(this.a16, 0);
            }
            base.Write(value);
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="value"></param>
        public override void Write(long value)
        {
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                this.a64 = BitConverter.GetBytes(value);
                Array.Reverse(this.a64);
                value = BitConverter.ToInt64(this.a64, 0);
            }
            base.Write(value);
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="value"></param>
        public override void Write(uint value)
        {
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                this.a32 = BitConverter.GetBytes(value);
                Array.Reverse(this.a32);
                value = BitConverter.ToUInt32(this.a32, 0);
            }
            base.Write(value);
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="value"></param>
        public override void Write(ulong value)
        {
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                this.a64 = BitConverter.GetBytes(value);
                Array.Reverse(this.a64);
                value = BitConverter.ToUInt64(this.a64, 0);
            }
            base.Write(value);
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="value"></param>
        public override void Write(ushort value)
        {
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                this.a16 = BitConverter.GetBytes(value);
                Array.Reverse(this.a16);
                value = BitConverter.ToUInt16(this.a16, 0);
            }
            base.Write(value);
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="value"></param>
        public override void Write(decimal value)
        {
            if (this.mByteOrder == ByteOrder.BIG_ENDIAN)
            {
                // The decimal's own 16 bytes (lo, mid, hi, flags) are written in reversed order.
                byte[] bytes = decimal.GetBits(value).SelectMany(BitConverter.GetBytes).ToArray();
                Array.Reverse(bytes);
                base.Write(bytes);
                return;
            }
            base.Write(value);
        }

        /// <summary>
        /// Seek
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="origin"></param>
        public void Seek(long offset, SeekOrigin origin)
        {
            // Moves the base stream directly, bypassing the writer's buffered state.
            this.BaseStream.Seek(offset, origin);
        }

        /// <summary>
        /// Position
        /// </summary>
        public long Position
        {
            get
            {
                return this.BaseStream.Position;
            }
        }
    }
}
