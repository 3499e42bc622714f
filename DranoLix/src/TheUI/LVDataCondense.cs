/*
 * Serialises a map of integer IDs to float values into byte arrays in one of two layouts, both
 * walking the entries in ascending key order. ToBytes packs them into blocks of sixteen
 * consecutive IDs. Each block is written as a one-byte block number, a two-byte big-endian bitmask
 * of which IDs are present, and their values as big-endian floats. RawDataToBytes writes each key
 * and value in turn through CSharpTcpClient.ToBytes, and the two-argument ToBytes picks between
 * the layouts.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TheUI
{
    public class LVDataCondense
    {
        public static byte[] ToBytes(ConcurrentDictionary<int, float> LvValues)
        {
            var query = from pair in LvValues
                        orderby pair.Key ascending
                        select pair;
            using (MemoryStream dataStream = new MemoryStream())
            using (BinaryWriter dataWriter = new BinaryWriter(dataStream))
            {
                using (MemoryStream stream = new MemoryStream())
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    int registerAddress = -1, blockRegisterCount = 0;
                    foreach (var pair in query)
                    {
                        // The key bits above the low four give the block number, and the low four
                        // select a bit in the block's mask; key 19 (0x13) is block 1, bit 3,
                        // adding 8.
                        int BlockRegisterAddress = pair.Key >> 4;
                        int BlockInRegisterPos = 1 << (pair.Key & 0xF);
                        if (registerAddress == -1)
                            registerAddress = BlockRegisterAddress;
                        else if (registerAddress != BlockRegisterAddress)
                        {
                            // A new block number closes the current block: its header and buffered
                            // values are written, then the value buffer is emptied for the next
                            // block.
                            dataWriter.Write((byte)registerAddress); // 起始位址(1 byte)
                            byte[] registerQuantity = BitConverter.GetBytes((ushort)blockRegisterCount);
                            if (BitConverter.IsLittleEndian)
                                Array.Reverse(registerQuantity);
                            dataWriter.Write(registerQuantity); // 資料長度(2 byte)
                            dataWriter.Write(stream.ToArray()); // 資料

                            blockRegisterCount = 0;
                            stream.Flush();
                            stream.SetLength(0); 
                            registerAddress = BlockRegisterAddress;
                        }
                        byte[] data = BitConverter.GetBytes(pair.Value);
                        if (BitConverter.IsLittleEndian)
                            Array.Reverse(data);
                        writer.Write(data);
                        // Keys are distinct, so adding bits equals OR-ing them; keys 17 and 19
                        // give mask 0x000A, written 00 0A, followed by their two values in key
                        // order.
                        blockRegisterCount += BlockInRegisterPos;
                    }
                    // Writes the last block; with an empty map this emits just FF 00 00, since the
                    // address stays -1 and the mask stays 0.
                    dataWriter.Write((byte)registerAddress);
                    byte[] registerQuantity2 = BitConverter.GetBytes((ushort)blockRegisterCount);
                    if (BitConverter.IsLittleEndian)
                        Array.Reverse(registerQuantity2);
                    dataWriter.Write(registerQuantity2);
                    dataWriter.Write(stream.ToArray());
                }
                return dataStream.ToArray();
            }
        }

        public static byte[] RawDataToBytes(ConcurrentDictionary<int, float> LvValues)
        {
            var query = from pair in LvValues
                        orderby pair.Key ascending
                        select pair;
            using (MemoryStream dataStream = new MemoryStream())
            using (BinaryWriter dataWriter = new BinaryWriter(dataStream))
            {
                foreach (var pair in query)
                {
                    // Keys are narrowed to short before encoding.
                    dataWriter.Write(CSharpTcpClient.ToBytes((short)pair.Key));
                    dataWriter.Write(CSharpTcpClient.ToBytes(pair.Value));
                }
                return dataStream.ToArray();
            }
        }

        public static byte[] ToBytes(ConcurrentDictionary<int, float> LvValues, int type)
        {
            // Type 0 picks the block layout and 1 the pair layout; any other type returns null.
            switch (type)
            {
                case 0: // Lv ID List
                    return ToBytes(LvValues);
                case 1: // Raw Data List
                    return RawDataToBytes(LvValues);
                default:
                    return null;
            }
        }
    }
}
