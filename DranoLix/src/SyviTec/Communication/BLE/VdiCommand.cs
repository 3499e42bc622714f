using CaldaRel.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SyviTec.Communication.BLE
{
    /// <summary> VDI命令 </summary>
    public class VdiCommand
    {
        /// <summary> 获取頭文件加上多個16進位數值組合的指令</summary>
        /// <param name="hexCommands">將多個 16進位數值合併成為一陣列</param>
        /// <param name="dataList">數值集合</param>
        /// <param name="perDataUnitSize">每個資料單元佔用大小</param>
        /// <param name="isBigEndian">是否為BigEndian (比如:真實值是0x1234；byte[]{0x12, 0x34}就是BigEndian，byte[]{0x34, 0x12}就是LittleEndian)</param>
        /// <returns>最終命令</returns>
        public static byte[] GetSolneraWriteCmds(ref byte[] hexCommands, List<long> dataList, int perDataUnitSize = 1, bool isBigEndian = false)
        {
            // Every 20 bytes of output after the header, one extra byte is written with the value
            // of that 20-byte block's number. For example, with a 3-byte header and single-byte
            // data, the first marker goes in before the 18th data value, at a count of 20, and
            // holds 1.
            byte[] result = null;
            int packNoCounter = 0;
            int modIndex = 0;
            int circlePackNo = 0;

            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // 寫入頭資料(FM Trans, FM Recv, Data Length, Request Number)
                    foreach (byte hexCommand in hexCommands)
                    {
                        bw.Write(hexCommand);
                        packNoCounter++;
                    }
                    foreach (long data in dataList.ToArray())
                    {
                        // The counter follows the byte offset, marker bytes included, so with
                        // perDataUnitSize 2 or 4 a marker can fall inside a value's bytes.
                        modIndex = packNoCounter % 20;
                        if (packNoCounter != 0 && modIndex == 0)
                        {
                            circlePackNo = packNoCounter / 20;
                            // The block number is cast to a byte, so it wraps after 255. That
                            // happens after about 5100 counted items.
                            bw.Write((byte)circlePackNo);
                            packNoCounter++;
                        }

                        // Only sizes 1, 2 and 4 write anything. Any other size writes no data for
                        // the value, but the counter still advances.
                        if (perDataUnitSize == 1)
                        {
                            bw.Write((byte)data);
                        }
                        else if (perDataUnitSize == 2)
                        {
                            // The value is truncated to 16 bits. BitConverter gives the host byte
                            // order, which is little-endian on the usual .NET Framework targets,
                            // and the reverse turns it big-endian.
                            byte[] dataBytes = BitConverter.GetBytes((short)data);
                            if (isBigEndian) { Array.Reverse(dataBytes); }
                            WriteUnitBytes(bw, dataBytes, ref packNoCounter);
                        }
                        else if (perDataUnitSize == 4)
                        {
                            // The value is truncated to 32 bits, and the same host-order reversal
                            // applies as for the 2-byte case.
                            byte[] dataBytes = BitConverter.GetBytes((uint)data);
                            if (isBigEndian) { Array.Reverse(dataBytes); }
                            WriteUnitBytes(bw, dataBytes, ref packNoCounter);
                        }

                        packNoCounter++;
                    }
                    
                    result = ms.ToArray().Clone() as byte[];
                }
            }

            return result;
        }

        private static void WriteUnitBytes(BinaryWriter bw, byte[] dataBytes, ref int packNoCounter)
        {
            for (int i = 0; i < dataBytes.Length; i++)
            {
                if (i > 0 && ++packNoCounter % 20 == 0)
                {
                    bw.Write((byte)(packNoCounter / 20));
                    packNoCounter++;
                }
                bw.Write(dataBytes[i]);
            }
        }

        /// <summary> 獲取頭文件加上多個16進位數值組合的指令 </summary>
        /// <param name="hexCommands">將多個 16進位數值合併成為一陣列</param>
        /// <param name="dataList">數值集合</param>
        /// <param name="perDataUnitSize">每個資料單元佔用大小</param>
        /// <param name="isBigEndian">是否為BigEndian (比如:真實值是0x1234；byte[]{0x12, 0x34}就是BigEndian，byte[]{0x34, 0x12}就是LittleEndian)</param>
        /// <returns>最終命令(Multiple Commands)</returns>
        public static List<byte[]> GetSolneraWriteCmdsList(ref byte[] hexCommands, List<long> dataList, int perDataUnitSize = 1, bool isBigEndian = false)
        {
            // The framed buffer is cut into 20-byte chunks to match the 20-byte spacing of the
            // block markers above.
            return CaldaRel.Utilities.BytesTools.SplitByteArray(GetSolneraWriteCmds(ref hexCommands, dataList, perDataUnitSize, isBigEndian), 20);
        }

        /// <summary> 獲取VDI刷新檢查是否有指定檔名的文件命令 </summary>
        /// <param name="flashFileName">欲指定的檔名全名</param>
        /// <returns>最終命令</returns>
        public static byte[] RequestCheckFlashFileIsExistCmd(string flashFileName)
        {
            // A null or empty name gives null, not a header-only command.
            if (string.IsNullOrEmpty(flashFileName)) { return null; }
            // FlashBaseCmd is shared static state. Setting its second byte here also changes what
            // any earlier caller holding the array sees.
            FlashBaseCmd[1] = (byte)FlashCmdType.CheckFlashFileIsExist;
            var fileNameBytes = Encoding.ASCII.GetBytes(flashFileName);
            return ConcatTwoArray(FlashBaseCmd, fileNameBytes);
        }

        /// <summary> 
        /// <para>獲取VDI刷新進度回復命令 </para>
        /// <para>指令範例: 0xF7 0x01</para>
        /// </summary>
        public static byte[] RequestFlashProgressCmd
        {
            get
            {
                // This returns the shared FlashBaseCmd array itself. A later flash request
                // rewrites byte 1, so callers should send or copy it before building another flash
                // command.
                FlashBaseCmd[1] = (byte)FlashCmdType.GetFlashProgress;
                return FlashBaseCmd;
            }
        }

        /// <summary>
        /// <para>獲取VDI刷新會先檢查要刷進車輛中的ECU韌體晶片版本是否相符的命令 </para>
        /// <para>指令範例: 0xF7 0x02</para>
        /// </summary>
        public static byte[] RequestFlashEcuCheckVerCmd
        {
            get
            {
                // Same shared array as RequestFlashProgressCmd, so the two properties overwrite
                // each other's subtype byte.
                FlashBaseCmd[1] = (byte)FlashCmdType.CheckFlashEcuChipType;
                return FlashBaseCmd;
            }
        }

        /// <summary> 將兩個陣列合併為一個 </summary>
        /// <param name="x">陣列 x</param>
        /// <param name="y">陣列 y</param>
        /// <returns></returns>
        public static byte[] ConcatTwoArray(byte[] x, byte[] y)
        {
            // Both inputs must be non-null. The result is a new array holding x followed by y.
            var z = new byte[x.Length + y.Length];
            x.CopyTo(z, 0);
            y.CopyTo(z, x.Length);
            return z;
        }

        /// <summary> 設定寫入記憶體值指令 </summary>
        /// <param name="IdValueSets">記憶體ID與數值集合</param>
        /// <returns>最終命令</returns>
        public static byte[] SettingWriteMemoryCommand(LinkedHashMap<int, float> IdValueSets)
        {
            // A null or empty map gives null. Keys are written in the map's enumeration order.
            if (IdValueSets == null || IdValueSets.Count <= 0) { return null; }

            int cmdSize = 1;
            int idSize = 1;
            int valueSize = 4;
            // Capacity is 1 command byte plus 5 bytes per entry (1-byte id, 4-byte float). Two
            // entries give 11 bytes.
            MemoryStream ms = new MemoryStream(cmdSize + IdValueSets.Count * (idSize + valueSize));
            ByteBufferWriter bw = new ByteBufferWriter(ms, ByteOrder.BIG_ENDIAN);
            ((BinaryWriter)bw).Write((byte)0x3B);
            foreach (int id in IdValueSets.Keys)
            {
                ((BinaryWriter)bw).Write((byte)id);
                // The float is written through ByteBufferWriter, which was built with BIG_ENDIAN,
                // while the id and command bytes are single bytes and have no order.
                bw.Write(IdValueSets[id]);
            }

            // The built command is also stored in the public static WriteMemoryValueCmd, replacing
            // its default.
            WriteMemoryValueCmd = ms.ToArray();
            return WriteMemoryValueCmd;
        }

        /// <summary> 設定讀取記憶體值指令 </summary>
        /// <param name="Ids">記憶體ID集合</param>
        /// <returns>最終命令</returns>
        public static byte[] SettingReadMemoryCommand(List<int> Ids)
        {
            if (Ids == null || Ids.Count <= 0) { return null; }

            int cmdSize = 1;
            int idSize = 1;
            MemoryStream ms = new MemoryStream(cmdSize + Ids.Count * idSize);
            ByteBufferWriter bw = new ByteBufferWriter(ms, ByteOrder.BIG_ENDIAN);
            ((BinaryWriter)bw).Write((byte)0x22);
            foreach (int id in Ids)
            {
                ((BinaryWriter)bw).Write((byte)id);
            }

            // The built command is also stored in the public static ReadMemoryValueCmd.
            ReadMemoryValueCmd = ms.ToArray();
            ms.Close();
            return ReadMemoryValueCmd;
        }

        /// <summary> 獲取資訊資料指令 </summary>
        /// <param name="infoIds">資訊ID集合</param>
        /// <returns>最終命令(最後一個位元組為校驗和)</returns>
        public static byte[] getInfoDataCmd(int[] infoIds)
        {
            // An empty array is accepted and gives a 4-byte frame: length, command, checksum.
            if (infoIds == null) { return null; }

            int lengthSize = 2;
            int cmdSize = 1;
            int checksumSize = 1;
            // Each id takes 2 bytes and is truncated to 16 bits.
            int idsSize = infoIds.Length * 2;
            int totalSize = lengthSize + cmdSize + idsSize + checksumSize;
            byte cmdType = 0x09;
            byte checksum = 0;
            MemoryStream ms = new MemoryStream(totalSize);
            ByteBufferWriter bw = new ByteBufferWriter(ms);
            // The length field counts the command, ids and checksum but not itself. With 2 ids it
            // is 1 + 4 + 1 = 6, and the frame is 8 bytes.
            bw.Write((short)(cmdSize + idsSize + checksumSize));
            ((BinaryWriter)bw).Write(cmdType);
            foreach (int id in infoIds)
            {
                bw.Write((short)id);
            }
            ((BinaryWriter)bw).Write(checksum);

            byte[] cmd = ms.ToArray();
            foreach (byte b in cmd)
            {
                // Byte addition wraps modulo 256. The placeholder is 0, so it does not change the
                // sum.
                checksum += b;
            }
            cmd[cmd.Length - 1] = checksum;
            return cmd;
        }

        /// <summary> 獲取資訊資料指令 </summary>
        /// <param name="infoIds">資訊ID集合</param>
        /// <returns>最終命令(最後一個位元組為校驗和)</returns>
        public static byte[] getInfoDataCmd(IList<int> infoIds)
        {
            if (infoIds == null) { return null; }

            int lengthSize = 2;
            int cmdSize = 1;
            int checksumSize = 1;
            int idsSize = infoIds.Count * 2;
            int totalSize = lengthSize + cmdSize + idsSize + checksumSize;
            byte cmdType = 0x09;
            byte checksum = 0;
            MemoryStream ms = new MemoryStream(totalSize);
            ByteBufferWriter bw = new ByteBufferWriter(ms);
            // Same framing as the int[] overload: the length excludes its own 2 bytes.
            bw.Write((short)(cmdSize + idsSize + checksumSize));
            ((BinaryWriter)bw).Write(cmdType);
            foreach (int id in infoIds)
            {
                bw.Write((short)id);
            }
            ((BinaryWriter)bw).Write(checksum);

            byte[] cmd = ms.ToArray();
            foreach (byte b in cmd)
            {
                checksum += b;
            }
            cmd[cmd.Length - 1] = checksum;
            return cmd;
        }

        /// <summary> 獲取凍結資料指令 </summary>
        /// <param name="infoIds">資訊ID集合</param>
        /// <returns>最終命令(最後一個位元組為校驗和)</returns>
        public static byte[] getFreezeDataCmd(int[] infoIds)
        {
            if (infoIds == null) { return null; }

            int lengthSize = 2;
            int cmdSize = 1;
            int checksumSize = 1;
            int idsSize = infoIds.Length * 2;
            int totalSize = lengthSize + cmdSize + idsSize + checksumSize;
            byte cmdType = 0x02;
            byte checksum = 0;
            MemoryStream ms = new MemoryStream(totalSize);
            ByteBufferWriter bw = new ByteBufferWriter(ms);
            // Same frame as getInfoDataCmd, with command byte 0x02 instead of 0x09.
            bw.Write((short)(cmdSize + idsSize + checksumSize));
            ((BinaryWriter)bw).Write(cmdType);
            foreach (int id in infoIds)
            {
                bw.Write((short)id);
            }
            ((BinaryWriter)bw).Write(checksum);

            byte[] cmd = ms.ToArray();
            foreach (byte b in cmd)
            {
                checksum += b;
            }
            cmd[cmd.Length - 1] = checksum;
            return cmd;
        }

        /// <summary> 獲取凍結資料指令 </summary>
        /// <param name="infoIds">資訊ID集合</param>
        /// <returns>最終命令(最後一個位元組為校驗和)</returns>
        public static byte[] getFreezeDataCmd(IList<int> infoIds)
        {
            if (infoIds == null) { return null; }

            int lengthSize = 2;
            int cmdSize = 1;
            int checksumSize = 1;
            int idsSize = infoIds.Count * 2;
            int totalSize = lengthSize + cmdSize + idsSize + checksumSize;
            byte cmdType = 0x02;
            byte checksum = 0;
            MemoryStream ms = new MemoryStream(totalSize);
            ByteBufferWriter bw = new ByteBufferWriter(ms);
            // Same frame as the int[] overload above.
            bw.Write((short)(cmdSize + idsSize + checksumSize));
            ((BinaryWriter)bw).Write(cmdType);
            foreach (int id in infoIds)
            {
                bw.Write((short)id);
            }
            ((BinaryWriter)bw).Write(checksum);

            byte[] cmd = ms.ToArray();
            foreach (byte b in cmd)
            {
                checksum += b;
            }
            cmd[cmd.Length - 1] = checksum;
            return cmd;
        }
        
        /// <summary> VDI初始指令 </summary>
        public static byte[] InitBaudrate115200 = new byte[] { 0x00, 0xC2, 0x01, 0x00, 0x08, 0x01, 0x00, 0x00 };

        /// <summary> VDI初始指令 2 </summary>
        public static byte[] InitCmd = new byte[] { 0x10, 0x01, 0xAA, 0x55 };

        /// <summary> VDI切換到Recorder模式 </summary>
        public static byte[] RecordModeCmd = new byte[] { 0x10, 0x12, 0x52, 0x53 };
        
        /// <summary> 取得所有的LocalVariable的ID </summary>
        public static byte[] GetAllLvIDCmd = new byte[] { 0x23, 0x00, 0xFF };

        /// <summary> 取得所有的LocalVariable的Value </summary>
        public static byte[] GetAllLvValCmd = null;

        /// <summary> 取得DM項目的診斷資料 </summary>
        public static byte[] GetDMItemMultiBlockIdCmd = new byte[1];

        /// <summary> 取得DTC診斷資料 </summary>
        public static byte[] GetDtcItemMultiBlockIdCmd = new byte[1];

        /// <summary> 取得log文件 </summary>
        public static byte[] GetLogItemMultiBlockIdCmd = new byte[2];

        /// <summary> 獲取累積耗油量 </summary>
        public static byte[] GetFuelConsumptionCmd = new byte[] { 0x0F, 0x3D };

        /// <summary> 獲取VIN碼 </summary>
        public static byte[] GetVINCmd = new byte[] { 0x0F, 0x3F };

        /// <summary> 獲取ECU ID Command ID(16 bit) </summary>
        public static ushort GetEcuIdCmdID = 0xF44;

        /// <summary> 獲取Model Code Command ID(16 bit) </summary>
        public static ushort GetModelCodeCmdID = 0xF45;

        /// <summary> 獲取ECU ID </summary>
        public static byte[] GetEcuIdCmd = new byte[] { 0x0F, 0x44 };

        /// <summary> 獲取Model Code </summary>
        public static byte[] GetModelCodeCmd = new byte[] { 0x0F, 0x45 };

        /// <summary> 初始指令 </summary>
        public static byte[] SolneraInitCmd = new byte[] { 0x81, 0x04, 0x89 };

        /// <summary> 控制指令 </summary>
        public static byte[] SolneraOpCmd = new byte[1];

        /// <summary> 發送 WriteMemory Command </summary>
        public static byte[] JalvotecTruckWriteMemoryCmd = new byte[] { 0x3B, 0x30, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary> 發送 ReadMemory Command </summary>
        public static byte[] JalvotecTruckReadMemoryCmd = new byte[] { 0x22, 0x30, 0x00, 0x00, 0x00 };

        /// <summary> Setting GPS Settings 0-100</summary>
        public static byte[] Setting0_100_ON = new byte[] { 0x30, 0x20, 0x01, 0x01 };

        /// <summary> Setting GPS Settings 0-100</summary>
        public static byte[] Setting0_100_OFF = new byte[] { 0x30, 0x20, 0x01, 0x00 };

        /// <summary> Setting GPS Settings 0-400</summary>
        public static byte[] Setting0_400_ON = new byte[] { 0x30, 0x20, 0x02, 0x01 };

        /// <summary> Setting GPS Settings 0-400</summary>
        public static byte[] Setting0_400_OFF = new byte[] { 0x30, 0x20, 0x02, 0x00 };

        /// <summary> 啟動速度時間計算器 </summary>
        public static byte[] StartSpeedTimeCalcCmd = new byte[] { 0x13, 0x88, 0x13, 0x89 };

        /// <summary> 停止抬頭顯示 </summary>
        public static readonly byte[] StopLVCmd = new byte[] { 0xFF, 0xFF };

        /// <summary> 設定DTC檢查 </summary>
        public static readonly byte[] DtcSettingCmd = new byte[] { 0x19, 0xFF };

        /// <summary> 控制排氣閘門 </summary>
        public static byte[] ActValveControlCmd = new byte[] { 0x30, 0x10, 0x00 };

        /// <summary> 設定減震器 </summary>
        public static byte[] ActAbsorberModeCmd = new byte[] { 0x30, 0x10, 0x00 };

        /// <summary> 喇叭 On 指令 </summary>
        public static byte[] actHornOnCmd = new byte[] { 0x30, 0x01, 0x01 };

        /// <summary> 喇叭 Off 指令 </summary>
        public static byte[] actHornOffCmd = new byte[] { 0x30, 0x01, 0x00 };

        /// <summary> 左轉向燈 On 指令 </summary>
        public static byte[] actLeftIndicatorOnCmd = new byte[] { 0x30, 0x02, 0x01 };

        /// <summary> 左轉向燈 Off 指令 </summary>
        public static byte[] actLeftIndicatorOffCmd = new byte[] { 0x30, 0x02, 0x00 };

        /// <summary> 右轉向燈 On 指令 </summary>
        public static byte[] actRightIndicatorOnCmd = new byte[] { 0x30, 0x03, 0x01 };

        /// <summary> 右轉向燈 Off 指令 </summary>
        public static byte[] actRightIndicatorOffCmd = new byte[] { 0x30, 0x03, 0x00 };

        /// <summary> 室內燈 On 指令 </summary>
        public static byte[] actRoomLampOnCmd = new byte[] { 0x30, 0x04, 0x01 };

        /// <summary> 室內燈 Off 指令 </summary>
        public static byte[] actRoomLampOffCmd = new byte[] { 0x30, 0x04, 0x00 };

        /// <summary> VDI刷新會先檢查檔案是否存在的指令頭 </summary>
        /// <example>指令範例: 0xF7 0x00(FlashCmdType.CheckFlashFileIsExist)</example>
        protected static byte[] FlashBaseCmd = new byte[2] { 0xF7, 0x00 };

        /// <summary> 寫入記憶體值指令 </summary>
        public static byte[] WriteMemoryValueCmd = new byte[] { 0x3B, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary> 清除Fuel USED指令 </summary>
        public static readonly byte[] WriteMemory_ClearFuel = new byte[] { 0x3B, 0xCD, 0x00, 0x00, 0x00, 0x00 };

        /// <summary> 讀取記憶體值指令(可多筆合併讀取) </summary>
        public static byte[] ReadMemoryValueCmd = new byte[] { 0x22, 0x00 };

        /// <summary> 讀取記憶體值測試指令 </summary>
        public static readonly byte[] ReadMemoryTestCmd = new byte[] { 0x22, 0x00, 0x01, 0x00, 0x02, 0x00, 0x03 };

        /// <summary> 日間模式亮度 </summary>
        public static readonly byte[] ReadMemory_SunModeBrightness = new byte[] { 0x22, 0xC8 };

        /// <summary> 夜間模式亮度 </summary>
        public static readonly byte[] ReadMemory_NightModeBrightness = new byte[] { 0x22, 0xC9 };

        /// <summary> 排氣閘門模式 </summary>
        public static readonly byte[] ReadMemory_ValveMode = new byte[] { 0x22, 0xCA };

        /// <summary> 檔位轉速 </summary>
        public static readonly byte[] ReadMemory_AutoMode1RPM = new byte[] { 0x22, 0x01 };

        /// <summary> 油門開度 </summary>
        public static readonly byte[] ReadMemory_AutoMode1TPS = new byte[] { 0x22, 0x02 };

        /// <summary> 延遲時間 </summary>
        public static readonly byte[] ReadMemory_AutoMode1DelayTime = new byte[] { 0x22, 0x03 };

        /// <summary> 檔位轉速 </summary>
        public static readonly byte[] ReadMemory_AutoMode2RPM = new byte[] { 0x22, 0x04 };

        /// <summary> 油門開度 </summary>
        public static readonly byte[] ReadMemory_AutoMode2TPS = new byte[] { 0x22, 0x05 };

        /// <summary> 延遲時間 </summary>
        public static readonly byte[] ReadMemory_AutoMode2DelayTime = new byte[] { 0x22, 0x06 };

        /// <summary> 檔位轉速 </summary>
        public static readonly byte[] ReadMemory_AutoMode3RPM = new byte[] { 0x22, 0x07 };

        /// <summary> 油門開度 </summary>
        public static readonly byte[] ReadMemory_AutoMode3TPS = new byte[] { 0x22, 0x08 };

        /// <summary> 延遲時間 </summary>
        public static readonly byte[] ReadMemory_AutoMode3DelayTime = new byte[] { 0x22, 0x09 };

        /// <summary> 調整減震器2015年以前車型 </summary>
        public static readonly byte[] SettingMelsazoAbsorberYearBefore2014 = new byte[] { 0x41, 0xF0, 0x03 };

        /// <summary> 調整減震器2015年以後車型 </summary>
        public static readonly byte[] SettingMelsazoAbsorberYearAfter2015 = new byte[] { 0x41, 0xF0, 0x01 };

        /// <summary> 進入遠端診斷模式 </summary>
        public static readonly byte[] RemoteDiagnosticInit = new byte[] { 0xF2, 0x00, 0x07 };

        /// <summary> 刪除遠端診斷模式的DTC </summary>
        public static byte[] RemoteDiagnosticClearDtc = new byte[] { 0xF6, 0x00, 0x00 };

        /// <summary> 遠端診斷的抬頭指令 </summary>
        public static readonly byte[] RemoteDiagnosticLvData = new byte[] { 0xF3, 0x21, 0x0E };

        /// <summary> 結束遠端診斷模式 </summary>
        public static readonly byte[] RemoteDiagnosticExit = new byte[] { 0x90, 0x82 };

        /// <summary> 操控前桿前胎充氣壓力 </summary>
        public static readonly byte[] ReadMemory_FrontComfortableCompress = new byte[] { 0x22, 0x65 };

        /// <summary> 操控前桿前胎放氣壓力 </summary>
        public static readonly byte[] ReadMemory_FrontComfortableExtend = new byte[] { 0x22, 0x64 };

        /// <summary> 操控後桿後胎充氣壓力 </summary>
        public static readonly byte[] ReadMemory_RearComfortableCompress = new byte[] { 0x22, 0x67 };

        /// <summary> 操控後桿後胎放氣壓力 </summary>
        public static readonly byte[] ReadMemory_RearComfortableExtend = new byte[] { 0x22, 0x66 };

        /// <summary> 一般模式前桿前胎充氣壓力 </summary>
        public static readonly byte[] ReadMemory_FrontNormalCompress = new byte[] { 0x22, 0x69 };

        /// <summary> 一般模式前桿前胎放氣壓力 </summary>
        public static readonly byte[] ReadMemory_FrontNormalExtend = new byte[] { 0x22, 0x68 };

        /// <summary> 一般模式後桿後胎充氣壓力 </summary>
        public static readonly byte[] ReadMemory_RearNormalCompress = new byte[] { 0x22, 0x6B };

        /// <summary> 一般模式後桿後胎放氣壓力 </summary>
        public static readonly byte[] ReadMemory_RearNormalExtend = new byte[] { 0x22, 0x6A };

        /// <summary> 運動模式前桿前胎充氣壓力 </summary>
        public static readonly byte[] ReadMemory_FrontSportCompress = new byte[] { 0x22, 0x6D };

        /// <summary> 運動模式前桿前胎放氣壓力 </summary>
        public static readonly byte[] ReadMemory_FrontSportExtend = new byte[] { 0x22, 0x6C };

        /// <summary> 運動模式後桿後胎充氣壓力 </summary>
        public static readonly byte[] ReadMemory_RearSportCompress = new byte[] { 0x22, 0x6F };

        /// <summary> 運動模式後桿後胎放氣壓力 </summary>
        public static readonly byte[] ReadMemory_RearSportExtend = new byte[] { 0x22, 0x6E };

        /// <summary> 讀取reference ID指令 </summary>
        public static readonly byte[] readReferenceMemoryCmd = new byte[] { 0x22, 0x00, 0xFF };

        /// <summary> 抹除記憶體指令 </summary>
        public static readonly byte[] eraseMemoryCmd = new byte[] { 0x31, 0x01, 0xFF, 0x00 };

        /// <summary> 刪除DTC指令 </summary>
        public static readonly byte[] ClearDtcCmd = new byte[] { 0x14, 0xFF };
        
        /// <summary>
        /// 結束指令
        /// </summary>
        public static readonly byte[] exitCmd = new byte[] { 0x82 };
    }
}
