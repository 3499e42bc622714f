/*
 * Pulls trouble-code numbers out of raw byte blocks and passes them to the DtcIcmDBHelper, whose
 * results callers read through Values and ValuesMap. Each fixed-length block yields one code read
 * at a given offset and width. Zero codes are dropped, repeats are kept once, and if nothing
 * remains a single 0 is passed on. Chunk lists are concatenated first. For firmware 23, the chunks
 * hold length-prefixed records whose payloads are joined and then read as 2-byte codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using CaldaRel.Database;
using CaldaRel.Database.IcmDBHelper;

namespace CaldaRel.Data.Unpacker {

    public class DtcDataUnpacker : IDataUnpacker {

        protected DtcIcmDBHelper dtcDBHelper;
        protected Encoding mEncoding;
        protected List<int> dtcs = new List<int>();
        /// <summary>
        /// The three constructors differ only in what the helper is built from: a stream with a
        /// file name, a path, or an IcmDB object. Language code and encoding are passed on
        /// unchanged.
        /// </summary>
        public DtcDataUnpacker(Stream stream, string fileName,
            string iso3CountryCodeStr = null, Encoding encoding = null) {
            if (dtcDBHelper == null) {
                dtcDBHelper = new DtcIcmDBHelper(stream, fileName, iso3CountryCodeStr, encoding, null, null);
            }
        }

        public DtcDataUnpacker(string dtcIcmDbPath,
            string iso3CountryCodeStr = null, Encoding encoding = null) {
            if (dtcDBHelper == null) {
                dtcDBHelper = new DtcIcmDBHelper(dtcIcmDbPath, iso3CountryCodeStr, encoding, null, null);
            }
        }

        public DtcDataUnpacker(IcmDB dtcDB, string iso3CountryCodeStr = null, Encoding encoding = null) {
            if (dtcDBHelper == null) {
                dtcDBHelper = new DtcIcmDBHelper(dtcDB, iso3CountryCodeStr, encoding, null, null);
            }
        }

        /// <summary>
        /// 目前只为蓝牙适配器接口提供
        /// </summary>
        public virtual bool Unpack(byte[] datas) {
            // Treats every 2 bytes as one whole code.
            return Unpack(datas, 2, 0, 2);
        }   

        /// <summary>
        /// Each block of perDtcDataBlockLen bytes is one whole code.
        /// </summary>
        public bool Unpack(byte[] datas, int perDtcDataBlockLen) {
            // For block lengths other than 1, 3 or 4, only the first 2 bytes of each block are
            // read as the code and the rest are skipped. For 6-byte blocks, that means 2 bytes
            // read and 4 skipped.
            return Unpack(datas, perDtcDataBlockLen, 0, perDtcDataBlockLen);
        }
        /// <summary>
        /// dtc 数据 和 ItemNameDicitonary
        /// </summary>
        public DtcData[] Values {
            get {
                // Returns a new array on each read, so later lookups do not change an array
                // already handed out. Returns null when the helper has no values.
                if (dtcDBHelper == null || dtcDBHelper.Values == null) {
                    return null;
                }
                return dtcDBHelper.Values.ToArray();
            }
        }

        public Dictionary<int, DtcData> ValuesMap {
            get {
                return dtcDBHelper.ValuesMap;
            }
        }

        public void Clear() {
            if (dtcDBHelper == null) {
                return;
            }
            dtcDBHelper.Clear();
        }
        /// <param name="perDtcDataBlockLen">每个DTC数据块长度</param>
        /// <param name="startPos">DTC CODE 起始位置</param>
        /// <param name="dataLen">DTC数据块长度</param>
        public virtual bool Unpack(byte[] datas, int perDtcDataBlockLen, int startPos, int dataLen, int firmwareNum = 0, string customerCompanyName = "") {
            // startPos + dataLen must fit in one block; otherwise false is returned before dtcs is
            // touched. For example, offset 1 with width 2 needs blocks of at least 3 bytes.
            if (dataLen + startPos > perDtcDataBlockLen) {
                return false;
            }
            bool result = false;
            // Bytes short of a whole block at the end are ignored: 7 bytes with 2-byte blocks give
            // 3 codes. A block length of zero makes this division throw, before the try below.
            int dtcCount = datas.Length / perDtcDataBlockLen;
            // Codes from a previous call are discarded, so each call replaces the lookup input.
            dtcs.Clear();
            int temp = 0;

            using (CaldaRel.Database.IcmBinaryReader reader = new CaldaRel.Database.IcmBinaryReader(datas)) {
                try {
                    for (int i = 0; i < dtcCount; i++) {
                        if (startPos != 0) {
                            reader.ReadBytes(startPos);
                        }
                        // Width 1 reads a byte. Width 3 puts a byte in bits 16 to 23 and adds a
                        // UInt16. Width 4 reads a UInt32 cast to int. Any other width, 2 included,
                        // reads a UInt16.
                        if (dataLen == 1) {
                            temp = reader.ReadByte();
                        }
                        else if (dataLen == 3) {
                            temp = reader.ReadByte();
                            temp <<= 16;
                            temp += reader.ReadUInt16();
                        }
                        else if (dataLen == 4) {
                            temp = (int)reader.ReadUInt32();
                        }
                        else {
                            temp = reader.ReadUInt16();
                        }

                        // The rest of every block is skipped, a zero code's too, so the reader
                        // stays in step with later blocks; a zero code is not kept.
                        int otherLen = perDtcDataBlockLen - (startPos + dataLen);
                        if (otherLen > 0) {
                            reader.ReadBytes(otherLen);
                        }
                        // Keeps each non-zero code once, in first-seen order; a repeat leaves the
                        // list unchanged.
                        if (temp != 0) {
                            if (!dtcs.Contains(temp)) {
                                dtcs.Add(temp);
                            } else {
                                dtcs[dtcs.IndexOf(temp)] = temp;
                            }
                        }
                    }
                    result = true;
                }
                catch (Exception) {
                    // On a read failure parsing stops and false is returned, yet the codes read
                    // before it are still looked up below.
                    result = false;
                }
                if(dtcs.Count == 0) {
                    // An empty result is sent as a single 0, so the helper always receives at
                    // least one entry.
                    dtcs.Add(0);
                }
                // Passed by ref, so the helper can change or replace the list dtcs refers to.
                dtcDBHelper.GetInfoFromIcmDB(ref dtcs);
                return result;
            }
        }

        public virtual bool Unpack(List<byte[]> datasList, int firmwareNum, string customerCompanyName) {
            byte[] datas = null;
            // Firmware 23 data is parsed as length-prefixed records. Any other number joins the
            // chunks and reads 2-byte codes.
            if (firmwareNum == 23) {
                return UnpackForFirmwareVer23(datasList.SelectMany(a => a).ToArray<byte>());
            }
            else {
                datas = datasList.SelectMany(a => a).ToArray<byte>();
                return Unpack(datas, 2, 0, 2);
            }
        }

        public byte[] RemoveFirstNBytes(byte[] oldArray, int removeFirstNBytesNum) {
            // Copies everything after the first n bytes, so 5 bytes with n = 2 give the last 3. An
            // n greater than the length makes the new array size negative and throws.
            byte[] newArray = new byte[oldArray.Length - removeFirstNBytesNum];
            Buffer.BlockCopy(oldArray, removeFirstNBytesNum, newArray, 0, newArray.Length);
            return newArray;
        }

        public bool UnpackForFirmwareVer23(byte[] rawDatas) {
            List<byte[]> mDatasList = new List<byte[]>();
            using (CaldaRel.Database.IcmBinaryReader dataStreamReader = new CaldaRel.Database.IcmBinaryReader(rawDatas)) {
                try {
                    int len = rawDatas.Length;
                    int pos = 0;
                    // Each record is 2 ignored bytes, a 1-byte length, and that many payload
                    // bytes, and the loop ends once pos reaches the array length. For example, 2
                    // bytes, length 4, 4 bytes, 2 bytes, length 2, 2 bytes yields a 6-byte payload
                    // read as three codes.
                    while (len > 0) {
                        byte[] dtcBytes;
                        dataStreamReader.ReadUInt16();
                        pos += 2;
                        byte databLen = dataStreamReader.ReadByte();
                        pos += 1;
                        dtcBytes = dataStreamReader.ReadBytes(databLen);
                        pos += databLen;
                        mDatasList.Add(dtcBytes);
                        len = rawDatas.Length - pos;
                    }
                }
                catch (Exception) {
                }
            }
            // Joins the payloads, in order, of all records read before any failure. A failure
            // inside the walk is swallowed, so a damaged tail only shortens the data.
            byte[] newsData = mDatasList.SelectMany(a => a).ToArray<byte>();
            return Unpack(newsData, 2, 0, 2);
        }

        /// <summary>
        /// Both language properties forward to the helper. Without a helper, the getter returns
        /// null and the setter does nothing.
        /// </summary>
        public virtual MultiLangIcmDBHelper CurrentItemNameMultiLangIcmDb {
            get {
                if(dtcDBHelper == null) {
                    return null;
                }
                return dtcDBHelper.CurrentItemMultiLangIcmDb;
            }
            set {
                if (dtcDBHelper == null) {
                    return;
                }
                dtcDBHelper.CurrentItemMultiLangIcmDb = value;
            }
        }

        public virtual MultiLangIcmDBHelper CurrentPatternMultiLangIcmDb {
            get {
                if (dtcDBHelper == null) {
                    return null;
                }
                return dtcDBHelper.CurrentPatternMultiLangIcmDb;
            }
            set {
                if (dtcDBHelper == null) {
                    return;
                }
                dtcDBHelper.CurrentPatternMultiLangIcmDb = value;
            }
        }
    }
}
