/*
 * Reads multi-byte integers from a stream or byte array in big-endian (network) order on a
 * little-endian host. BinaryReader first reads its little-endian value, and
 * IPAddress.NetworkToHostOrder then swaps the bytes. The array reader and the positional readers
 * both call the overridden methods, so they share this byte order. Positional reads move the
 * shared stream position, so a later plain read continues right after the value just read.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace CaldaRel.Database
{
   public class IcmBinaryReader:BinaryReader
    {
        public IcmBinaryReader(Stream input, Encoding encoding) : base(input, encoding)
        {
        }

        public IcmBinaryReader(Stream input) : base(input)
        {
        }

        public IcmBinaryReader(byte[] datas) : base(new MemoryStream(datas))
        {
        }

        public IcmBinaryReader(byte[] datas, Encoding encoding) : base(new MemoryStream(datas), encoding)
        {
        }

        /// <summary>
        /// Reads length consecutive values through the overridden ReadUInt32, so each one is
        /// big-endian; a length of zero returns an empty array.
        /// </summary>
        public UInt32[] ReadUInt32Array(int length)
        {
            UInt32[] results = new UInt32[length];
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = ReadUInt32();
            }
            return results;
        }

        public override short ReadInt16()
        {
            return (short)IPAddress.NetworkToHostOrder(base.ReadInt16());
        }

        public override int ReadInt32()
        {
            return (int)IPAddress.NetworkToHostOrder(base.ReadInt32());
        }

        public override long ReadInt64()
        {
            return IPAddress.NetworkToHostOrder(base.ReadInt64());
        }

        public override ushort ReadUInt16()
        {
            // NetworkToHostOrder has only signed overloads, so the value is cast to short and
            // back, keeping its bit pattern; for example, bytes 01 02 give 258.
            return (ushort)IPAddress.NetworkToHostOrder((short)base.ReadUInt16());
        }

        public override uint ReadUInt32()
        {
            return (uint)IPAddress.NetworkToHostOrder((int)base.ReadUInt32());
        }

        public override ulong ReadUInt64()
        {
            return (ulong)IPAddress.NetworkToHostOrder((long)base.ReadUInt64());
        }

        public short ReadInt16(int pos)
        {
            // Seeks from the start of the stream, so pos is an absolute offset and the stream must
            // support seeking.
            BaseStream.Seek(pos, SeekOrigin.Begin);
            return this.ReadInt16();
        }

        public int ReadInt32(int pos)
        {
            BaseStream.Seek(pos, SeekOrigin.Begin);
            return this.ReadInt32();
        }

        public long ReadInt64(int pos)
        {
            BaseStream.Seek(pos, SeekOrigin.Begin);
            return this.ReadInt64();
        }

        public ushort ReadUInt16(int pos)
        {
            BaseStream.Seek(pos, SeekOrigin.Begin);
            return this.ReadUInt16();
        }

        public uint ReadUInt32(int pos)
        {
            BaseStream.Seek(pos, SeekOrigin.Begin);
            return this.ReadUInt32();
        }

        public ulong ReadUInt64(int pos)
        {
            BaseStream.Seek(pos, SeekOrigin.Begin);
            return this.ReadUInt64();
        }
    }
}
