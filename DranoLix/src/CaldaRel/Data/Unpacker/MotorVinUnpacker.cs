/*
 * Identifies a vehicle from a module code read out of an ECU response and keeps the matching
 * MotorVinData record and module code for the getters below. The byte-based Unpack paths record
 * the ECU id, point the MotorVinIcmDBHelper at it, then try each decoder's window of the block
 * against the helper's dictionary of records keyed by code text; the first hit is cloned into
 * mMotorVinData. When no window matches, a clone of the database's "Unknown" record, or a freshly
 * built one, is stored and false is returned. Unpack(uint, string) instead searches records by
 * vehicle id. The getters read only the state left by the most recent call.
 */
using CaldaRel.Database;
using CaldaRel.Database.IcmDBHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CaldaRel.Data.Unpacker
{
    public class MotorVinUnpacker : IDataUnpacker
    {
        /// <summary>
        /// ECU of the last unpack; GetVehicleName, GetVehicleId and GetManufacture without
        /// arguments return an empty string while it is 0.
        /// </summary>
        private uint EcuID = 0;
        #region Instances
        // DB Helper
        protected MotorVinIcmDBHelper motorVinDBHelper = null;
        /// <summary>
        /// Asks the helper again on every access, for the ECU in EcuID, and gives null when there
        /// is no helper.
        /// </summary>
        protected Dictionary<string, MotorVinData> CurrentMotorVinDatas
        {
            get
            {
                return motorVinDBHelper?.GetMotorVinDatas(EcuID);
            }
        }
        #endregion

        /// <summary>
        /// Unknown module code
        /// </summary>
        private readonly string UnknownModuleCodeStr = "Unknown";

        #region Simulate

        /// <summary>
        /// When true, the fixed block below replaces whatever bytes a caller passes in, and the
        /// vehicle-id path substitutes a fixed id.
        /// </summary>
        private bool IsSimulateModeEnable = false;

        byte[] SimulateVinRawData = new byte[] { 0x00, 0x07, 0x54, 0x58, 0x48, 0x2d, 0x30, 0x32, 0x45 };
        #endregion

        #region Constructor

        /// <summary>
        /// Each constructor only builds the helper from its source (a stream, a path or an open
        /// IcmDB) and the optional language databases.
        /// </summary>
        public MotorVinUnpacker(Stream stream, string fileName,
            string iso3CountryCodeStr = null, Encoding encoding = null,
            MultiLangIcmDBHelper itemNameMultiLangDb = null,
            MultiLangIcmDBHelper patternMultiLangDb = null)
        {
            if (motorVinDBHelper == null)
            {
                motorVinDBHelper = new MotorVinIcmDBHelper(stream, fileName, iso3CountryCodeStr, encoding, itemNameMultiLangDb, patternMultiLangDb);
            }
        }

        public MotorVinUnpacker(string motorVinLorbefenDbPath,
            string iso3CountryCodeStr = null, Encoding encoding = null,
            MultiLangIcmDBHelper itemNameMultiLangDb = null,
            MultiLangIcmDBHelper patternMultiLangDb = null)
        {
            if (motorVinDBHelper == null)
            {
                motorVinDBHelper = new MotorVinIcmDBHelper(motorVinLorbefenDbPath, iso3CountryCodeStr, encoding, itemNameMultiLangDb, patternMultiLangDb);
            }

        }

        public MotorVinUnpacker(IcmDB motorVinDB,
            string iso3CountryCodeStr = null, Encoding encoding = null,
            MultiLangIcmDBHelper itemNameMultiLangDb = null,
            MultiLangIcmDBHelper patternMultiLangDb = null)
        {
            if (motorVinDBHelper == null)
            {
                motorVinDBHelper = new MotorVinIcmDBHelper(motorVinDB, iso3CountryCodeStr, encoding, itemNameMultiLangDb, patternMultiLangDb);
            }

        }
        #endregion

        #region Properties

        /// <summary>
        ///  Vin  Database Helper
        /// </summary>
        public MotorVinIcmDBHelper VinLorbefenDBHelper
        {
            get
            {
                return motorVinDBHelper;
            }
        }

        #endregion

        #region Members
        /// <summary>
        /// Fallback when the database has no usable "Unknown" record: a new record with a fixed
        /// brand and the Unknown name, while mModuleCode gets hyphenated hex of the block, e.g.
        /// {0x3A, 0xF5} becomes "3A-F5". The record's own ModuleCode is not filled here.
        /// </summary>
        private void CreateUnknownVinData(uint ecuId, byte[] data)
        {
            if (mMotorVinData != null)
            {
                mMotorVinData.Dispose();
                mMotorVinData = null;
            }
            mMotorVinData = new MotorVinData();
            mMotorVinData.EcuID = ecuId;
            mModuleCode = BitConverter.ToString(data);
            mMotorVinData.Brand = "PELVETRO";
            mMotorVinData.VehicleName = UnknownModuleCodeStr;
        }

        /// <summary>
        /// Variant for the vehicle-id path: ECU id 0 on the record and a fixed placeholder module
        /// code instead of hex text.
        /// </summary>
        private void CreateUnknownVinData()
        {
            if (mMotorVinData != null)
            {
                mMotorVinData.Dispose();
                mMotorVinData = null;
            }
            mMotorVinData = new MotorVinData();
            mMotorVinData.EcuID = 0;
            mModuleCode = "－－";
            mMotorVinData.Brand = "PELVETRO";
            mMotorVinData.VehicleName = UnknownModuleCodeStr;
        }

        /// <summary>
        /// GetUnknow :
        /// 
        ///     Carry unknown vehicle's data
        /// </summary>
        private bool GetUnknownVinData(uint ecuId, byte[] data)
        {
            // The current record is disposed first, so after a false return mMotorVinData is null
            // and the caller must build one.
            bool isGetSuccess = false;

            if (mMotorVinData != null)
            {
                mMotorVinData.Dispose();
                mMotorVinData = null;
            }

            // Success needs a dictionary with a non-null "Unknown" entry.
            Dictionary<string, MotorVinData> dict = motorVinDBHelper.GetMotorVinDatas();
            MotorVinData unknownData;
            if (dict != null && dict.TryGetValue(UnknownModuleCodeStr, out unknownData) && unknownData != null)
            {
                // Cloned so that setting VehicleName and ModuleCode leaves the database entry as
                // it was.
                mMotorVinData = unknownData.Clone() as MotorVinData;
                mMotorVinData.VehicleName = UnknownModuleCodeStr;
                mModuleCode = BitConverter.ToString(data);
                mMotorVinData.ModuleCode = mModuleCode;
                isGetSuccess = true;
            }

            return isGetSuccess;
        }

        /// <summary>
        /// The caller's brand replaces the fallback record's brand only on failure; a match keeps
        /// the database brand.
        /// </summary>
        public bool Unpack(byte[] datas, string brand)
        {
            bool result = Unpack(datas);
            if (result == false && mMotorVinData != null)
            {
                mMotorVinData.Brand = brand;
            }
            return result;
        }

        /// <summary>
        /// Same for the vehicle-id path, whose failure branch always leaves a record to update.
        /// </summary>
        public bool Unpack(uint ecuId, string vehicleId, string brand)
        {
            bool result = Unpack(ecuId, vehicleId);
            if (result == false)
            {
                mMotorVinData.Brand = brand;
            }
            return result;
        }


        #region IDataUnpacker Members
        /// <summary>
        /// The first two bytes are the ECU id and the rest is the code block, so at least three
        /// bytes are required; e.g. 9 bytes give a 7-byte block.
        /// </summary>
        public virtual bool Unpack(byte[] datas)
        {
            // Debug
            if (IsSimulateModeEnable == true)
            {
                datas = this.SimulateVinRawData;
            }

            using (IcmBinaryReader ibr = new IcmBinaryReader(datas))
            {
                int blockLen = datas.Count() - 2;
                if (blockLen <= 0)
                {
                    return false;
                }

                // ecu id
                ushort ecuId = ibr.ReadUInt16();

                byte[] curDecoderData = null;
                try
                {
                    curDecoderData = ibr.ReadBytes(blockLen);

                    this.EcuID = ecuId;
                    this.motorVinRawDatas = curDecoderData;
                }
                catch (Exception)
                {
                    ibr.Dispose();
                    return false;
                }

                // The helper follows the ECU of this call.
                motorVinDBHelper.EcuID = this.EcuID;
                // A null decoder list returns false without any fallback, leaving the previous
                // record in place.
                List<EcuDecoder> decoders = motorVinDBHelper.GetDecoders();
                if (decoders == null)
                {
                    return false;
                }

                foreach (var item in decoders)
                {
                    // Each decoder gets its own copy of the block; the first whose window text is
                    // a database key wins and ends the search.
                    if (Unpack(curDecoderData.Clone() as byte[], blockLen, item.StartPosition, item.DataLength) == true)
                    {
                        return true;
                    }
                }
                // Unsuccess, default carry
                if (GetUnknownVinData(ecuId, curDecoderData) == false)
                {
                    // Reached only when the database has no usable "Unknown" record.
                    CreateUnknownVinData(ecuId, curDecoderData);
                }
                return false;

            }
        }

        /// <summary>
        /// Takes the ECU id from the caller and treats the whole array as the code block, with no
        /// two-byte prefix; otherwise it follows the same decoder search and fallback.
        /// </summary>
        public bool Unpack(byte[] datas, uint ecuId)
        {
            // Debug
            if (IsSimulateModeEnable == true)
            {
                datas = this.SimulateVinRawData;
            }

            using (IcmBinaryReader ibr = new IcmBinaryReader(datas))
            {
                int blockLen = datas.Count();
                if (blockLen <= 0)
                {
                    return false;
                }

                byte[] curDecoderData = null;
                try
                {
                    curDecoderData = ibr.ReadBytes(blockLen);

                    this.EcuID = ecuId;
                    this.motorVinRawDatas = curDecoderData;
                }
                catch (Exception)
                {
                    ibr.Dispose();
                    return false;
                }

                motorVinDBHelper.EcuID = this.EcuID;
                List<EcuDecoder> decoders = motorVinDBHelper.GetDecoders();
                if (decoders == null)
                {
                    return false;
                }

                foreach (var item in decoders)
                {
                    if (Unpack(curDecoderData.Clone() as byte[], blockLen, item.StartPosition, item.DataLength) == true)
                    {
                        return true;
                    }
                }

                // Unsuccess, default carry
                if (GetUnknownVinData(ecuId, curDecoderData) == false)
                {
                    CreateUnknownVinData(ecuId, curDecoderData);
                }
                return false;

            }
        }
        #endregion

        // v2.0.2 add for motor can vehicleId unpacked
        public bool Unpack(uint ecuId, string vehicleId)
        {
            if (IsSimulateModeEnable == true)
            {
                vehicleId = "90336";
            }

            // Matches whole records by VehicleID instead of decoding bytes; the unpacker's EcuID
            // is set even when nothing matches, so the argument-less getters still return the
            // fallback values unless ecuId is 0.
            this.EcuID = ecuId;
            motorVinDBHelper.EcuID = this.EcuID;

            var moudleCodesInfoList = motorVinDBHelper.GetAllMotorVinDatasList().Where(x => x.VehicleID.Equals(vehicleId));
            if (moudleCodesInfoList != null && moudleCodesInfoList.Count() > 0)
            {
                // A clone of the database object is stored, as in the byte-based paths.
                // It is the first match in list order.
                mMotorVinData = moudleCodesInfoList.ToList()[0].Clone() as MotorVinData;
                mModuleCode = mMotorVinData.ModuleCode;
                return true;
            }

            // Default carry
            CreateUnknownVinData();
            return false;
        }

        /// <summary>
        ///  Unpack a VIN data block
        /// </summary>
        public virtual bool Unpack(byte[] datas, int perMotorVinDataBlockLen, int startPos, int dataLen, int firmwareNum = 0, string customerCompanyName = "")
        {
            // The window must fit in the block: with a 7-byte block, start 2 and length 5 end at 7
            // and pass, while length 6 ends at 8 and is refused.
            if (dataLen + startPos > perMotorVinDataBlockLen)
            {
                return false;
            }

            bool rtn = false;

            byte[] curDecoderData = null;
            using (IcmBinaryReader ibr = new IcmBinaryReader(datas))
            {
                try
                {
                    if (startPos != 0)
                    {
                        ibr.ReadBytes(startPos);
                    }
                    curDecoderData = ibr.ReadBytes(dataLen);

                }
                catch (Exception)
                {
                    ibr.Dispose();
                }
            }

            Dictionary<string, MotorVinData> dict = motorVinDBHelper.GetMotorVinDatas();
            if (dict != null)
            {
                // The window bytes are read as text in the platform's default encoding and must
                // equal a dictionary key exactly.
                string code = string.Intern(Encoding.Default.GetString(curDecoderData));
                if (dict.ContainsKey(code))
                {
                    // The previous record is released only on a match; a miss leaves mMotorVinData
                    // and mModuleCode as they were.
                    if (mMotorVinData != null)
                    {
                        mMotorVinData.Dispose();
                        mMotorVinData = null;
                    }
                    mMotorVinData = dict[code].Clone() as MotorVinData;
                    // Interned so that repeated codes share one string instance.
                    mModuleCode = string.Intern(code);
                    rtn = true;
                }
            }


            return rtn;
        }


        /// <summary>
        /// Null until an unpack path stores a record.
        /// </summary>
        public MotorVinData MotorVinData
        {
            get
            {
                return mMotorVinData;
            }
        }

        /// <summary>
        /// Set by each unpack path; the setter lets callers overwrite it without touching the
        /// record.
        /// </summary>
        public string ModuleCode
        {
            get
            {
                return mModuleCode;
            }
            set
            {
                mModuleCode = value;
            }
        }

        public string GetVehicleName()
        {
            if (EcuID == 0 || MotorVinData == null)
            {
                return "";
            }
            else
            {
                return this.MotorVinData.VehicleName;
            }
        }

        public string GetVehicleId()
        {
            if (EcuID == 0 || MotorVinData == null)
            {
                return "";
            }
            else
            {
                return MotorVinData.VehicleID;
            }
        }

        /// <summary>
        /// Looks the code up in the current ECU's dictionary, independent of the last unpacked
        /// record; a code that is not a key gives an empty string.
        /// </summary>
        public string GetVehicleName(string moduleCode)
        {
            if (CurrentMotorVinDatas == null)
            {
                return "";
            }
            else
            {
                if (CurrentMotorVinDatas.ContainsKey(moduleCode))
                {
                    return CurrentMotorVinDatas[moduleCode].VehicleName;
                }
                else
                {
                    return "";
                }

            }
        }

        public string GetManufacture()
        {
            if (EcuID == 0 || MotorVinData == null)
            {
                return "";
            }
            else
            {
                return MotorVinData.Brand;
            }
        }

        /// <summary>
        /// Same lookup as GetVehicleName(string), returning the brand.
        /// </summary>
        public string GetManufacture(string moduleCode)
        {
            if (CurrentMotorVinDatas == null)
            {
                return "";
            }
            else
            {
                if (CurrentMotorVinDatas.ContainsKey(moduleCode))
                {
                    return CurrentMotorVinDatas[moduleCode].Brand;
                }
                else
                {
                    return "";
                }
            }
        }
        #endregion

        #region Fields 
        /// <summary>
        /// Raw VIN data block of the last unpack
        /// </summary>
        private byte[] motorVinRawDatas;

        /// <summary>
        /// Motor Vin Data
        /// </summary>
        private MotorVinData mMotorVinData;

        /// <summary>
        /// Ecu Module Code: i.e. VehicleId
        /// 
        /// Compare Actural VinReqModuleCode : for example: 3xF5
        /// </summary>
        private string mModuleCode;
        #endregion

        /// <summary>
        /// Chunks are joined in order and passed to Unpack(byte[]), so the first two bytes of the
        /// first chunk become the ECU id; the firmware number and company name do not change the
        /// result.
        /// </summary>
        public virtual bool Unpack(List<byte[]> datasList, int firmwareNum = -1, string customerCompanyName = "")
        {
            byte[] datas = datasList.SelectMany(a => a).ToArray();
            return Unpack(datas);
        }
    }
}
