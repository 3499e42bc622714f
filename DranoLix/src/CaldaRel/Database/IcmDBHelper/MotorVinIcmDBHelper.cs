/*
 * Loads motor VIN reference data and its decoder rows from an IcmDB and serves them per ECU. Each
 * constructor opens the database through the base class, stores the two multi-language helpers,
 * and loads the DECODER table, ignoring failures. It then loads the MOTOR_VIN table, and a failure
 * there is not caught and leaves the constructor by exception. VIN rows are grouped by ECU and
 * keyed by vehicle id, and names can be swapped for translated text at load time. Lookups remember
 * the last non-zero ECU in the shared EcuID field, so the getters for decoders and VIN data affect
 * each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CaldaRel.Database.IcmDBHelper
{
    using CaldaRel.Data;

    public class MotorVinIcmDBHelper : IcmDBHelper
    {
        #region Field

        /// <summary>
        /// Shared by GetDecoders and GetMotorVinDatas: whichever last gets a non-zero id sets the
        /// ECU that both parameterless overloads use.
        /// </summary>
        public uint EcuID;
        /// <summary>
        /// Translates VehicleName while GetMotorVinInfo runs; when null, names stay as the table
        /// has them.
        /// </summary>
        protected MultiLangIcmDBHelper itemNameMultiLangDbManager;
        protected MultiLangIcmDBHelper patternMultiLangDbManager;

        #endregion

        #region Private Member Field

        /// <summary>
        /// Maps ECU id to (vehicle id to VIN record); GetMotorVinInfo rebuilds it.
        /// </summary>
        private Dictionary<uint, Dictionary<string, MotorVinData>> MotorVinDatasMapping = new Dictionary<uint, Dictionary<string, MotorVinData>>();
        private Dictionary<uint, List<EcuDecoder>> MotorVinDecodersMapping = new Dictionary<uint, List<EcuDecoder>>();

        #endregion

        #region Constructor

        public MotorVinIcmDBHelper(string dbPath,
            string isoCountryCodeStr = null, Encoding encoding = null,
            MultiLangIcmDBHelper itemNameMultiLangDb = null, MultiLangIcmDBHelper patternMultiLangDb = null)
            : base(dbPath, isoCountryCodeStr, encoding)
        {
            // Stored before the loads because GetMotorVinInfo reads the item-name helper.
            itemNameMultiLangDbManager = itemNameMultiLangDb;
            patternMultiLangDbManager = patternMultiLangDb;
            // Try to get decoder form DB
            try
            {
                // A missing DECODER table only leaves the decoder map empty.
                GetMotorVinDecoderInfo();
            }
            catch (Exception)
            {
                // Ignore
            }
            // Not wrapped in a try, so a missing MOTOR_VIN table throws out of the constructor.
            GetMotorVinInfo();
        }

        public MotorVinIcmDBHelper(IcmDB db,
            string isoCountryCodeStr = null, Encoding encoding = null,
            MultiLangIcmDBHelper itemNameMultiLangDb = null, MultiLangIcmDBHelper patternMultiLangDb = null)
            : base(db, isoCountryCodeStr, encoding)
        {
            // Same order as the path constructor: helpers, guarded decoder load, unguarded VIN
            // load.
            itemNameMultiLangDbManager = itemNameMultiLangDb;
            patternMultiLangDbManager = patternMultiLangDb;
            // Try to get decoder form DB
            try
            {
                GetMotorVinDecoderInfo();
            }
            catch (Exception)
            {
                // Ignore
            }
            GetMotorVinInfo();
        }

        public MotorVinIcmDBHelper(Stream stream, string fileName,
            string isoCountryCodeStr = null, Encoding encoding = null,
            MultiLangIcmDBHelper itemNameMultiLangDb = null, MultiLangIcmDBHelper patternMultiLangDb = null)
            : base(stream, fileName, isoCountryCodeStr, encoding)
        {
            // Same order as the path constructor: helpers, guarded decoder load, unguarded VIN
            // load.
            itemNameMultiLangDbManager = itemNameMultiLangDb;
            patternMultiLangDbManager = patternMultiLangDb;
            // Try to get decoder form DB
            try
            {
                GetMotorVinDecoderInfo();
            }
            catch (Exception)
            {
                // Ignore
            }
            GetMotorVinInfo();
        }

        #endregion

        #region Property
        /// <summary>
        /// GetMotorVinInfo is only called from the constructors, so setting this later does not
        /// redo names already loaded.
        /// </summary>
        public MultiLangIcmDBHelper CurrentItemMultiLangIcmDb
        {
            get { return itemNameMultiLangDbManager; }
            set { itemNameMultiLangDbManager = value; }
        }

        public MultiLangIcmDBHelper CurrentPatternMultiLangIcmDb
        {
            get { return patternMultiLangDbManager; }
            set { patternMultiLangDbManager = value; }
        }
        #endregion

        #region Private Method

        private IcmDB.Table GetMotorVinInfoI18NTable()
        {
            return GetI18NTable("MOTOR_VIN");
        }

        private IcmDB.Table GetMotorVinDecoderInfoI18NTable()
        {
            return GetI18NTable("DECODER");
        }

        private void ClearMotorVinDecoderMapping()
        {
            if (MotorVinDecodersMapping.Count > 0)
            {
                foreach (var lst in MotorVinDecodersMapping.Values.ToList())
                {
                    foreach (EcuDecoder item in lst.ToList())
                    {
                        item.Clear();
                    }
                }
                MotorVinDecodersMapping.Clear();
            }
        }

        /// <summary>
        /// Disposes each stored record before dropping the map. The dictionaries and lists handed
        /// out by the getters hold these same instances.
        /// </summary>
        private void ClearMotorVinDataMapping()
        {
            if (MotorVinDatasMapping.Count > 0)
            {
                foreach (var dict in MotorVinDatasMapping.Values.ToList())
                {
                    foreach (MotorVinData item in dict.Values.ToList())
                    {
                        item.Dispose();
                    }
                }
                MotorVinDatasMapping.Clear();
            }
        }

        /// <summary>
        /// Turns each MOTOR_VIN row into a MotorVinData through one scratch record, which is cloned
        /// into the map and then cleared.
        /// </summary>
        private void GetMotorVinInfo()
        {
            ClearMotorVinDataMapping();

            IcmDB.Table table = GetMotorVinInfoI18NTable();
            if (table == null)
            {
                throw new Exception("NO MOTOR_VIN TABLE.");
            }

            string[][] values = table.GetAll(TextEncoding);
            MotorVinData vinData = new MotorVinData();

            uint idx;
            uint tmpU = 0;
            ushort tmpUS = 0;
            for (int i = 0; i < values.Length; i++)
            {
                // A throw on any required column skips the whole row. ExternalImagePath and DM_ID
                // are optional and have their own catches.
                try
                {
                    idx = table.GetFeildIndexByName("ECU_ID");
                    // An ECU_ID that does not parse gives 0, grouping the row under ECU 0.
                    // GetMotorVinDatas never returns that group, since 0 means no ECU; only
                    // GetAllMotorVinDatasList includes it.
                    uint.TryParse(values[i][idx], out tmpU);
                    vinData.EcuID = tmpU;
                    idx = table.GetFeildIndexByName("MODULE_CODE");
                    vinData.ModuleCode = values[i][idx];
                    idx = table.GetFeildIndexByName("BRAND");
                    vinData.Brand = values[i][idx];
                    idx = table.GetFeildIndexByName("VEHICLE_NAME");
                    vinData.VehicleName = values[i][idx];
                    idx = table.GetFeildIndexByName("VEHICLE_ID");
                    vinData.VehicleID = values[i][idx];
                    idx = table.GetFeildIndexByName("MULTI_LANG");
                    vinData.MultipleLangID = values[i][idx];
                    idx = table.GetFeildIndexByName("IMAGE_NAME");
                    vinData.ImgName = values[i][idx];
                    try
                    {
                        idx = table.GetFeildIndexByName("ExternalImagePath");
                        vinData.ExternalImgAbsolutePath = values[i][idx];
                    }
                    catch (Exception)
                    {
                        // Ignore
                    }

                    // Optional
                    try
                    {
                        tmpUS = 0;
                        idx = table.GetFeildIndexByName("DM_ID");
                        // Null stands for no command, and both an empty cell and a missing column
                        // end up null.
                        if (string.IsNullOrEmpty(values[i][idx]))
                        {
                            vinData.CmdHexValue = null;
                        }
                        else
                        {
                            // DM_ID is the id of the F0 command that reads the VIN. A value that is
                            // not a ushort gives 0.
                            ushort.TryParse(values[i][idx], out tmpUS);
                            vinData.CmdHexValue = tmpUS;
                        }

                    }
                    catch (Exception)
                    {
                        vinData.CmdHexValue = null;
                    }
                }
                catch (Exception)
                {
                    continue;
                }

                // Looks up the translated name under "0_" plus the vehicle id, so VehicleID "123"
                // uses key "0_123". A null result keeps the table's name.
                if (itemNameMultiLangDbManager != null)
                {
                    var multiLangKey = string.Format("{0}_{1}", "0", vinData.VehicleID);
                    var str = itemNameMultiLangDbManager.GetMultiLangTextByKey(multiLangKey);
                    if (str != null)
                    {
                        vinData.VehicleName = str;
                    }
                }

                if (!MotorVinDatasMapping.ContainsKey(vinData.EcuID))
                {
                    MotorVinDatasMapping.Add(vinData.EcuID, new Dictionary<string, MotorVinData>());
                }
                var dict = MotorVinDatasMapping[vinData.EcuID];
                var moduleCodeKey = vinData.ModuleCode;
				// The inner key is the vehicle id, so two rows with the same ECU and vehicle id
				// keep only the later one.
				moduleCodeKey = vinData.VehicleID;
                if (!dict.ContainsKey(moduleCodeKey))
                {
                    dict.Add(moduleCodeKey, vinData.Clone() as MotorVinData);
                }
                else
                {
                    dict[moduleCodeKey] = vinData.Clone() as MotorVinData;
                }
                vinData.Clear();
            }

            Console.WriteLine("EcuId Count : " + MotorVinDatasMapping.Count);
            foreach (var ecuId in MotorVinDatasMapping.Keys.ToList())
            {
                Console.WriteLine("EcuId : {0} , Contain Values : {1}", ecuId, MotorVinDatasMapping[ecuId].Count);
            }
        }

        /// <summary>
        /// Rebuilds the per-ECU decoder lists from DECODER, reading rows with TextEncoding.
        /// Block_Length is optional, and a throw on any other column skips the row.
        /// </summary>
        private void GetMotorVinDecoderInfo()
        {
            ClearMotorVinDecoderMapping();
            
            IcmDB.Table table = GetMotorVinDecoderInfoI18NTable();
            if (table == null)
            {
                throw new Exception("NO DECODER TABLE.");
            }

            string[][] values = table.GetAll(TextEncoding);
            EcuDecoder decoder = new EcuDecoder();

            uint idx;
            uint tmpU = 0;
            int tmpI = 0;
            for (int i = 0; i < values.Length; i++)
            {
                try
                {
                    idx = table.GetFeildIndexByName("ECU_ID");
                    uint.TryParse(values[i][idx], out tmpU);
                    decoder.EcuID = tmpU;
                    try
                    {
                        idx = table.GetFeildIndexByName("Block_Length");
                        int.TryParse(values[i][idx], out tmpI);
                        decoder.BlockLength = tmpI;
                    }
                    catch (Exception)
                    {
                        // Ignore
                    }
                    idx = table.GetFeildIndexByName("Start_Position");
                    int.TryParse(values[i][idx], out tmpI);
                    decoder.StartPosition = tmpI;
                    idx = table.GetFeildIndexByName("Data_Length");
                    int.TryParse(values[i][idx], out tmpI);
                    decoder.DataLength = tmpI;
                }
                catch (Exception)
                {
                    continue;
                }

                if (!MotorVinDecodersMapping.ContainsKey(decoder.EcuID))
                {
                    MotorVinDecodersMapping.Add(decoder.EcuID, new List<EcuDecoder>());
                }
                // Cloning lets the scratch decoder be cleared for the next row. An ECU may collect
                // several decoders, in table order.
                MotorVinDecodersMapping[decoder.EcuID].Add(decoder.Clone() as EcuDecoder);

                decoder.Clear();
            }

            Console.WriteLine("Decoder EcuId Count : " + MotorVinDecodersMapping.Count);
            foreach (var ecuId in MotorVinDecodersMapping.Keys.ToList())
            {
                Console.WriteLine("EcuId : {0} , Contain Decoders : {1}", ecuId, MotorVinDecodersMapping[ecuId].Count);
            }
        }
        #endregion

        #region Public Method
        /// <summary>
        /// Return <c> Null </c> if <paramref name="ecuId"/> is invalid.
        /// </summary>
        /// <param name="ecuId"></param>
        /// <returns></returns>
        public List<EcuDecoder> GetDecoders(uint ecuId)
        {
            // Check whether the EcuId is the same as currentEcuID.
            if (ecuId != 0 && EcuID != ecuId)
            {
                // A non-zero id replaces the remembered ECU, which GetMotorVinDatas also uses; 0
                // reads with the last one.
                EcuID = ecuId;
            }

            // Null until some non-zero ECU has been given.
            if (EcuID == 0)
            {
                return null;
            }

            if (MotorVinDecodersMapping.ContainsKey(EcuID))
            {
                // Returns the stored list itself, not a copy.
                return MotorVinDecodersMapping[EcuID];
            }

            return null;
        }

        public List<EcuDecoder> GetDecoders()
        {
            // Uses whatever ECU the last non-zero call to either getter stored.
            return GetDecoders(EcuID);
        }

        /// <summary>
        /// Return <c>Null</c> if <paramref name="ecuId"/> is invalid!
        /// </summary>
        /// <param name="ecuId"></param>
        /// <returns></returns>
        public Dictionary<string, MotorVinData> GetMotorVinDatas(uint ecuId)
        {
            // Check whether the EcuId is the same as currentEcuID.
            if (ecuId != 0 && EcuID != ecuId)
            {
                // For example, GetMotorVinDatas(7) followed by GetDecoders() returns decoders for
                // ECU 7.
                EcuID = ecuId;
            }

            if (EcuID == 0)
            {
                return null;
            }

            if (MotorVinDatasMapping.ContainsKey(EcuID))
            {
                // Returns the live inner dictionary keyed by vehicle id.
                return MotorVinDatasMapping[EcuID];
            }

            return null;
        }

        public Dictionary<string, MotorVinData> GetMotorVinDatas()
        {
            return GetMotorVinDatas(EcuID);
        }

        public List<MotorVinData> GetAllMotorVinDatasList()
        {
            // Flattens every ECU, including any under 0, into a new list. The list is new, but the
            // records in it are the stored instances.
            return (from dict in MotorVinDatasMapping.Values.ToList() from c in dict.Values select c).ToList();
        }
        #endregion
    }
}
