/*
 * Parses a raw DTC response into the inherited dtcs list and enriches it from the ICM database.
 * Unpack picks one of three record layouts by the static DmData.DTC_EncodeType: 3-byte records for
 * 1, 4-byte records for 2 and 2-byte records otherwise. Each layout takes a 16-bit code from the
 * front of a record and skips the rest. All three paths keep each code once, add a 0x00
 * placeholder when nothing was kept, and then pass the list by reference to
 * dtcDBHelper.GetInfoFromIcmDB.
 */
using System;
using System.Linq;
using System.IO;
using CaldaRel.Data.Unpacker;
using CaldaRel.Data;
using CaldaRel.Database;

namespace CommonLib.CaldaRel.Data.Unpacker
{
    public class CustomDtcDataUnpacker : DtcDataUnpacker
    {
        public CustomDtcDataUnpacker(Stream stream, string fileName) : base(stream, fileName)
        {
        }

        public CustomDtcDataUnpacker(string dtcIcmDbPath) : base(dtcIcmDbPath)
        {
        }

        public CustomDtcDataUnpacker(IcmDB dtcDB) : base(dtcDB)
        {
        }

        public override bool Unpack(byte[] datas)
        {
            if (DmData.DTC_EncodeType == 1)
            {
                return UnpackEldenia(datas);
            }
            else if (DmData.DTC_EncodeType == 2)
            {
                return UnpackLannovex(datas);
            }
            return UnpackOriginal(datas);
        }

        private bool UnpackEldenia(byte[] datas)
        {
            bool isFinishParsed = false;
            IcmBinaryReader br = new IcmBinaryReader(datas);
            // Whole records only: 10 bytes give 3 records and the last byte is never read. datas
            // must not be null, since Length is read outside the try.
            int dtcCodeListSize = (int)datas.Length / 3;
            dtcs.Clear();

            int dtcCode = 0;

            try
            {
                for (int i = 0; i < dtcCodeListSize; ++i)
                {
                    // The code is the first two bytes; the third byte of the record is read and
                    // discarded.
                    dtcCode = br.ReadUInt16();
                    br.ReadByte();

                    //填充（得到新的/更新之前已有的）ＤＴＣ
                    if (!dtcs.Contains(dtcCode))
                    {
                        dtcs.Add(dtcCode);
                    }
                    else
                    {
                        dtcs[dtcs.IndexOf(dtcCode)] = dtcCode;
                    }
                }

                isFinishParsed = true;
            }
            catch (Exception ex)
            {
                // Codes read before the failure stay in dtcs and still go through the database
                // lookup.
                isFinishParsed = false;
            }
            // An empty input, or one with no readable record, still hands one entry (code 0) to
            // the lookup.
            if (dtcs.Count == 0)
            {
                dtcs.Add(0x00);
            }
            dtcDBHelper.GetInfoFromIcmDB(ref dtcs);

            return isFinishParsed;
        }

        private bool UnpackLannovex(byte[] datas)
        {
            bool isFinishParsed = false;
            IcmBinaryReader br = new IcmBinaryReader(datas);
            int dtcCodeListSize = (int)datas.Length / 4;
            dtcs.Clear();

            int dtcCode = 0;

            try
            {
                for (int i = 0; i < dtcCodeListSize; ++i)
                {
                    dtcCode = br.ReadUInt16();
                    // Skip the second 16-bit half of each 4-byte record.
                    br.ReadUInt16();

                    //填充（得到新的/更新之前已有的）ＤＴＣ
                    if (!dtcs.Contains(dtcCode))
                    {
                        dtcs.Add(dtcCode);
                    }
                    else
                    {
                        dtcs[dtcs.IndexOf(dtcCode)] = dtcCode;
                    }
                }

                isFinishParsed = true;
            }
            catch (Exception ex)
            {
                isFinishParsed = false;
            }
            if (dtcs.Count == 0)
            {
                dtcs.Add(0x00);
            }
            dtcDBHelper.GetInfoFromIcmDB(ref dtcs);

            return isFinishParsed;
        }

        private bool UnpackOriginal(byte[] datas)
        {
            bool isFinishParsed = false;
            IcmBinaryReader br = new IcmBinaryReader(datas);
            int dtcCodeListSize = (int)datas.Length / 2;
            dtcs.Clear();

            int dtcCode = 0;

            try
            {
                for (int i = 0; i < dtcCodeListSize; ++i)
                {
                    dtcCode = br.ReadUInt16();

                    // In this layout a zero code is dropped, so an all-zero reply ends with only
                    // the 0x00 placeholder.
                    if (dtcCode != 0)
                    {
                        //填充（得到新的/更新之前已有的）ＤＴＣ
                        if (!dtcs.Contains(dtcCode))
                        {
                            dtcs.Add(dtcCode);
                        }
                        else
                        {
                            dtcs[dtcs.IndexOf(dtcCode)] = dtcCode;
                        }
                    }
                }

                isFinishParsed = true;
            }
            catch (Exception ex)
            {
                isFinishParsed = false;
            }


            if (dtcs.Count == 0)
            {
                dtcs.Add(0x00);
            }
            dtcDBHelper.GetInfoFromIcmDB(ref dtcs);


            return isFinishParsed;
        }
    }
}
