/*
 * Splits a command byte array into 20-byte packets for sending. The first packet holds a 4-byte
 * header (the marker 1, the packet count and the length as two big-endian bytes) plus up to 16
 * command bytes. Each later packet holds a sequence byte, counting up from 2, plus up to 19 bytes.
 * Packets are staged in a static dictionary that each call clears, then flattened and re-cut with
 * ChunkBy. The final chunk count is written into byte 1 of the first chunk.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

public class IcmNotificationProtocolCmdFactory
{
    static ConcurrentDictionary<int, byte[]> cmdDicts = new ConcurrentDictionary<int, byte[]>();
    public const int HeaderDataSize = 16;
    /// <summary>
    /// 19 data bytes plus one sequence byte fill one 20-byte packet, the same size as the first
    /// packet (4 header bytes plus 16).
    /// </summary>
    public const int OtherDatasSize = HeaderDataSize + 3;
    public const int BleMaxPacketSize = 20;
    static byte[] header = new byte[4];
    public static List<List<byte>> Create(byte[] cmd)
    {
        if (cmd == null)
        {
            return null;
        }
        cmdDicts.Clear();
        bool isBigCmd = false;
        var headerData = cmd.Take(HeaderDataSize).ToArray();
        var cmdSize = cmd.Length;
        header[0] = (byte)1;

        // Only the low 16 bits of the length are kept, so lengths above 65535 wrap.
        header[2] = (byte)(cmdSize >> 8);
        header[3] = (byte)cmdSize;
        var headerArray = ArrayConcat(header, headerData);
        cmdDicts.TryAdd(1, headerArray);
        if (cmd.Length > HeaderDataSize)
        {
            isBigCmd = true;
        }
        if (isBigCmd)
        {
            var BigCmdDatas = cmd.Skip(HeaderDataSize).ToArray();
            var n = BigCmdDatas.Length;
            // Rounds up. A 40-byte command leaves 24 bytes, which gives 24 / 19 = 1, plus 1 for
            // the remainder of 5, so 2 packets.
            var cmdTotalPackets = (n / OtherDatasSize);
            if (n % OtherDatasSize != 0)
            {
                cmdTotalPackets++;
            }
            for (int i = 2; i < (cmdTotalPackets + 2); i++)
            {
                var targetData = cmd.Skip(HeaderDataSize + (i - 2) * OtherDatasSize).Take(OtherDatasSize).ToArray();
                var packetData = ArrayConcat(new byte[1] { (byte)i }, targetData);
                cmdDicts.TryAdd(i, packetData);
            }
        }
        var newCmdDataList = cmdDicts.Values.SelectMany(x => x).ToList().ChunkBy(BleMaxPacketSize);
        var packetNumber = newCmdDataList.Count;
        if (newCmdDataList != null && newCmdDataList.Count >= 1)
        {
            // For 40 bytes, the 20 + 20 + 6 bytes become 3 chunks, so this byte is 3. An empty cmd
            // gives one 4-byte chunk.
            newCmdDataList[0][1] = (byte)packetNumber;
        }

        return newCmdDataList;
    }
    public static byte[] ArrayConcat(byte[] x, byte[] y)
    {
        byte[] z = new byte[x.Length + y.Length];
        x.CopyTo(z, 0);
        y.CopyTo(z, x.Length);
        return z;
    }
}
