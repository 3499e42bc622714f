/*
 * Implements three BLE protocols over one shared peripheral, each bound to the service and
 * characteristic codes that the base class expands into UUIDs. CommandProtocol and
 * DataLinkProtocol send a command and require a single 0xAA acknowledgement. They then ask for a
 * block count and request each block by index, blocking on every reply. The notifications on the
 * read characteristic are gathered separately by ReadValueProcess. DataLinkProtocol also tracks a
 * windowed receive flow driven by 0x90 and 0x91 headers and indexed data blocks.
 * LorbefenNotificationProtocol sends the packets built by its command factory and reassembles
 * indexed notifications into one byte array, reporting through two callbacks.
 */
using System;
using Android.Bluetooth;
using Android.Util;

using Java.Util;
using Object = Java.Lang.Object;
using Exception = System.Exception;
using SyviTec.Communication.BLE;
using System.Collections.Generic;
using System.Linq;
using LorbefenNotificationProtocolCmdFactory = IcmNotificationProtocolCmdFactory;

namespace SyviTec.Communication.BLE.AndroidBLE
{
    /// <summary>
    /// 命令協定通訊類別
    /// </summary>
    public class CommandProtocol : LorbefenBleProtocolBase
    {
        /// <summary>
        /// Block count reported by the device. It is -1 until a count is set, and since a list
        /// count is never -1, IsCompleted stays false until then.
        /// </summary>
        private int totalBlocks = -1;
        private int currentBlock;

        /// <summary>
        /// Every data notification longer than one byte, each stored as its own copy in arrival
        /// order. It is cleared at the start of every WriteValueProcess.
        /// </summary>
        public List<byte[]> ReadValueList = new List<byte[]>();

        /// <summary>
        /// The base is always given the codes f800, f801 and f802. The three code parameters are
        /// not passed on.
        /// </summary>
        public CommandProtocol(BLEWrapper Peripheral, 
                               string ServiceUuid4Code = "f800", 
                               string WriteUuid4Code = "f801", 
                               string ReadUuid4Code = "f802") :
            base(Peripheral,
                 "f800",
                 "f801",
                 "f802") { }


        /// <summary>
        /// True once the number of stored data notifications equals the block count. For example, a
        /// count of 3 is met by the third multi-byte notification.
        /// </summary>
        public bool IsCompleted
        {
            get 
            {
                if( ReadValueList?.Count == totalBlocks )
                {
                    return true;
                } else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns -1 with no peripheral, on a missing or empty reply, or when the device does not
        /// answer the first write with the single byte 0xAA; otherwise returns the result of the
        /// block loop.
        /// </summary>
        public override int WriteValueProcess(byte[] cmd)
        {
            if (BLEPeripheral == null) return -1;

            // State from the previous command is reset before sending. This keeps IsCompleted from
            // matching an old count or old notifications.
            totalBlocks = -1; // for DataLink or Command protocol
            currentBlock = -1; // for DataLink or Command protocol
            ReadValueList.Clear();

            // Update Communication Protocol
            WriteValue = cmd.Clone() as byte[];
            // The peripheral is static in the base class and shared by every protocol instance, so
            // its mode is set again on each call before the first write.
            BLEPeripheral.Setting(ProtocolType.COMMAND);
            // .Result blocks the calling thread until the task yields the reply. Every later
            // request of this command does the same, so the whole exchange is synchronous.
            ReadValue = BLEPeripheral.SendAndReadDataAsync(WriteValue).Result;

            // A missing (timed-out) or empty reply is rejected here.
            if (ReadValue == null || ReadValue.Length == 0) return -1;

            // Only a one-byte 0xAA acknowledgement moves on to the block exchange. Any other
            // non-empty reply fails with -1.
            if (ReadValue?.Length == 1 && ReadValue[0] == 0xAA)
            {
                return RunCommandRecvProcess();
            }

            return -1;

        }

        /// <summary>
        /// Runs the block exchange after the acknowledgement. It returns 1 when every request got a
        /// non-empty reply and -1 otherwise.
        /// </summary>
        private int RunCommandRecvProcess()
        {

            // Asks for the block count; a count of 0 or 255 fails the command as a missing or empty
            // reply does.
            while (true)
            {
                // DataLink協定的訊息有 256 bytes 大小，為避免硬體異常，最多只接受到255個blocks。
                WriteValue = VdiCommand.GetDtcItemMultiBlockIdCmd.Clone() as byte[];
                ReadValue = BLEPeripheral.SendAndReadDataAsync(WriteValue).Result;
                if (ReadValue == null || ReadValue.Length == 0) return -1;
                if( ReadValue != null ) {
                    // The count is the first reply byte. The check below allows 1 to 254 blocks,
                    // so a reply starting 0x05 sets totalBlocks to 5. The loop body runs once: it
                    // either breaks with such a count or returns -1.
                    totalBlocks = ReadValue[0];
                    if (totalBlocks != 255 && totalBlocks != 0) break;
                } 
                return -1;
            }
            // Requests blocks 1 through totalBlocks in order, one blocking round trip each. With
            // totalBlocks 3, the indices 1, 2 and 3 are sent.
            for (var i = 1; i <= totalBlocks; i++)
            {
                // DataLink協定的訊息有 256 bytes 大小，為避免硬體異常，最多只接受到255個blocks。
                if (totalBlocks == 255)
                {
                    i--;
                    if (i <= 1) i = 1;
                    currentBlock = i;
                }

                // The index goes into a copy of the shared command template, which keeps its 0.
                WriteValue = VdiCommand.GetDtcItemMultiBlockIdCmd.Clone() as byte[];
                // totalBlocks is at most 254 here, so the byte cast keeps the index intact.
                WriteValue[0] = (byte)i;
                // The reply is only checked for presence. ReadValueList is filled by
                // ReadValueProcess, not by this loop.
                ReadValue = BLEPeripheral.SendAndReadDataAsync(WriteValue).Result;
                // 若硬體在傳送過程中遺失訊息則可能會得到diff
                // A lost block fails the command, as a lost block-count reply does.
                if (ReadValue == null || ReadValue.Length == 0) return -1;
            }

            // Success means each block request was answered. Whether all blocks were stored is
            // reported separately by IsCompleted.
            return 1; // OK
        }

        /// <summary>
        /// Handles a notification for this protocol's read characteristic; values from any other
        /// characteristic are ignored.
        /// </summary>
        public override void ReadValueProcess(BluetoothGattCharacteristic characteristic)
        {
            if (characteristic == null) return;

            if (!characteristic.Uuid.Equals(ReadUuid)) { return; }

            // A copy of the value becomes ReadValue. A characteristic with no value leaves
            // ReadValue null.
            ReadValue = characteristic.GetValue()?.Clone() as byte[];

            // A one-byte value is treated as a possible block count, never as data.
            if (ReadValue.Length == 1)
            {
                // It replaces totalBlocks only when the last write was the single byte 0x00 and
                // the value is not 0xFF. For example, after writing {0x00}, a reply of 0x04 sets
                // the count to 4.
                if (WriteValue != null && WriteValue.Length == 1 && WriteValue[0] == 0x00 && ReadValue[0] != 0xFF)
                {
                    totalBlocks = ReadValue[0];
                }
            }
            else
            {
                // Each longer value is stored as a separate copy, so IsCompleted counts these data
                // notifications against totalBlocks.
                if (ReadValue != null)
                    ReadValueList.Add(ReadValue.Clone() as byte[]);
            }
        }
    }

    /// <summary>
    /// Uses the fa00 service. It runs the same acknowledged block exchange as CommandProtocol, plus
    /// a windowed receive flow. In that flow the device announces a total length and block count,
    /// then sends indexed blocks that are gathered in windows of PerBlockCheckCount before being
    /// appended to the full result.
    /// </summary>
    public class DataLinkProtocol : LorbefenBleProtocolBase
    {
        /// <summary>
        /// Block count from the acknowledged exchange, -1 until known. Only IsCompleted compares
        /// against it.
        /// </summary>
        private int totalBlocks = -1;
        private int currentBlock;

        /// <summary>
        /// Blocks of the current window, each without its index byte. They are moved into
        /// readValueList and cleared once the window is full.
        /// </summary>
        protected List<byte[]> tempValueList = new List<byte[]>();
        /// <summary>
        /// All blocks from completed windows, in arrival order. Its count decides both IsCompleted
        /// and IsReadCompleted.
        /// </summary>
        protected List<byte[]> readValueList = new List<byte[]>();

        /// <summary>
        /// The command last passed to the two-argument ReadValueProcess. Its length and first byte
        /// (0x90, 0x91 or 0x93) decide which state a notification resets or updates, and it stays
        /// in force for later one-argument calls.
        /// </summary>
        protected byte[] currentWriteCmd;

        private bool isReadCompleted = false;
        private bool isReadyForCheck = false;

        private bool isRecvMode = false;
        /// <summary>
        /// Total data length from bytes 1 and 2 of the 0x90 header, read big-endian; -1 until a
        /// header arrives.
        /// </summary>
        private int recvDatasTotalLen = -1;
        /// <summary>
        /// Block count from byte 3 of the 0x90 header. It is -1 until then, which keeps
        /// IsReadCompleted false because a list count is never -1.
        /// </summary>
        private int recvTotalBlock = -1;
        /// <summary>
        /// Window size, first taken from byte 1 of a 0x91 reply. While a 3-byte 0x91 command is in
        /// force, each data block resets it from that command's second byte.
        /// </summary>
        private int perBlockCheckCount = -1;
        private int blockIndex = -1;

        /// <summary>
        /// Set when a data block arrives out of order. That block is then dropped and the expected
        /// index is not advanced.
        /// </summary>
        private bool isRecvIncompleted = false;

        /// <summary>
        /// Index the next data block must carry. It starts at 1 and moves on by one per accepted
        /// block.
        /// </summary>
        private int currentRecvBlockIndex = 1;

        protected bool isWriteOk = false;

        /// <summary>
        /// The base is always given fa00, fa01 and fa02; the code parameters are not passed on.
        /// </summary>
        public DataLinkProtocol(BLEWrapper Peripheral,
                               string ServiceUuid4Code = "fa00",
                               string WriteUuid4Code = "fa01",
                               string ReadUuid4Code = "fa02") :
            base(Peripheral,
                 "fa00",
                 "fa01",
                 "fa02") { }


        /// <summary>
        /// Compares against the block count from the acknowledged exchange, not the 0x90 header's
        /// recvTotalBlock.
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                if (readValueList?.Count == totalBlocks)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public override int WriteValueProcess(byte[] cmd)
        {
            if (BLEPeripheral == null) return -1;

            totalBlocks = -1; // for DataLink or Command protocol
            currentBlock = -1; // for DataLink or Command protocol
            // Clears only readValueList. The window list and receive flags keep their state until
            // InitRecvVariables runs.
            readValueList.Clear();

            // Update Communication Protocol
            WriteValue = cmd.Clone() as byte[];
            // The only difference from CommandProtocol's exchange: the shared peripheral is put in
            // the J1939 data-link mode.
            BLEPeripheral.Setting(ProtocolType.DATA_LINK_J1939);
            ReadValue = BLEPeripheral.SendAndReadDataAsync(WriteValue).Result;

            if (ReadValue == null || ReadValue.Length == 0) return -1;

            if (ReadValue?.Length == 1 && ReadValue[0] == 0xAA)
            {
                return RunCommandRecvProcess();
            }

            return -1;

        }

        /// <summary>
        /// Same block-request loop as CommandProtocol: a count of 0 or 255, or a lost reply, fails
        /// the command with -1.
        /// </summary>
        private int RunCommandRecvProcess()
        {

            while (true)
            {
                // DataLink協定的訊息有 256 bytes 大小，為避免硬體異常，最多只接受到255個blocks。
                WriteValue = VdiCommand.GetDtcItemMultiBlockIdCmd.Clone() as byte[];
                ReadValue = BLEPeripheral.SendAndReadDataAsync(WriteValue).Result;
                if (ReadValue == null || ReadValue.Length == 0) return -1;
                if (ReadValue != null)
                {
                    totalBlocks = ReadValue[0];
                    if (totalBlocks != 255 && totalBlocks != 0) break;
                }
                return -1;
            }
            for (var i = 1; i <= totalBlocks; i++)
            {
                // DataLink協定的訊息有 256 bytes 大小，為避免硬體異常，最多只接受到255個blocks。
                if (totalBlocks == 255)
                {
                    i--;
                    if (i <= 1) i = 1;
                    currentBlock = i;
                }

                WriteValue = VdiCommand.GetDtcItemMultiBlockIdCmd.Clone() as byte[];
                WriteValue[0] = (byte)i;
                ReadValue = BLEPeripheral.SendAndReadDataAsync(WriteValue).Result;
                // 若硬體在傳送過程中遺失訊息則可能會得到diff
                if (ReadValue == null || ReadValue.Length == 0) return -1;
            }

            return 1; // OK
        }

        /// <summary>
        /// Resets the whole receive flow. ReadValueProcess calls it when the current command is a
        /// 4-byte 0x90 command, before that same notification's header is parsed.
        /// </summary>
        protected void InitRecvVariables()
        {
            isReadCompleted = false;
            isRecvMode = false;
            isReadyForCheck = false;
            recvDatasTotalLen = -1;
            recvTotalBlock = -1;
            perBlockCheckCount = -1;
            blockIndex = -1;
            tempValueList.Clear();
            readValueList.Clear();

            currentRecvBlockIndex = 1;
            isWriteOk = false;
        }

        public bool IsReadCompleted
        {
            get
            {
                return isReadCompleted;
            }
        }

        public int CurrentStartBlockIndex
        {
            get
            {
                return blockIndex;
            }
        }

        public int PerBlockCheckCount
        {
            get
            {
                return perBlockCheckCount;
            }
        }

        public int RecvTotalBlockCount
        {
            get
            {
                return recvTotalBlock;
            }
        }

        public int RecvTotalDataLength
        {
            get
            {
                return recvDatasTotalLen;
            }
        }

        public bool IsRecvMode
        {
            get
            {
                return isRecvMode;
            }
        }

        public bool IsReadyForCheck
        {
            get
            {
                return isReadyForCheck;
            }
        }

        public List<byte[]> TempValues
        {
            get
            {
                return tempValueList;
            }
        }

        public List<byte[]> AllRecvDatas
        {
            get
            {
                return readValueList;
            }
        }

        /// <summary>
        /// Concatenates all stored blocks; blocks of 19, 19 and 5 bytes give a 43-byte array.
        /// Blocks of a window not yet filled are not included.
        /// </summary>
        public byte[] AllRecvDataBytes
        {
            get
            {
                return readValueList.SelectMany(x => x).ToArray();
            }
        }

        public bool IsRecvIncompleted
        {
            get
            {
                return isRecvIncompleted;
            }
        }

        public int CurrentRecvBlockIndex
        {
            get
            {
                return currentRecvBlockIndex;
            }
        }

        /// <summary>
        /// Records the command that the coming notification answers, then parses the notification.
        /// If either argument is null, nothing happens.
        /// </summary>
        public void ReadValueProcess(byte[] writeCmd, BluetoothGattCharacteristic characteristic)
        {

            if (writeCmd == null || characteristic == null) return;

            currentWriteCmd = writeCmd;

            ReadValueProcess(characteristic);
        }

        public bool IsWriteOk
        {
            get
            {
                return isWriteOk;
            }
        }

        /// <summary>
        /// Locks this instance for each notification. The steps run in a fixed order: resets from
        /// the current command, then header parsing, then data-block handling. That order makes a
        /// 0x90 header get read after InitRecvVariables has cleared the old state.
        /// </summary>
        public override void ReadValueProcess(BluetoothGattCharacteristic characteristic)
        {
            lock (this)
            {
                if (currentWriteCmd != null && characteristic == null) return;

                if (!characteristic.Uuid.Equals(ReadUuid)) { return; }

                ReadValue = characteristic.GetValue()?.Clone() as byte[];

                // 寫入成功 + 申請進入收集流程
                if (currentWriteCmd != null && currentWriteCmd.Length == 4 && currentWriteCmd[0] == 0x90)
                {
                    InitRecvVariables();
                }

                if (currentWriteCmd != null && currentWriteCmd.Length == 4 && currentWriteCmd[0] == 0x93)
                {
                    isWriteOk = false;
                }

                // A 0x90 header. For example, 90 01 2C 10 gives a total length of 0x012C = 300
                // bytes in 16 blocks and turns receive mode on.
                if (ReadValue.Length == 4 && ReadValue[0] == 0x90)
                {
                    recvDatasTotalLen = (ReadValue[1] << 8) + ReadValue[2];
                    recvTotalBlock = ReadValue[3];
                    isRecvMode = true;
                }
                // A 0x91 reply starts a new window. The flags are cleared and the window size and
                // start block are taken from bytes 1 and 2.
                if (ReadValue.Length == 3 && ReadValue[0] == 0x91)
                {
                    isRecvMode = false;
                    isReadyForCheck = false;
                    isReadCompleted = false;
                    perBlockCheckCount = ReadValue[1];
                    blockIndex = ReadValue[2];
                }

                // Values whose first byte has the high bit clear are data blocks, and that byte is
                // the block index. The 0x90 and 0x91 replies never reach this branch.
                if ((ReadValue[0] & 0x80) == 0) // not 0x8X
                {
                    if (ReadValue == null) return;
                    if (ReadValue.Length < 2) return;
                    // 確認PerBlockCheckCount
                    if(currentWriteCmd.Length == 3 && currentWriteCmd[0] == 0x91 )
                    {
                        // A 3-byte 0x91 command in force overrides the window size from its second
                        // byte on every data block.
                        perBlockCheckCount = currentWriteCmd[1];
                    }

                    // Out-of-order block: when expecting 3 and receiving 4, the receive is marked
                    // incomplete and 3 is still expected.
                    if (ReadValue[0] != currentRecvBlockIndex)
                    {
                        isRecvIncompleted = true;
                        return;
                    }
                    else { isRecvIncompleted = false; }

                    // The expected index stops at recvTotalBlock, so with 16 blocks, accepting
                    // block 16 leaves it at 16.
                    if (ReadValue[0] < recvTotalBlock)
                    {
                        currentRecvBlockIndex = ReadValue[0] + 1;
                    }

                    // add block, maintain 2~20 bytes (total size:19)
                    tempValueList.Add(ReadValue.Skip(1).ToArray());

                    // finish read data, Need CHECK SUM process
                    if (tempValueList.Count == perBlockCheckCount)
                    {
                        // 可以進行 CHECKSUM 的步驟
                        isReadyForCheck = true;

                        // The whole window is copied and then cleared, so the next window is
                        // counted afresh.
                        readValueList.AddRange(tempValueList);
                        tempValueList.Clear();
                    }
                }
                // Blocks reach readValueList only in full windows. So this count reaches
                // recvTotalBlock only when that total is a multiple of the window size: 16 blocks
                // in windows of 4 complete after the fourth window. An empty list never counts as
                // complete.
                if(readValueList.Count == recvTotalBlock)
                {
                    if(readValueList.Count != 0) isReadCompleted = true;
                }
            }
        }
    }

    /// <summary>
    /// Uses the fb00 service. It sends the packets produced for a command without waiting for
    /// replies, then rebuilds the answer from indexed notifications. A header block 0x01 carries
    /// the block count and data size.
    /// </summary>
    public class LorbefenNotificationProtocol : LorbefenBleProtocolBase
    {
        /// <summary>
        /// Static, so InitVariables on any instance takes this same lock.
        /// </summary>
        protected static object mLocker = new object();

        /// <summary>
        /// Payload of each block keyed by its index. TryAdd keeps the first payload for an index
        /// and ignores repeats.
        /// </summary>
        protected System.Collections.Concurrent.ConcurrentDictionary<int, byte[]> readValues = new System.Collections.Concurrent.ConcurrentDictionary<int, byte[]>();
        protected bool isCompleted = false;

        protected bool isCatchHeader = false;
        protected int currentBlockIndex = 0;
        protected int totalBlockSize = -1;
        protected int dataSize = -1;
        protected byte[] currentWriteCmd = null;

        public delegate void RecvDataDelegate(BluetoothGattCharacteristic characteristic, byte[] datas, bool isRecvCompleted);
        public delegate void RecvDataCompletedDelegate(BluetoothGattCharacteristic characteristic, byte[] totalRecvRawBytes);
        /// <summary>
        /// Called for every notification on the read characteristic before it is parsed. It
        /// receives the completion flag as it stood before this value.
        /// </summary>
        public RecvDataDelegate RecvDataCallbackFunction = null;
        /// <summary>
        /// Called with the reassembled bytes when their length equals the header's data size. The
        /// isCompleted flag limits it to once per command.
        /// </summary>
        public RecvDataCompletedDelegate RecvDataCompletedFunction = null;

        public static object Locker
        {
            get
            {
                return mLocker;
            }
        }

        /// <summary>
        /// The base is always given fb00, fb01 and fb02; the code parameters are not passed on.
        /// </summary>
        public LorbefenNotificationProtocol(BLEWrapper Peripheral,
                               string ServiceUuid4Code = "fb00",
                               string WriteUuid4Code = "fb01",
                               string ReadUuid4Code = "fb02") :
            base(Peripheral,
                 "fb00",
                 "fb01",
                 "fb02")
        { }


        // 發送 FC00 request 收集全車的DTC中的CCF => 原廠要求先檢索全車 DTC中出現與 Ccf的號碼，再針對出現Ccf的號碼情況，再下 FC01去觸發及收集該特定DTCx 的CCF資料
        public override int WriteValueProcess(byte[] cmd)
        {
            if (BLEPeripheral == null || cmd == null) return -1;

            // 切換前先要清空Read收集機制
            this.InitVariables();

            WriteValue = cmd.Clone() as byte[];
            // Puts the shared peripheral in notification mode before any packet is sent.
            BLEPeripheral.Setting(ProtocolType.LORBEFEN_NOTIFICATION);
            int recv = 1;
            // The factory splits the command into the packets to send. With no packets, the
            // command fails before anything is written.
            List<List<byte>> rets = LorbefenNotificationProtocolCmdFactory.Create(cmd);
            if ( rets == null || rets.Count <= 0 )
            {
                recv = -1;
                return recv;
            }

            for ( int i = 0 ; i < rets.Count ; i++ )
            {
                byte[] cmds = rets[i].ToArray();
                // recv starts at 1 and is bitwise-ANDed with each send result, so it stays 1 only
                // while every result has its lowest bit set. Results 1 and 1 give 1, while any 0
                // gives 0 and the method returns -1. The loop still sends all packets after a
                // failed one.
                recv &= BLEPeripheral.SendDataAsync(cmds).Result;
            }

            if (recv <= 0) return -1;

            // Replies are not awaited here; they arrive through ReadValueProcess.
            return 1;
        }

        /// <summary>
        /// Clears the reassembly state, so blocks stored for the last command are gone before the
        /// next one is sent.
        /// </summary>
        protected void InitVariables()
        {
            lock (Locker)
            {
                isCatchHeader = false;
                isCompleted = false;
                totalBlockSize = -1;
                dataSize = -1;
                currentBlockIndex = 0;
                readValues.Clear();
            }
        }

        public byte[] TotalRecvRawBytes
        {
            get 
            {
                // Null when no block has been stored yet.
                if (readValues == null || readValues.Count <= 0) return null;
                return readValues.Values.SelectMany(x => x).ToArray(); 
            }
        }

        public bool IsCompleted { get { return isCompleted; } }
        public bool IsCatchHeader { get { return isCatchHeader; } }
        public int CurrentBlockIndex { get { return currentBlockIndex; } }
        public int TotalBlockSize { get { return totalBlockSize; } }
        public int DataSize { get { return dataSize; } }

        /// <summary>
        /// Locks this instance so each notification is parsed and checked for completion as one
        /// step.
        /// </summary>
        public override void ReadValueProcess(BluetoothGattCharacteristic characteristic)
        {
            lock (this)
            {
                if (characteristic == null) return;
                if (!characteristic.Uuid.Equals(ReadUuid)) { return; }

                ReadValue = characteristic.GetValue()?.Clone() as byte[];
                if (RecvDataCallbackFunction != null)
                    RecvDataCallbackFunction(characteristic, ReadValue, isCompleted);

                // A header block. Byte 0 is 0x01, byte 1 is the block count, bytes 2 and 3 are the
                // big-endian data size, and up to 16 payload bytes follow. For example, 01 03 00
                // 2A announces 3 blocks totalling 42 bytes.
                if (ReadValue != null && ReadValue.Length >= 4 && ReadValue[0] == 0x01)
                {
                    isCatchHeader = true;
                    // 先收集目前流程可以取得的資料long
                    currentBlockIndex = ReadValue[0];
                    totalBlockSize = ReadValue[1];
                    dataSize = (ReadValue[2] << 8) + ReadValue[3];
                    byte[] recv = ReadValue.Skip(4).Take(16).ToArray();
                    readValues.TryAdd(currentBlockIndex, recv);
                }
                else
                {
                    // Any other value is a data block: byte 0 is its index and up to 19 payload
                    // bytes follow.
                    currentBlockIndex = ReadValue[0];
                    byte[] recv = ReadValue.Skip(1).Take(19).ToArray();
                    readValues.TryAdd(currentBlockIndex, recv);
                }

                // Completion is checked only after a header, once the current index reaches the
                // block count. The stored payloads must then add up exactly to the data size, as
                // in 16 + 19 + 7 = 42 for three blocks.
                if (isCatchHeader && totalBlockSize != -1)
                {
                    if (currentBlockIndex >= totalBlockSize)
                    {
                        byte[] recv = TotalRecvRawBytes;
                        if (!isCompleted && recv != null && recv.Length == dataSize)
                        {
                            isCompleted = true;
                            if (RecvDataCompletedFunction != null)
                                RecvDataCompletedFunction(characteristic, recv);
                        }
                    }
                }


            }
        }

        /// <summary>
        /// Stores the command for this exchange, then parses the notification. If either argument
        /// is null, nothing happens.
        /// </summary>
        public void ReadValueProcess(byte[] writeCmd, BluetoothGattCharacteristic characteristic)
        {
            if (writeCmd == null || characteristic == null) return;
            currentWriteCmd = writeCmd;
            ReadValueProcess(characteristic);
        }

    }

}
