/*
 * Decodes motor diagnostic trouble code responses into per-ECU lists of integer code ids and hands
 * them to a MotorDtcIcmDBHelper, which looks up descriptions and exposes the results through
 * ValuesMap and the command dictionaries. Unpack(byte[]) walks length-prefixed blocks with the
 * first decoder registered for the EcuID set beforehand. UnpackJ1939 reads fixed-width ids after a
 * two-byte header, for an ECU passed by the caller. Both build a ConcurrentDictionary from ECU id
 * to code list, copy the inherited dtcs list into it and then run GetInfoFromIcmDB; any exception
 * makes them return false. The list overload concatenates response chunks first and picks a path
 * by firmware number.
 */
using CaldaRel.Database;
using CaldaRel.Database.IcmDBHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace CaldaRel.Data.Unpacker
{
    /// <summary>
    /// The helper is created in each constructor from the same source given to the base class, and
    /// every lookup and pass-through property below goes through it.
    /// </summary>
    public class MotorDtcDataUnpacker : DtcDataUnpacker
    {
        // MotorDtcIcmDBHelper
        protected MotorDtcIcmDBHelper motorDtcDBHelper = null;

        // ecu id
        protected uint ecuId = 0;
        /// <summary>
        /// Must be set before Unpack(byte[]), which picks its decoder by this value and files every
        /// block under it; UnpackJ1939 takes its ECU id as a parameter and leaves this untouched.
        /// </summary>
        public uint EcuID
        {
            get
            {
                return ecuId;
            }

            set
            {
                this.ecuId = value;
            }
        }

        #region Constructor

        /// <summary>
        /// Passes the stream and file name to the base and builds the helper from the same stream
        /// plus the optional item-name and pattern language databases.
        /// </summary>
        public MotorDtcDataUnpacker(Stream stream, string fileName,
            string iso3CountryCodeStr = null,
            Encoding encoding = null,
            MultiLangIcmDBHelper itemNameMultiLangDb = null,
            MultiLangIcmDBHelper patternMultiLangDb = null)
            : base(stream, fileName, iso3CountryCodeStr, encoding)
        {
            if (motorDtcDBHelper == null)
            {
                motorDtcDBHelper = new MotorDtcIcmDBHelper(stream, fileName, iso3CountryCodeStr, encoding, itemNameMultiLangDb, patternMultiLangDb);
            }
        }

        /// <summary>
        /// Same as the stream constructor, but both the base and the helper are given this database
        /// path.
        /// </summary>
        public MotorDtcDataUnpacker(string dtcLorbefenDbPath,
            string iso3CountryCodeStr = null,
            Encoding encoding = null,
            MultiLangIcmDBHelper itemNameMultiLangDb = null,
           MultiLangIcmDBHelper patternMultiLangDb = null)
            : base(dtcLorbefenDbPath, iso3CountryCodeStr, encoding)
        {
            if (motorDtcDBHelper == null)
            {
                motorDtcDBHelper = new MotorDtcIcmDBHelper(dtcLorbefenDbPath, iso3CountryCodeStr, encoding, itemNameMultiLangDb, patternMultiLangDb);
            }
        }

        /// <summary>
        /// Same again, with one already opened IcmDB shared by the base and the helper.
        /// </summary>
        public MotorDtcDataUnpacker(IcmDB dtcDB,
            string iso3CountryCodeStr = null,
            Encoding encoding = null,
            MultiLangIcmDBHelper itemNameMultiLangDb = null,
            MultiLangIcmDBHelper patternMultiLangDb = null)
            : base(dtcDB, iso3CountryCodeStr, encoding)
        {
            if (motorDtcDBHelper == null)
            {
                motorDtcDBHelper = new MotorDtcIcmDBHelper(dtcDB, iso3CountryCodeStr, encoding, itemNameMultiLangDb, patternMultiLangDb);
            }
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Builds a fixed map of three ECU ids to code lists (ECU 2 gets five codes, 7 gets three,
        /// 9 gets one) and runs the description query on it; returns true once the query returns.
        /// </summary>
        private bool UnpackTest()
        {
            List<int> dtcs = new List<int>();
            int[] unpacked = new int[] { 261, 272, 310, 321, 821 };
            foreach (int i in unpacked)
            {
                dtcs.Add(i);
            }

            List<int> dtcs1 = new List<int>();
            int[] unpacked1 = new int[] { 261, 272, 821 };
            foreach (int i in unpacked1)
            {
                dtcs1.Add(i);
            }

            List<int> dtcs2 = new List<int>();
            int[] unpacked2 = new int[] { 822 };
            foreach (int i in unpacked2)
            {
                dtcs2.Add(i);
            }

            List<uint> ecuIds = new List<uint>();
            uint[] testEcu = new uint[] { 2, 7, 9 };
            foreach (uint i in testEcu)
            {
                ecuIds.Add(i);
            }

            ConcurrentDictionary<uint, List<int>> dtcsDict = new ConcurrentDictionary<uint, List<int>>();
            dtcsDict.TryAdd(testEcu[0], dtcs);
            dtcsDict.TryAdd(testEcu[1], dtcs1);
            dtcsDict.TryAdd(testEcu[2], dtcs2);
            motorDtcDBHelper.GetInfoFromIcmDB(ref dtcsDict);
            return true;
        }
        #endregion

        #region IDataUnpacker Members
        /// <summary>
        /// Returns false for null or empty input, otherwise reports whether every block was read
        /// and the description query finished without throwing.
        /// </summary>
        public override bool Unpack(byte[] datas)
        {
            if (datas == null)
            {
                return false;
            }

            if (datas.Length < 1)
            {
                return false;
            }

            // unpack status
            bool unpackStatus = false;

            // dtcsDict used only when ecu support multiple dtc
            ConcurrentDictionary<uint, List<int>> dtcsDict = new ConcurrentDictionary<uint, List<int>>();

            // unpack stream
            using (IcmBinaryReader ibr = new IcmBinaryReader(datas))
            {
                try
                {
                    // sum last read bytes
                    int sum = datas.Length;
                    // Each pass consumes one length byte plus that many data bytes. Example: 7
                    // bytes {3,a,b,c,2,d,e} give len 4 (sum 3), then len 3 (sum 0), ending the
                    // loop after two blocks.
                    while (sum > 0)
                    {
                        // read block length
                        int len = 0;
                        byte blockLen = ibr.ReadByte();
                        len++;
                        len += blockLen;

                        // get current decoder content
                        List<EcuDecoder> decoders = motorDtcDBHelper.GetDecoders(ecuId);
                        if (decoders == null)
                        {
                            throw new Exception("DTC UNPACK NO ANY DECODER EXIST !");
                        }
                        // Only the first decoder for the current EcuID is used for every block; an
                        // empty list throws from the indexer and ends as a false result.
                        EcuDecoder decoder = decoders[0];
                        byte[] curDecoderData = ibr.ReadBytes(blockLen);

                        // unpack raw datas
                        if (Unpack(curDecoderData,
                            decoder.BlockLength,
                            decoder.StartPosition,
                            decoder.DataLength,
                            0, "") == true)
                        {
                            // On success the codes the inherited decoder left in dtcs are appended
                            // under the same EcuID key, so all blocks accumulate in one list.
                            if (!dtcsDict.ContainsKey(ecuId))
                            {
                                dtcsDict.TryAdd(ecuId, new List<int>());
                            }
                            // dtcs != null true
                            if (dtcs.Count <= 0)
                            {
                                throw new Exception("DTC ID UNPACK FAILED !");
                            }
                            dtcsDict[ecuId].AddRange(new List<int>(dtcs));
                        }
                        else
                        {
                            // A failed block halts only debug builds; otherwise it is skipped and
                            // its bytes still count toward sum.
                            Debug.Assert(false);
                        }

                        sum -= len;
                    }

                    // DB Query to get description strings
                    motorDtcDBHelper.GetInfoFromIcmDB(ref dtcsDict);
                    // Set only after the single description query over all collected codes has
                    // returned.
                    unpackStatus = true;
                }
                catch (Exception)
                {
                    // Any exception, including the two thrown in the loop, turns into a false
                    // result.
                    ibr.Dispose();
                    unpackStatus = false;
                }
            }
            return unpackStatus;
        }

        /// <summary>
        /// datas must hold a status byte, a progress byte and then ids of dtcDecodeType bytes each;
        /// the ecuId parameter is the dictionary key and the EcuID property is not consulted.
        /// </summary>
        public bool UnpackJ1939(byte[] datas, uint ecuId, int dtcDecodeType)
        {
            // Only the low 8 bits count, so 0x102 becomes 2; zero is rejected just below.
            uint dtcCountPerUnit = (byte)dtcDecodeType;

            if (datas == null || dtcCountPerUnit == 0)
            {
                return false;
            }

            if (datas.Length < 2)
            {
                return false;
            }

            // unpack status
            bool unpackStatus = false;

            // dtcsDict used only when ecu support multiple dtc
            ConcurrentDictionary<uint, List<int>> dtcsDict = new ConcurrentDictionary<uint, List<int>>();

            // unpack stream
            using (IcmBinaryReader ibr = new IcmBinaryReader(datas))
            {
                try
                {
                    int sum = 0;

                    // status byte
                    ibr.ReadByte();
                    sum++;

                    // progressbar byte
                    ibr.ReadByte();
                    sum++;

                    // total dtc count
                    long totalDtcsCount = (datas.Length - sum) / dtcCountPerUnit;

                    dtcs.Clear();

                    // Integer division drops a trailing partial id: 9 bytes with 3-byte ids give
                    // (9 - 2) / 3 = 2 ids, and the last byte is never read.
                    for (int i = 0; i < totalDtcsCount; i++)
                    {
                        byte[] rawDtcIdData = ibr.ReadBytes((int)dtcCountPerUnit);
                        int rawDtcId = 0;
                        // Widths 2 and 3 are assembled high byte first, e.g. 0x12 0x34 gives
                        // 0x1234 = 4660; any other width leaves the id at 0.
                        if (dtcCountPerUnit == 2)
                        {
                            rawDtcId = (rawDtcIdData[0] << 8) + rawDtcIdData[1];
                        }
                        else if (dtcCountPerUnit == 3)
                        {
                            rawDtcId = (rawDtcIdData[0] << 16) + (rawDtcIdData[1] << 8) + rawDtcIdData[2];
                        }
                        // Keeps each id once in first-seen order; the else branch writes back the
                        // same value, so a repeat changes nothing.
                        if (!dtcs.Contains(rawDtcId))
                        {
                            dtcs.Add(rawDtcId);
                        }
                        else
                        {
                            dtcs[dtcs.IndexOf(rawDtcId)] = rawDtcId;
                        }
                    }

                    if (!dtcsDict.ContainsKey(ecuId))
                    {
                        dtcsDict.TryAdd(ecuId, new List<int>());
                    }
                    // dtcs != null true
                    if (dtcs.Count <= 0)
                    {
                        // A response with only the two header bytes yields no ids and is reported
                        // as a failure through this exception.
                        throw new Exception("DTC ID UNPACK FAILED !");
                    }
                    dtcsDict[ecuId].AddRange(new List<int>(dtcs));
                    // dtcs is cleared after it is copied, so the next call starts empty. On the
                    // failure path it is not cleared here; each call also clears it before
                    // reading.
                    dtcs.Clear();

                    // DB Query to get description strings
                    motorDtcDBHelper.GetInfoFromIcmDB(ref dtcsDict, dtcCountPerUnit);
                    // The id width was passed to the query along with the map; success is set only
                    // after it returns.
                    unpackStatus = true;
                }
                catch (Exception)
                {
                    ibr.Dispose();
                    unpackStatus = false;
                }
            }
            return unpackStatus;
        }


        /// <summary>
        /// Returns the helper's result map keyed by ECU id, meaningful after an Unpack call has run
        /// the description query.
        /// </summary>
        public Dictionary<uint, ConcurrentDictionary<int, DtcData>> ValuesMap
        {
            get
            {
                return this.motorDtcDBHelper.ValuesMap;
            }
        }

        /// <summary>
        /// Clear all cached resource
        /// </summary>
        public void Clear()
        {
            motorDtcDBHelper.Clear();
        }

        /// <summary>
        /// Chunks are joined in list order; firmware 23 goes to UnpackForFirmwareVer23 and every
        /// other number to Unpack(byte[]).
        /// </summary>
        public override bool Unpack(List<byte[]> datasList, int firmwareNum, string customerCompanyName)
        {
            byte[] datas = null;
            // Handle all response data
            if (firmwareNum == 23)
            {
                return UnpackForFirmwareVer23(datasList.SelectMany(a => a).ToArray());
            }
            else
            {
                datas = datasList.SelectMany(a => a).ToArray();
            }
            return Unpack(datas);
        }

        #endregion           

        #region Properties

        /// <summary>
        /// Both command maps come straight from the helper.
        /// </summary>
        public Dictionary<uint, List<DtcCmdInfo>> DtcCmdsDict
        {
            get
            {
                return motorDtcDBHelper.DtcCmdsDict;
            }
        }

        public Dictionary<uint, List<DtcCmdInfo>> ClearDtcCmdsDict
        {
            get
            {
                return motorDtcDBHelper.ClearDtcCmdsDict;
            }
        }

        /// <summary>
        /// Current item name Multi-lang IcmDB
        /// </summary>
        public override MultiLangIcmDBHelper CurrentItemNameMultiLangIcmDb
        {
            // Without a helper the getter gives null and the setter does nothing; the pattern
            // database property below behaves the same way.
            get
            {
                if (motorDtcDBHelper != null)
                {
                    return motorDtcDBHelper.CurrentItemMultiLangIcmDb;
                }
                else
                {
                    return null;
                }

            }
            set
            {
                if (motorDtcDBHelper != null)
                {
                    motorDtcDBHelper.CurrentItemMultiLangIcmDb = value;
                }
            }
        }

        /// <summary>
        ///  Pattern Multi-lang IcmDB
        /// </summary>
        public override MultiLangIcmDBHelper CurrentPatternMultiLangIcmDb
        {
            get
            {
                if (motorDtcDBHelper != null)
                {
                    return motorDtcDBHelper.CurrentPatternMultiLangIcmDb;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (motorDtcDBHelper != null)
                {
                    motorDtcDBHelper.CurrentPatternMultiLangIcmDb = value;
                }
            }
        }
        #endregion
    }
}
