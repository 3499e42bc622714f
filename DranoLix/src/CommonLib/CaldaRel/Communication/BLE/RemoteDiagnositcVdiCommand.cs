using System.Collections.Generic;
using System.Linq;
using CaldaRel.Data;
using CaldaRel.Data.Unpacker;
using CaldaRel.Database;

//20170627 add for remote diagnositc that send command prefix "90" + length of total rawdatas + splited numbers
//each one use 1 byte so maximum postive numbers of "FF" can be 255 bytes (int is ok to define in uint16)                
//Send Command Format:  [90][Len1][Len2][SplitedNum]
namespace CommonLib.CaldaRel.Communication.BLE
{
    /// <summary>
    /// State is static, so each Build replaces the packets from the previous call and concurrent
    /// callers share it.
    /// </summary>
    public class RemoteDiagnositcVdiCommand
    {
        public enum Mode
        {
            Send = 0x00,
            Recv,
            Transaction = Send,
        }

        public static byte[] SendCommand { get => mSendCommand.ToArray(); }
        public static List<List<byte>> SendDataValues { get => mSendDatas; }
        public static int SendCmdDataCounts => mSendDatas.Count;

        /// <summary>
        /// Each packet carries one sequence byte in front, so packets are at most 20 bytes.
        /// </summary>
        private static readonly int payLoadPerPacket = 19; //maximum bytes of each payload,generally depends on BLE MTU size

        private static List<List<byte>> mSendDatas = new List<List<byte>>();
        private static List<byte> mSendCommand = new List<byte>();

        private static List<List<byte>> mRecvDatas = new List<List<byte>>();
        private static List<byte> mRecvCommand = new List<byte>();

        public static void Build(byte[] datas, Mode mode)
        {
            if (mode == Mode.Send)
            {
                //in send mode, add prefix command and packet speparation
                BuildSendCmd(datas);
            }
            else
            {
                //in recv mode, unpacket the command and remove, split num etc
                BuildRecvCmd(datas);
            }
        }

        //in send mode, add prefix command and packet speparation
        private static void BuildSendCmd(byte[] rawDatas)
        {
            if (rawDatas == null)
            {
                return;
            }
            mSendCommand.Clear();
            //[cmd][LenH][LenL]
            int rawDataSize = rawDatas.Length;
            // E.g. 45 raw bytes split into packets of 19, 19 and 7 bytes before numbering.
            mSendDatas = rawDatas.ToList().ChunkBy(payLoadPerPacket);
            //add split num after each packet, and calculate total packets num
            int totalPackets = mSendDatas.Count;
            int splitNum = 1;
            foreach (var item in mSendDatas)
            {
                // Packet numbers start at 1; the byte cast wraps after 255 packets.
                item.Insert(0, (byte)(splitNum++));
            }
            //add RDI mode command leading
            mSendCommand.Add(0x90);
            // Header is 0x90, raw length high byte, low byte, packet count; lengths above 65535
            // lose their upper bits.
            mSendCommand.Add((byte)(rawDataSize >> 8));
            mSendCommand.Add((byte)(rawDataSize));         
            mSendCommand.Add((byte)(totalPackets));
        }

        private static void BuildRecvCmd(byte[] datas)
        {
        }
    }
}
