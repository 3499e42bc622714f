/*
 * Loads lookup data from ICM databases through the shared IcmDBHelper base. MultiLangIcmDBHelper
 * reads one translation table chosen by type and stores the localized text under keys of the form
 * "ecuId_id". VinIcmDBHelper builds area and manufacturer maps keyed by WMI codes. DtcIcmDBHelper
 * turns numeric trouble-code ids into DtcData records and, when given an item-name
 * MultiLangIcmDBHelper, replaces each DTC name with the translation found under the same
 * "ecuId_displayCode" key. The VIN maps are filled in the constructors, while DTC data is filled
 * only when GetInfoFromIcmDB is called.
 */
using CommonLib.CaldaRel.Data;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CaldaRel.Data;
using System.IO;

namespace CaldaRel.Database.IcmDBHelper
{
    //## Support all of multi-language key
    public class MultiLangIcmDBHelper : IcmDBHelper
    {
        /// <summary>
        /// Translation table picked by GetMultiLangData from currentMultiLangType. It is reset to
        /// null at the start of each load, so it stays null when the type has no matching table.
        /// </summary>
        protected IcmDB.Table multiLangTable;

        /// <summary>
        /// Selects which translation table is read. The constructors set it after InitModel and
        /// before GetMultiLangData, which switches on it.
        /// </summary>
        protected MultiLangTypeForIcmDB currentMultiLangType;
        public MultiLangTypeForIcmDB CurrentMultiLangType {
            get {
                return currentMultiLangType;
            }
        }

        /// <summary>
        /// Translated text keyed "EcuID_IdString", for example "12_P0101". Each GetMultiLangData
        /// call rebuilds it from scratch, and a later row overwrites an earlier row that has the
        /// same key.
        /// </summary>
        protected Dictionary<string, IcmMultiLangData> icmMultiLangDataDict = new Dictionary<string, IcmMultiLangData>();
        /// <summary>
        /// Builds a new list on every get, so each call copies all entries and the caller gets a
        /// list separate from the dictionary.
        /// </summary>
        public List<IcmMultiLangData> Values {
            get {
                return icmMultiLangDataDict.Values.ToList();
            }
        }

        /// <summary>
        /// Exact, case-sensitive key lookup. It returns null both for an unknown key and when
        /// loading failed in the constructor, so callers can keep the untranslated text.
        /// </summary>
        public string GetMultiLangTextByKey(string key)
        {
            if (icmMultiLangDataDict.ContainsKey(key))
                return icmMultiLangDataDict[key].Value;
            return null;
        }

        /// <summary>
        /// Column header of the language to read. It starts as "EN" and InitModel replaces it only
        /// when the app's country code is found in the code tables.
        /// </summary>
        protected string currentUsedCountryFieldName = DefaultUsedCountryFieldName; //## should change by APP diagnostic language
        protected const string DefaultUsedCountryFieldName = "EN";
        public string CurrentUsedCountryFieldName {
            get {
                return currentUsedCountryFieldName;
            }
        }

        /// <summary>
        /// True when a non-empty language column name is set; when false, GetMultiLangData returns
        /// with an empty dictionary.
        /// </summary>
        public bool HasMultiLangOfCurrentRegion {
            get {
                if (currentUsedCountryFieldName != null && !currentUsedCountryFieldName.Equals("")) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// These two code lists and IcmMultiLangCountryNameList are matched by position, so entry n
        /// of each names the same language. All three hold 17 entries, and any new entry must go at
        /// the same index in all of them.
        /// </summary>
        private static readonly List<string> ISO2CountryCodeList = new List<string> {
            ISO2CountryCode.US.ToString(),
            ISO2CountryCode.TW.ToString(),
            ISO2CountryCode.JP.ToString(),
            ISO2CountryCode.DE.ToString(),
            ISO2CountryCode.FR.ToString(),
            ISO2CountryCode.PT.ToString(),
            ISO2CountryCode.DK.ToString(),
            ISO2CountryCode.IT.ToString(),
            ISO2CountryCode.ES.ToString(),
            ISO2CountryCode.TR.ToString(),
            ISO2CountryCode.SE.ToString(),
            ISO2CountryCode.CN.ToString(),
            //## ICM added
            ISO2CountryCode.VN.ToString(),
            ISO2CountryCode.RU.ToString(),
            ISO2CountryCode.ID.ToString(),
            ISO2CountryCode.IR.ToString(),
            ISO2CountryCode.TH.ToString()
        };
        private static readonly List<string> ISO3CountryCodeList = new List<string> {
            ISO3CountryCode.USA.ToString(),
            ISO3CountryCode.TWN.ToString(),
            ISO3CountryCode.JPN.ToString(),
            ISO3CountryCode.DEU.ToString(),
            ISO3CountryCode.FRA.ToString(),
            ISO3CountryCode.PRT.ToString(),
            ISO3CountryCode.DNK.ToString(),
            ISO3CountryCode.ITA.ToString(),
            ISO3CountryCode.ESP.ToString(),
            ISO3CountryCode.TUR.ToString(),
            ISO3CountryCode.SWE.ToString(),
            ISO3CountryCode.CHN.ToString(),
            //## ICM added
            ISO3CountryCode.VNM.ToString(),
            ISO3CountryCode.RUS.ToString(),
            ISO3CountryCode.IDN.ToString(),
            ISO3CountryCode.IRN.ToString(),
            ISO3CountryCode.THA.ToString()
        };
        /// <summary>
        /// Column headers of the translation tables, in the same order as the ISO lists. For
        /// example, position 0 pairs "US" and "USA" with "EN", and position 1 pairs "TW" and "TWN"
        /// with "CH".
        /// </summary>
        private static readonly List<string> IcmMultiLangCountryNameList = new List<string>
        {
            "EN", "CH", "JP", "DE", "FR", "PT", "DK", "IT", "ES", "TR", "SE", "CN", "VI", "RU", "IND", "FA", "TH"
        };
        /// <summary>
        /// Filled by InitModel from the position-matched lists. They are keyed by enum names, so
        /// lookups are case-sensitive and "us" would not match "US".
        /// </summary>
        protected Dictionary<string, string> ISO2CountryCodeWithTableHeaderNameDict = new Dictionary<string, string>();
        protected Dictionary<string, string> ISO3CountryCodeWithTableHeaderNameDict = new Dictionary<string, string>();

        /// <summary>
        /// Maps AppIsoCountryStr from the base class to a language column name. A two-letter code
        /// uses the ISO2 table and a three-letter code the ISO3 table. Any other length, or an
        /// unknown code, leaves the current value, which is "EN" by default.
        /// </summary>
        protected void InitModel()
        {
            // With no app country code the tables are not built and the default "EN" column stays
            // in use.
            if (AppIsoCountryStr == null)
                return;
            int pos = 0;
            foreach (var icmCountryName in IcmMultiLangCountryNameList) {
                var ISO_2 = ISO2CountryCodeList[pos];
                var ISO_3 = ISO3CountryCodeList[pos];

                // Add-or-overwrite keeps a repeated InitModel call from throwing on duplicate
                // keys.
                if (!ISO2CountryCodeWithTableHeaderNameDict.ContainsKey(ISO_2))
                    ISO2CountryCodeWithTableHeaderNameDict.Add(ISO_2, icmCountryName);
                else
                    ISO2CountryCodeWithTableHeaderNameDict[ISO_2] = icmCountryName;

                if (!ISO3CountryCodeWithTableHeaderNameDict.ContainsKey(ISO_3))
                    ISO3CountryCodeWithTableHeaderNameDict.Add(ISO_3, icmCountryName);
                else
                    ISO3CountryCodeWithTableHeaderNameDict[ISO_3] = icmCountryName;

                pos++;
            }

            // Count() here counts the characters of the string. For example, "JPN" has three, so
            // it is looked up in the ISO3 table and yields "JP".
            if ( AppIsoCountryStr.Count( ) == 2 ) {
                if ( ISO2CountryCodeWithTableHeaderNameDict.ContainsKey( AppIsoCountryStr ) ) {
                    currentUsedCountryFieldName = ISO2CountryCodeWithTableHeaderNameDict[AppIsoCountryStr];
                }
            }
            else if ( AppIsoCountryStr.Count( ) == 3 ) {
                if (ISO3CountryCodeWithTableHeaderNameDict.ContainsKey( AppIsoCountryStr)) {
                    currentUsedCountryFieldName = ISO3CountryCodeWithTableHeaderNameDict[AppIsoCountryStr];
                }
            }
        }

        /// <summary>
        /// InitModel must run before GetMultiLangData so the language column is chosen before rows
        /// are read. The type is set in between because GetMultiLangData switches on it.
        /// </summary>
        public MultiLangIcmDBHelper(string dbPath, MultiLangTypeForIcmDB multiLangType, string isoCountryCodeStr = null, Encoding encoding = null)
            : base(dbPath, isoCountryCodeStr, encoding)
        {
            InitModel();

            currentMultiLangType = multiLangType;
            // Any load failure, including the no-table exception, is caught here. The dictionary
            // is then left empty, so every GetMultiLangTextByKey call returns null.
            try {
                GetMultiLangData();
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// construction function
        /// </summary>
        /// <param name="db"></param>
        /// <param name="multiLangType"></param>
        /// <param name="isoCountryCodeStr"></param>
        /// <param name="encoding"></param>
        public MultiLangIcmDBHelper(IcmDB db,MultiLangTypeForIcmDB multiLangType, string isoCountryCodeStr = null, Encoding encoding = null)
            : base(db, isoCountryCodeStr, encoding)
        {
            InitModel();

            currentMultiLangType = multiLangType;
            try {
                GetMultiLangData();
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Construction function
        /// </summary>
        /// <param name="stream">file path</param>
        /// <param name="fileName">name of file</param>
        /// <param name="multiLangType">MultiLangTyp of ICM</param>
        /// <param name="isoCountryCodeStr"></param>
        /// <param name="encoding"></param>
        public MultiLangIcmDBHelper(Stream stream, string fileName, MultiLangTypeForIcmDB multiLangType, string isoCountryCodeStr = null, Encoding encoding = null)
           : base(stream, fileName, isoCountryCodeStr, encoding)
        {
            InitModel();

            currentMultiLangType = multiLangType;
            try {
                GetMultiLangData();
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// get mulit-language of ICM
        /// </summary>
        public void GetMultiLangData()
        {
            // The method can be called again to reload. The table reference and dictionary are
            // reset first, so no data from a previous type remains.
            if (multiLangTable != null)
                multiLangTable = null;

            icmMultiLangDataDict.Clear();

            // Each type maps to one fixed table name. An unlisted type leaves multiLangTable null
            // and reaches the throw below.
            switch (CurrentMultiLangType)
            {
                case MultiLangTypeForIcmDB.Lv:
                    multiLangTable = GetMultiLangTable("MEASUREDDATA_MTL");
                    break;
                case MultiLangTypeForIcmDB.Dtc:
                    multiLangTable = GetMultiLangTable("DTC_MTL");
                    break;
                case MultiLangTypeForIcmDB.Pattern:
                    multiLangTable = GetMultiLangTable("Pattern");
                    break;
                case MultiLangTypeForIcmDB.EcuInfo:
                    multiLangTable = GetMultiLangTable("INFO_MTL");
                    break;
                case MultiLangTypeForIcmDB.VIN:
                    multiLangTable = GetMultiLangTable("VEHICLEDATA_MTL");
                    break;
                default:
                    break;
            }

            if (multiLangTable == null)
                throw new Exception("NO MultiLang TABLE of " + currentMultiLangType.ToString() + " Type.");

            // The table must exist even when no language column is set; only the row reading is
            // skipped.
            if (!HasMultiLangOfCurrentRegion)
                return;

            var tableDatas = multiLangTable.GetAll(TextEncoding);
            // One instance is reused for every row and cloned before it is stored, so each
            // dictionary entry is its own object.
            IcmMultiLangData icmMultiLangData = new IcmMultiLangData();
            uint ecuTypeId = 0;
            uint fieldIndex = 0;

            for (int i = 0; i < tableDatas.Length; i++) {
                try {
                    fieldIndex = multiLangTable.GetFeildIndexByName("NAME");
                    // A NAME cell that is not an unsigned number gives ECU id 0 instead of
                    // skipping the row; for example, "abc" produces a key starting with "0_".
                    uint.TryParse(tableDatas[i][fieldIndex], out ecuTypeId);
                    icmMultiLangData.EcuID = ecuTypeId;

                    fieldIndex = multiLangTable.GetFeildIndexByName("ID");
                    icmMultiLangData.IdString = tableDatas[i][fieldIndex];

                    // The indexes of both the chosen column and the "EN" column are looked up for
                    // each row. An exception from either lookup skips just that row through the
                    // catch below.
                    var defaultCountryfieldIndex = multiLangTable.GetFeildIndexByName(DefaultUsedCountryFieldName);
                    fieldIndex = multiLangTable.GetFeildIndexByName(currentUsedCountryFieldName);
                    string countryFieldValue = tableDatas[i][fieldIndex];
                    // Fallback for each row: an empty cell in the chosen language column takes the
                    // "EN" cell from the same row, so a partly translated table still yields text.
                    if (string.IsNullOrEmpty(countryFieldValue)) {
                        countryFieldValue = tableDatas[i][defaultCountryfieldIndex];
                    }

                    icmMultiLangData.Value = countryFieldValue;
                }
                catch (Exception) {
                    // A failing row is dropped and the loop goes on with the next one.
                    continue;
                }

                // This is the same "{ecuId}_{id}" shape that DtcIcmDBHelper builds from EcuId and
                // DtcCodeForDisplay. For example, EcuID 5 and ID "P0101" give "5_P0101".
                var key = string.Format("{0}_{1}", icmMultiLangData.EcuID.ToString(), icmMultiLangData.IdString);
                var newMultiLangData = icmMultiLangData.Clone() as IcmMultiLangData;
                if (!icmMultiLangDataDict.ContainsKey(key))
                    icmMultiLangDataDict.Add(key, newMultiLangData);
                else
                    icmMultiLangDataDict[key] = newMultiLangData;

                // Resets the shared instance so values from this row cannot carry into the next.
                icmMultiLangData.Clear();
            }

            // Writes the type and entry count to the console after each load that reached the
            // rows.
            Console.WriteLine(string.Format("MultiLangDatas Type : {0},  Count : {1}", currentMultiLangType.ToString(), icmMultiLangDataDict.Count));
        }

        /// <summary>
        /// Looks the table up by name in the base class's DB.
        /// </summary>
        protected IcmDB.Table GetMultiLangTable(string sheetName)
        {
            return DB.GetTableByName(sheetName);
        }

    }

    /// <summary>
    /// Get Area and Manufacture info
    /// </summary>
    public class VinIcmDBHelper : IcmDBHelper
    {
        /// <summary>
        /// Optional translation helpers, passed in or set later through the properties below.
        /// </summary>
        protected MultiLangIcmDBHelper itemNameMultiLangDbManager;
        protected MultiLangIcmDBHelper patternMultiLangDbManager;

        /// <summary>
        /// Filled by the constructors from the AREA and MANUFACTURE tables, with WMI prefixes as
        /// keys.
        /// </summary>
        private Dictionary<string, string> AreaMap = new Dictionary<string, string>();
        private Dictionary<string, string> ManufactureMap = new Dictionary<string, string>();

        /// <summary>
        /// Both maps are loaded here. A missing AREA or MANUFACTURE table throws out of the
        /// constructor, whereas the multi-language helper catches its load errors.
        /// </summary>
        public VinIcmDBHelper(string dbPath, string isoCountryCodeStr = null, Encoding encoding = null, MultiLangIcmDBHelper itemNameMultiLangDb = null, MultiLangIcmDBHelper patternMultiLangDb = null) : base(dbPath, isoCountryCodeStr, encoding)
        {
            itemNameMultiLangDbManager = itemNameMultiLangDb;
            patternMultiLangDbManager = patternMultiLangDb;

            GetAreaInfo();
            GetManufactureInfo();
        }

        /// <summary>
        /// Construction fuction
        /// </summary>
        /// <param name="db"></param>
        /// <param name="isoCountryCodeStr"></param>
        /// <param name="encoding"></param>
        /// <param name="itemNameMultiLangDb"></param>
        /// <param name="patternMultiLangDb"></param>
        public VinIcmDBHelper(IcmDB db, string isoCountryCodeStr = null, Encoding encoding = null, MultiLangIcmDBHelper itemNameMultiLangDb = null, MultiLangIcmDBHelper patternMultiLangDb = null) : base(db, isoCountryCodeStr, encoding)
        {
            itemNameMultiLangDbManager = itemNameMultiLangDb;
            patternMultiLangDbManager = patternMultiLangDb;

            GetAreaInfo();
            GetManufactureInfo();
        }

        /// <summary>
        /// Construction function
        /// </summary>
        /// <param name="stream">file path</param>
        /// <param name="fileName">name of file</param>
        /// <param name="isoCountryCodeStr"></param>
        /// <param name="encoding"></param>
        /// <param name="itemNameMultiLangDb"></param>
        /// <param name="patternMultiLangDb"></param>
        public VinIcmDBHelper(Stream stream, string fileName, string isoCountryCodeStr = null, Encoding encoding = null, MultiLangIcmDBHelper itemNameMultiLangDb = null, MultiLangIcmDBHelper patternMultiLangDb = null ) : base(stream, fileName, isoCountryCodeStr, encoding)
        {
            itemNameMultiLangDbManager = itemNameMultiLangDb;
            patternMultiLangDbManager = patternMultiLangDb;

            GetAreaInfo();
            GetManufactureInfo();
        }

        /// <summary>
        /// Lets the translation helper be swapped after construction.
        /// </summary>
        public MultiLangIcmDBHelper CurrentItemMultiLangIcmDb
        {
            get
            {
                return itemNameMultiLangDbManager;
            }
            set
            {
                itemNameMultiLangDbManager = value;
            }
        }

        public MultiLangIcmDBHelper CurrentPatternMultiLangIcmDb
        {
            get
            {
                return patternMultiLangDbManager;
            }
            set
            {
                patternMultiLangDbManager = value;
            }
        }

        private IcmDB.Table GetAreaI18NTable()
        {
            return GetI18NTable("AREA");
        }

        /// <summary>
        /// get Area infomation
        /// </summary>
        private void GetAreaInfo()
        {
            // Clearing first makes a second call a full rebuild rather than a merge.
            AreaMap.Clear();

            IcmDB.Table tableArea = GetAreaI18NTable();
            if (tableArea == null) throw new Exception("NO AREA TABLE.");
            string[][] areaInfo = tableArea.GetAll(TextEncoding);
            for (int i = 0; i < areaInfo.Length; i++)
            {
                // Each row is read as key/value pairs of neighbouring cells. The j++ inside the
                // index moves to the value cell, and the loop's own j++ moves to the next key, so
                // a row "1A","Europe","2B","Asia" gives two entries.
                for (int j = 0; j < areaInfo[i].Length; j++)
                {
                    // A key seen again in a later pair or row overwrites the earlier value instead
                    // of throwing.
                    if (!AreaMap.ContainsKey(areaInfo[i][j]))
                        AreaMap.Add(areaInfo[i][j++], areaInfo[i][j]);
                    else
                        AreaMap[areaInfo[i][j++]] = areaInfo[i][j];
                }
            }
        }

        private IcmDB.Table GetManufactureI18NTable()
        {
            return GetI18NTable("MANUFACTURE");
        }

        /// <summary>
        /// get Manufacture information
        /// </summary>
        private void GetManufactureInfo()
        {
            // Same rebuild as GetAreaInfo, reading MANUFACTURE rows as pairs of neighbouring key
            // and value cells.
            ManufactureMap.Clear();

            IcmDB.Table tableManufacture = GetManufactureI18NTable();
            if (tableManufacture == null) throw new Exception("NO MANUFACTURE TABLE.");
            string[][] manufactureInfo = tableManufacture.GetAll(TextEncoding);
            for (int i = 0; i < manufactureInfo.Length; i++)
            {
                for (int j = 0; j < manufactureInfo[i].Length; j++)
                {
                    if (!ManufactureMap.ContainsKey(manufactureInfo[i][j]))
                        ManufactureMap.Add(manufactureInfo[i][j++], manufactureInfo[i][j]);
                    else
                        ManufactureMap[manufactureInfo[i][j++]] = manufactureInfo[i][j];
                }
            }
        }

        /// <summary>
        /// Returns the live map, so changes made by callers affect later GetArea calls.
        /// </summary>
        public Dictionary<string, string> AreaValues {
            get {
                return AreaMap;
            }
        }
        /// <summary>
        /// Returns the live map, as AreaValues does, so caller changes affect GetManufacture.
        /// </summary>
        public Dictionary<string, string> ManufactureValues {
            get {
                return ManufactureMap;
            }
        }

        /// <summary>
        /// get Aera info from WMI
        /// </summary>
        /// <param name="WMI">code of WMI</param>
        /// <returns></returns>
        public string GetArea(string WMI)
        {
            // Returns null for a null WMI or one that is not three characters long. It returns an
            // empty string when the code is well-formed but no area matches, so callers can tell
            // the two cases apart.
            if (WMI == null || AreaMap == null)
                return null;
            if (WMI.Length != 3)
                return null;

            // Areas are keyed by the first two WMI characters only; for example, "JHM" is looked
            // up as "JH".
            WMI = WMI.Substring(0, 2);

            string area = "";
            if (AreaMap.ContainsKey(WMI))
            {
                area = AreaMap[WMI];
            }

            return area;
        }

        /// <summary>
        /// Get manufacture from WMI
        /// </summary>
        /// <param name="WMI">the code of WMI</param>
        /// <returns></returns>
        public string GetManufacture(string WMI)
        {
            // Same rule as GetArea: null for bad input, empty string for no match.
            if (WMI == null || ManufactureMap == null)
                return null;
            if (WMI.Length != 3)
                return null;

            string manufacture = "";
            // Tries three keys in turn: the full code, then its first two characters, then its
            // second character alone. For "1HG" the lookups are "1HG", "1H" and "H", and the first
            // hit wins.
            if (ManufactureMap.ContainsKey(WMI))
            {
                manufacture = ManufactureMap[WMI];
            }
            else if (ManufactureMap.ContainsKey(WMI.Substring(0, 2)))
            {
                manufacture = ManufactureMap[WMI.Substring(0, 2)];
            }
            else if (ManufactureMap.ContainsKey(WMI.Substring(1, 1)))
            {
                manufacture = ManufactureMap[WMI.Substring(1, 1)];
            }

            return manufacture;
        }
    }

    /// <summary>
    /// Get DTC infomation
    /// </summary>
    public class DtcIcmDBHelper : IcmDBHelper
    {
        protected bool initOK;
        protected IcmDB db;
        /// <summary>
        /// Cached on the first GetInfoFromIcmDB call and reused afterwards.
        /// </summary>
        protected IcmDB.Table dtcTable;
        protected MultiLangIcmDBHelper itemNameMultiLangDbManager;
        protected MultiLangIcmDBHelper patternMultiLangDbManager;


        /// <summary>
        /// Results keyed by the numeric DTC id. They are kept across GetInfoFromIcmDB calls until
        /// Clear is called, and a repeated id overwrites its earlier record.
        /// </summary>
        protected Dictionary<int, DtcData> dtcDatas = new Dictionary<int, DtcData>();
        protected string dtcDbPath = "";
        protected string dtcTableName = "Diagnostic Code";

        //** value of sheet
        protected readonly string dtcEcuIdFieldStr = "ECU_ID";
        /// <summary>
        /// Column headers of the "Diagnostic Code" table read by GetInfoFromIcmDB.
        /// </summary>
        protected readonly string dtcCodeFieldStr = "Diagnosis codes";
        protected readonly string dtcNameFieldStr = "DTC name";
        protected readonly string dtcCodeDisplayFieldStr = "DTC code for display";
        /// <summary>
        /// DTC图片名称
        /// </summary>
        protected readonly string dtcImgName = "ImgName";
        /// <summary>
        /// Column holding the decode type as decimal text or "0x"-prefixed hex text.
        /// </summary>
        protected readonly string dtcDecodeType = "DTC_Decode_Type";

        //** DTC ID list
        protected List<int> DtcIds = new List<int>();

        /// <summary>
        /// The constructors only store the translation helpers; no DTC rows are read until
        /// GetInfoFromIcmDB is called.
        /// </summary>
        public DtcIcmDBHelper(Stream stream, string fileName, string isoCountryCodeStr = null, Encoding encoding = null, MultiLangIcmDBHelper itemNameMultiLangDb = null, MultiLangIcmDBHelper patternMultiLangDb = null) : base(stream, fileName, isoCountryCodeStr, encoding)
        {
            itemNameMultiLangDbManager = itemNameMultiLangDb;
            patternMultiLangDbManager = patternMultiLangDb;
        }

        /// <summary>
        /// Construction function
        /// </summary>
        /// <param name="dtcIcmDbPath">DTC文件 路径</param>
        /// <param name="isoCountryCodeStr"></param>
        /// <param name="encoding"></param>
        /// <param name="itemNameMultiLangDb"></param>
        /// <param name="patternMultiLangDb"></param>
        public DtcIcmDBHelper(string dtcIcmDbPath, string isoCountryCodeStr = null, Encoding encoding = null, MultiLangIcmDBHelper itemNameMultiLangDb = null, MultiLangIcmDBHelper patternMultiLangDb = null) : base(dtcIcmDbPath, isoCountryCodeStr, encoding)
        {
            itemNameMultiLangDbManager = itemNameMultiLangDb;
            patternMultiLangDbManager = patternMultiLangDb;
        }

        public DtcIcmDBHelper(IcmDB dtcDB, string isoCountryCodeStr = null, Encoding encoding = null, MultiLangIcmDBHelper itemNameMultiLangDb = null, MultiLangIcmDBHelper patternMultiLangDb = null) : base(dtcDB, isoCountryCodeStr, encoding)
        {
            itemNameMultiLangDbManager = itemNameMultiLangDb;
            patternMultiLangDbManager = patternMultiLangDb;
        }

        public MultiLangIcmDBHelper CurrentItemMultiLangIcmDb
        {
            get
            {
                return itemNameMultiLangDbManager;
            }
            set
            {
                itemNameMultiLangDbManager = value;
            }
        }

        public MultiLangIcmDBHelper CurrentPatternMultiLangIcmDb
        {
            get
            {
                return patternMultiLangDbManager;
            }
            set
            {
                patternMultiLangDbManager = value;
            }
        }


        /// <summary>
        /// Table read by GetInfoFromIcmDB; the two command tables below are reachable from derived
        /// classes.
        /// </summary>
        protected IcmDB.Table GetDtcI18NTable()
        {
            return GetI18NTable("Diagnostic Code");
        }

        protected IcmDB.Table GetDtcCommandI18NTable()
        {
            return GetI18NTable("DTC_CMD");
        }

        protected IcmDB.Table GetClearDtcCommandI18NTable()
        {
            return GetI18NTable("CLEAR_DTC_CMD");
        }
        /// <summary>
        /// get DTC information from ICM
        /// </summary>
        /// <param name="dtcIds"></param>
        public virtual void GetInfoFromIcmDB(ref List<int> dtcIds)
        {
            // If the table is missing, the call does nothing and any earlier results stay in
            // place.
            if (dtcTable == null)
                dtcTable = GetDtcI18NTable();
            if (dtcTable == null)
                return;

            string dInfoStr = "";
            DtcData dtcData = new DtcData();
            uint[] indexArray;
            uint fieldIndex = 0;
            uint tableIndex = 0;
            uint ecuTypeId = 0;
            int decodeTypeValue = 0;

            for (int i = 0; i < dtcIds.Count; i++) {
                dtcData.Clear();

                // Codes are matched as at least four uppercase hex digits. For example, 0x0101
                // becomes "0101" and 291 becomes "0123", so the "Diagnosis codes" column must use
                // that form.
                dInfoStr = dtcIds[i].ToString("X04");
                dInfoStr = string.Intern(dInfoStr);
                dInfoStr = dInfoStr.ToUpper();

                dtcData.DtcHexNumber = dtcIds[i];
                fieldIndex = dtcTable.GetFeildIndexByName(dtcCodeFieldStr);
                // Searches the code column for that text; when several rows come back, only the
                // first is used.
                var searchIndexs = dtcTable.SearchField(dInfoStr, fieldIndex, IcmDB.SearchMode.Match, TextEncoding);
                // An id with no matching row is skipped, except id 0, which is stored as the "No
                // Trouble Code." entry so a zero code still shows something.
                if (searchIndexs == null) {
                    if(dtcIds[i] == 0)
                    {
                        dtcData.DtcHexNumber = 0;
                        dtcData.DtcName = "No Trouble Code.";
                        dtcData.DtcCodeForDisplay = "No DTC";
                        dtcData.ImgName = "img_p0000";

                        if (!dtcDatas.ContainsKey(dtcIds[i]))
                            dtcDatas.Add(dtcIds[i], dtcData.Clone() as DtcData);
                        else
                            dtcDatas[dtcIds[i]] = dtcData.Clone() as DtcData;
                    }
                    continue;
                }

                // An empty result is skipped as well, even for id 0.
                indexArray = searchIndexs.ToArray();
                if (indexArray == null || indexArray.Length == 0) {
                    continue;
                }

                tableIndex = indexArray[0];

                ecuTypeId = 0;
                fieldIndex = dtcTable.GetFeildIndexByName(dtcEcuIdFieldStr);
                // A non-numeric ECU_ID cell leaves EcuId at 0.
                uint.TryParse(dtcTable.GetItemAt(tableIndex, fieldIndex, TextEncoding), out ecuTypeId);
                dtcData.EcuId = ecuTypeId;

                fieldIndex = dtcTable.GetFeildIndexByName(dtcNameFieldStr);
                dtcData.DtcName = dtcTable.GetItemAt(tableIndex, fieldIndex, TextEncoding);

                fieldIndex = dtcTable.GetFeildIndexByName(dtcCodeDisplayFieldStr);
                dtcData.DtcCodeForDisplay = dtcTable.GetItemAt(tableIndex, fieldIndex, TextEncoding);

                fieldIndex = dtcTable.GetFeildIndexByName(dtcImgName);
                dtcData .ImgName = dtcTable.GetItemAt( tableIndex, fieldIndex, TextEncoding );

                // The decode type is optional. Any exception here, such as one from a missing
                // column, leaves the cleared value, and the record is still stored.
                try {
                    fieldIndex = dtcTable.GetFeildIndexByName( dtcDecodeType );
                    decodeTypeValue = 0;
                    var rawValue = dtcTable.GetItemAt( tableIndex, fieldIndex, TextEncoding );
                    // Normalises the text before parsing. For example, "0x 1F" becomes "0x1f",
                    // then "1f", which parses as hex to 31, while "12" parses as decimal 12; text
                    // that fails either parse gives 0.
                    rawValue = rawValue.ToLower();
                    rawValue = System.Text.RegularExpressions.Regex.Replace(rawValue, @"\s+", string.Empty);
                    if (rawValue.StartsWith("0x")) {
                        rawValue = rawValue.Replace("0x", "");
                        int.TryParse(rawValue,
                                        System.Globalization.NumberStyles.HexNumber,
                                        System.Globalization.CultureInfo.InvariantCulture,
                                        out decodeTypeValue);
                    }
                    else {
                        int.TryParse(rawValue, out decodeTypeValue);
                    }

                    dtcData.DtcDecodeTypeRawValue = (uint)decodeTypeValue;
                }
                catch (Exception) { }


                string replaceStr = null;
                // When an item-name helper is present, its "ecuId_displayCode" text replaces the
                // table's DTC name. With no match, the table's name is kept.
                if (itemNameMultiLangDbManager != null) {
                    replaceStr = string.Format("{0}_{1}", dtcData.EcuId, dtcData.DtcCodeForDisplay);
                    var value = itemNameMultiLangDbManager.GetMultiLangTextByKey(replaceStr);
                    if (value != null) {
                        dtcData.DtcName = value;
                    }
                }

                // Stores a clone because dtcData is reused and cleared for the next id.
                if (!dtcDatas.ContainsKey(dtcIds[i]))
                    dtcDatas.Add(dtcIds[i], dtcData.Clone() as DtcData);
                else
                    dtcDatas[dtcIds[i]] = dtcData.Clone() as DtcData; //## overwrite
            }

            // When nothing has been stored, whether from this call or earlier ones, a "No Trouble
            // Code." entry is added under key 0. Values is therefore not empty after a call that
            // reached the loop.
            if (dtcDatas.Count == 0) {
                dtcData.DtcHexNumber = 0;
                dtcData.DtcName = "No Trouble Code.";
                dtcData.DtcCodeForDisplay = "No DTC";
                dtcData.ImgName = "img_p0000";

                if (!dtcDatas.ContainsKey(0))
                    dtcDatas.Add(0, dtcData.Clone() as DtcData);
                else
                    dtcDatas[0] = dtcData.Clone() as DtcData;
            }
        }

        /// <summary>
        /// A linear-scan alternative to the keyed lookup. It finds the first translation whose
        /// EcuID and IdString equal the record's EcuId and display code, writes that text into
        /// DtcName and returns true. It returns false, leaving the record unchanged, when there is
        /// no helper, no data or no match.
        /// </summary>
        protected bool SearchAndReplaceMultiLangStr(DtcData dtcData)
        {
            if (itemNameMultiLangDbManager == null)
                return false;

            // Values builds a fresh list, so each call copies every translation before scanning.
            List<CommonLib.CaldaRel.Data.IcmMultiLangData> datas = itemNameMultiLangDbManager.Values;
            if (datas.Count <= 0)
                return false;

            CommonLib.CaldaRel.Data.IcmMultiLangData matchedData = null;
            var matchDatas = from x in datas
                             where x.EcuID == dtcData.EcuId && x.IdString.Equals(dtcData.DtcCodeForDisplay)
                             select x;

            if (matchDatas.Count() >= 1) {
                matchedData = matchDatas.ToList()[0];
                dtcData.DtcName = matchedData.Value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// return the DTC information
        /// </summary>
        public DtcData[] Values {
            // Returns null rather than an empty array when nothing is stored, so callers must
            // check for null.
            get {
                if (dtcDatas == null)
                    return null;
                if (dtcDatas.Count <= 0)
                    return null;
                return dtcDatas.Values.ToArray();
            }
        }
        /// <summary>
        /// returns the DtcData information stored as key-value map
        /// </summary>
        public Dictionary<int, DtcData> ValuesMap {
            // Returns the live dictionary, so callers' edits change what Values returns.
            get {
                return dtcDatas;
            }
        }

        /// <summary>
        /// clear data
        /// </summary>
        public virtual void Clear()
        {
            // Empties the results kept across GetInfoFromIcmDB calls, so the next call starts
            // fresh and can add the no-code entry again.
            if (dtcDatas != null) {
                dtcDatas.Clear();
            }
        }
    }
}
