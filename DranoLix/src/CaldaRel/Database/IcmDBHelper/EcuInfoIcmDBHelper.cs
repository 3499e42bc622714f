/*
 * Loads ECU item definitions, ECU-to-group assignments and group definitions from localized tables
 * of an ICM database into in-memory dictionaries while the object is constructed. It then disposes
 * the database, so all later reads come from these caches. Item rows are grouped by ECU ID and
 * then by item ID. Item names and pattern texts can be replaced through the two optional
 * multi-language helpers. Group definitions also carry a per-group bit mask, which is expanded
 * into a map from each app function flag to the group IDs whose mask has that bit. Each loader
 * fills one reused template object per table and stores clones of it, so a later row with the same
 * key replaces an earlier one.
 */
using CommonLib.CaldaRel.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace CaldaRel.Database.IcmDBHelper
{
    public class EcuInfoIcmDBHelper : IcmDBHelper
    {
        /// <summary>
        /// When not null during construction, supplies item names looked up by the key
        /// "{EcuID}_{ID}"; a null lookup result keeps the name read from the table.
        /// </summary>
        protected MultiLangIcmDBHelper itemNameMultiLangDbManager; 
        /// <summary>
        /// When not null during construction, each decoded pattern text is replaced by the text
        /// found under "0_" plus that pattern text.
        /// </summary>
        protected MultiLangIcmDBHelper patternMultiLangDbManager; 

        #region ECU資訊相關

        /// <summary>
        /// Outer key is the ECU ID, inner key the item ID; filled by GetEcuInfoData and handed out
        /// as-is by EcuInfosDict, so a caller changing it changes the cache.
        /// </summary>
        private Dictionary<uint, Dictionary<uint, EcuInfoData>> EcuInfoDatasMapping = new Dictionary<uint, Dictionary<uint, EcuInfoData>>();
        public Dictionary<uint, Dictionary<uint, EcuInfoData>> EcuInfosDict { get { return EcuInfoDatasMapping; } }

        /// <summary>
        /// Group definitions keyed by GroupId; whether this is empty also decides whether
        /// EcuGroupsList returns anything.
        /// </summary>
        private Dictionary<uint, EcuGroupDefineData> mEcuSystemGroupDefineDict = new Dictionary<uint, EcuGroupDefineData>();
        public Dictionary<uint, EcuGroupDefineData> EcuSystemGroupDefineDict { get { return mEcuSystemGroupDefineDict; } }

        /// <summary>
        /// Builds a new flat dictionary on every read, so using it inside a loop repeats the whole
        /// merge each time.
        /// </summary>
        public Dictionary<uint, EcuInfoData> AllEcuInfos
        {
            get
            {
                // The inner dictionaries are merged on item ID alone, so when the same item ID
                // exists under two ECUs the later one is kept.
                return this.EcuInfosDict.Values
                        .SelectMany(x => x)
                        .GroupBy(x => x.Key)
                        .ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }

        /// <summary>
        /// Merges the inner dictionaries of the listed ECU IDs in list order; IDs with no entry are
        /// skipped, and an empty list gives an empty dictionary. For the list [3, 7] where both
        /// ECUs hold item 12, the result holds ECU 7's item 12.
        /// </summary>
        public Dictionary<uint, EcuInfoData> AllEcuInfosByEcuIds(List<uint> ecuIdFilterList)
        {
            var EcuInfosDictFilter = this.EcuInfosDict;
            var AllEcuInfosFilter = new Dictionary<uint, EcuInfoData>();
            foreach (var ecuId in ecuIdFilterList)
            {
                // Each Concat plus ToDictionary rebuilds the whole result, and an item ID already
                // added from an earlier ECU is replaced by the later one.
                if (EcuInfosDictFilter.ContainsKey(ecuId))
                    AllEcuInfosFilter = AllEcuInfosFilter.Concat(EcuInfosDictFilter[ecuId])
                                                   .GroupBy(x => x.Key)
                                                   .ToDictionary(g => g.Key, g => g.Last().Value);
            }

            return AllEcuInfosFilter;
        }

        /// <summary>
        /// ECU groups keyed by ECU ID, so each ECU has at most one group here; filled by
        /// GetEcuGroupData.
        /// </summary>
        private Dictionary<uint, EcuGroupData> mEcuSystemGroupDict = new Dictionary<uint, EcuGroupData>();
        public Dictionary<uint, EcuGroupData> EcuGroupsDict { get { return mEcuSystemGroupDict; } }

        public List<EcuGroupData> EcuGroupsList
        {
            get
            {
                // Returns an empty list while no group definitions are loaded, even if
                // EcuGroupsDict has entries, for example when the GroupDefine table could not be
                // read.
                if (mEcuSystemGroupDefineDict == null || mEcuSystemGroupDefineDict.Count == 0)
                    return new List<EcuGroupData>();
                return EcuGroupsDict.Values.ToList<EcuGroupData>();
            }
        }

        /// <summary>
        /// Filled by ConvertFunctionSupportedDisplayCode: maps each function flag to the group IDs
        /// whose mask has that bit set.
        /// </summary>
        protected Dictionary<IcmAppFunctions, List<uint>> mFunctionSupportedDisplayDict = new Dictionary<IcmAppFunctions, List<uint>>();
        /// <summary>
        /// Group ID to raw function mask, as read from the DiagFunctions column.
        /// </summary>
        protected Dictionary<uint, uint> mFunctionSupportedRawDict = new Dictionary<uint, uint>();

        /// <summary>
        /// Item data loads first and outside the try, so a missing ECU_INFO table makes
        /// construction throw. Exceptions from group or group-definition loading are swallowed, and
        /// because groups load first, a failure there also skips the definitions. The database is
        /// disposed at the end, so every table must be read before that point.
        /// </summary>
        public EcuInfoIcmDBHelper(string dbPath, string isoCountryCodeStr = null, Encoding encoding = null, MultiLangIcmDBHelper itemNameMultiLangDb = null, MultiLangIcmDBHelper patternMultiLangDb = null) : 
            base(dbPath, isoCountryCodeStr, encoding)
        {
            this.itemNameMultiLangDbManager = itemNameMultiLangDb;
            this.patternMultiLangDbManager = patternMultiLangDb;
            GetEcuInfoData();
            try
            {
                GetEcuGroupData();
                GetEcuSystemGroupDefineData();
            }
            catch (Exception)
            {
            }
            DB.Dispose();
        }
        
        /// <summary>
        /// Same loading order as the path constructor; the passed-in database is disposed at the
        /// end, so the caller cannot keep using that instance.
        /// </summary>
        public EcuInfoIcmDBHelper(IcmDB db, string isoCountryCodeStr = null, Encoding encoding = null, MultiLangIcmDBHelper itemNameMultiLangDb = null, MultiLangIcmDBHelper patternMultiLangDb = null) : 
            base(db, isoCountryCodeStr, encoding)
        {
            this.itemNameMultiLangDbManager = itemNameMultiLangDb;
            this.patternMultiLangDbManager = patternMultiLangDb;
            GetEcuInfoData();
            try
            {
                GetEcuGroupData();
                GetEcuSystemGroupDefineData();
            }
            catch (Exception)
            {
            }
            DB.Dispose();
        }

        /// <summary>
        /// Same loading order as the other constructors, with the database opened from the stream
        /// by the base class.
        /// </summary>
        public EcuInfoIcmDBHelper(System.IO.Stream stream, string fileName, string isoCountryCodeStr = null, Encoding encoding = null, MultiLangIcmDBHelper itemNameMultiLangDb = null, MultiLangIcmDBHelper patternMultiLangDb = null) : 
            base(stream, fileName, isoCountryCodeStr, encoding)
        {
            this.itemNameMultiLangDbManager = itemNameMultiLangDb;
            this.patternMultiLangDbManager = patternMultiLangDb;
            GetEcuInfoData();
            try
            {
                GetEcuGroupData();
                GetEcuSystemGroupDefineData();
            }
            catch (Exception)
            {
            }
            DB.Dispose();
        }

        /// <summary>
        /// Replacing this after construction does not re-translate item names, because translation
        /// happens while rows are loaded in the constructor.
        /// </summary>
        public MultiLangIcmDBHelper CurrentItemMultiLangIcmDb
        {
            get { return this.itemNameMultiLangDbManager; }
            set { this.itemNameMultiLangDbManager = value; }

        }

        /// <summary>
        /// Replacing this after construction does not re-translate pattern texts, because they are
        /// translated while rows are loaded in the constructor.
        /// </summary>
        public MultiLangIcmDBHelper CurrentPatternMultiLangIcmDb
        {
            get { return this.patternMultiLangDbManager; }
            set { this.patternMultiLangDbManager = value; }

        }


        /// <summary>
        /// Resolves the table through the base class's country-specific lookup, falling back to the
        /// plain table name.
        /// </summary>
        private IcmDB.Table GetEcuGroupDefineI18NTable()
        {
            return GetI18NTable("GroupDefine");
        }

        private IcmDB.Table GetEcuInfoI18NTable()
        {
            return GetI18NTable("ECU_INFO");
        }

        private IcmDB.Table GetEcuGroupI18NTable()
        {
            return GetI18NTable("ECU_GROUP");
        }

        /// <summary>
        /// Reads every GroupDefine row into one reused template, records each group's function mask
        /// in mFunctionSupportedRawDict, stores a clone per GroupId, and expands all masks at the
        /// end. A missing table throws, which the constructors swallow. A row whose required column
        /// lookup throws is skipped without resetting the template.
        /// </summary>
        private void GetEcuSystemGroupDefineData()
        {
            mEcuSystemGroupDefineDict.Clear();

            var table = GetEcuGroupDefineI18NTable();
            if (table == null) throw new Exception("NO GroupDefine TABLE.");
            var rows = table.GetAll(this.TextEncoding);

            var tempEcuSystemGroupDefineData = new EcuGroupDefineData();
            uint tempIndex;
            uint tempUint = 0;
            for (int rowIdx = 0; rowIdx < rows.Length; rowIdx++)
            {
                try
                {
                    // 填值
                    tempIndex = table.GetFeildIndexByName("GroupId");
                    // uint.TryParse writes 0 when the text is not a number, so an unparsable
                    // GroupId becomes group 0.
                    uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint);
                    tempEcuSystemGroupDefineData.GroupId = tempUint;

                    tempIndex = table.GetFeildIndexByName("GroupName");
                    tempEcuSystemGroupDefineData.GroupName = rows[rowIdx][(int)tempIndex];

                    tempIndex = table.GetFeildIndexByName("InternalUnpressedBtnImage");
                    tempEcuSystemGroupDefineData.InternalUnpressedBtnImagePathStr = rows[rowIdx][(int)tempIndex];
                    tempIndex = table.GetFeildIndexByName("InternalPressedBtnImage");
                    tempEcuSystemGroupDefineData.InternalPressedBtnImagePathStr = rows[rowIdx][(int)tempIndex];
                    tempIndex = table.GetFeildIndexByName("ExternalUnpressedBtnImage");
                    tempEcuSystemGroupDefineData.ExternalUnpressedBtnImagePathStr = rows[rowIdx][(int)tempIndex];
                    tempIndex = table.GetFeildIndexByName("ExternalPressedBtnImage");
                    tempEcuSystemGroupDefineData.ExternalPressedBtnImagePathStr = rows[rowIdx][(int)tempIndex];

                    // Optional column: an unparsable value gives 0 because TryParse writes 0 on
                    // failure; if the lookup throws, DisplayOrder keeps the value the template
                    // already held.
                    try { tempUint = uint.MaxValue; tempIndex = table.GetFeildIndexByName("Display order"); uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint); tempEcuSystemGroupDefineData.DisplayOrder = tempUint; } catch (Exception) { }

                    // Optional mask column: if reading it throws, the group gets 65535, with each
                    // of the low 16 bits set, so the conversion lists the group under every flag
                    // it checks within those bits.
                    try { tempUint = 0; tempIndex = (uint)table.GetFeildIndexByName("DiagFunctions"); uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint); tempEcuSystemGroupDefineData.FunctionsSupportedDisplayCode = tempUint; } catch (Exception) { tempEcuSystemGroupDefineData.FunctionsSupportedDisplayCode = 65535; }
                    

                    uint functionSupporteKeyValue = tempEcuSystemGroupDefineData.GroupId;
                    uint functionSupporteDataValue = tempEcuSystemGroupDefineData.FunctionsSupportedDisplayCode;
                    // A later row with the same GroupId overwrites the mask; this dictionary is
                    // not cleared here, so masks from an earlier call remain unless overwritten.
                    if (!mFunctionSupportedRawDict.ContainsKey(functionSupporteKeyValue))
                        mFunctionSupportedRawDict.Add(functionSupporteKeyValue, functionSupporteDataValue);
                    else
                        mFunctionSupportedRawDict[functionSupporteKeyValue] = functionSupporteDataValue;

                }
                catch (Exception)
                {
                    continue;
                }

                // Stores a clone because the template object is refilled for the next row.
                if (!mEcuSystemGroupDefineDict.ContainsKey(tempEcuSystemGroupDefineData.GroupId))
                {
                    mEcuSystemGroupDefineDict.Add(tempEcuSystemGroupDefineData.GroupId, (EcuGroupDefineData)tempEcuSystemGroupDefineData.Clone());
                }
                else
                {
                    mEcuSystemGroupDefineDict[tempEcuSystemGroupDefineData.GroupId] = tempEcuSystemGroupDefineData.Clone() as EcuGroupDefineData;
                }
            }
            // Writes the group count and then each group's ID and name to standard output.
            Console.WriteLine("EcuGroups Count : " + mEcuSystemGroupDefineDict.Count);

            var ecuGroupIds = mEcuSystemGroupDefineDict.Keys.ToList<uint>();
            foreach (var currentEcuGroupId in ecuGroupIds)
            {
                Console.WriteLine("EcuGroup Id : {0}, GroupName : {1}", currentEcuGroupId, mEcuSystemGroupDefineDict[currentEcuGroupId].GroupName);
            }

            // Runs after all rows are read, so each group's final mask is the one that gets
            // expanded.
            ConvertFunctionSupportedDisplayCode(mFunctionSupportedRawDict);
        }
        public Dictionary<IcmAppFunctions, List<uint>> FunctionSupportedDisplayDict { get { return this.mFunctionSupportedDisplayDict; } }

        /// <summary>
        /// For each group, checks bits 0 up to the enum's name count minus 2. For each set bit
        /// 2^exp, it casts that value to IcmAppFunctions and appends the group ID to that flag's
        /// list. For example, mask 5 (binary 101) for group 9 adds 9 under the flags with values 1
        /// and 4. Lists only grow, so calling this again appends the same group IDs a second time.
        /// </summary>
        protected void ConvertFunctionSupportedDisplayCode(Dictionary<uint, uint> rawDisplayCodeDict)
        {
            // Null or empty input leaves the existing function map untouched.
            if (rawDisplayCodeDict == null || rawDisplayCodeDict.Count == 0)
                return;
            // One enum name is left out of the count: with N names, bits 0 to N-2 are tested.
            int functionSize = Enum.GetNames(typeof(IcmAppFunctions)).Length - 1;
            foreach (var key in rawDisplayCodeDict.Keys)
            {
                uint functionsRaw = rawDisplayCodeDict[key];
                for (int exp = 0; exp < functionSize; exp++)
                {
                    double functionValue = Math.Pow(2, exp);
                    IcmAppFunctions functionIndex = (IcmAppFunctions)((int)functionValue);
                    // A zero mask only makes sure an empty list exists for the flag with value 1
                    // and then leaves the loop, so that group is listed under no flag.
                    if (functionsRaw == 0)
                    {
                        if (this.mFunctionSupportedDisplayDict.ContainsKey(functionIndex))
                            break;
                        this.mFunctionSupportedDisplayDict.Add(functionIndex, new List<uint>());
                        break;
                    }
                    else if ((functionsRaw & (uint)functionValue) > 0)
                    { 
                        if (!this.mFunctionSupportedDisplayDict.ContainsKey(functionIndex))
                            this.mFunctionSupportedDisplayDict.Add(functionIndex, new List<uint>());

                        this.mFunctionSupportedDisplayDict[functionIndex].Add(key);
                    }
                }
            }
        }

        /// <summary>
        /// Parses each ECU_INFO row into a reused template, decodes its pattern, applies optional
        /// translations, then stores a clone under its ECU ID and item ID and resets the template.
        /// A missing table throws out of the constructor. A row whose required columns fail is
        /// reset and skipped, while failures among the optional columns from LSB onward still keep
        /// the row.
        /// </summary>
        private void GetEcuInfoData()
        {
            // Disposes entries from any earlier load before the map is refilled.
            ClearEcuInfoDataMapping();

            var table = GetEcuInfoI18NTable();
            if (table == null) throw new Exception("NO ECU_INFO TABLE.");
            var rows = table.GetAll(this.TextEncoding);

            var tempEcuInfoData = new EcuInfoData();
            uint tempIndex;
            uint tempUint = 0;
            IcmDataType tempIcmDataType = IcmDataType.None;
            double tempDouble = 0;
            bool tempBool = false;

            for (int rowIdx = 0; rowIdx < rows.Length; rowIdx++)
            {
                try // 填值
                {
                    tempIndex = table.GetFeildIndexByName("ID");
                    // A non-numeric ID becomes 0, because TryParse writes 0 on failure.
                    uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint);
                    tempEcuInfoData.ID = tempUint;

                    tempIndex = table.GetFeildIndexByName("ECU_ID");
                    uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint);
                    tempEcuInfoData.EcuID = tempUint;

                    tempIndex = table.GetFeildIndexByName("PID_ID");
                    uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint);
                    tempEcuInfoData.PidID = tempUint;

                    tempIndex = table.GetFeildIndexByName("Name");
                    tempEcuInfoData.Name = rows[rowIdx][(int)tempIndex];

                    tempIndex = table.GetFeildIndexByName("Number of Decimals");
                    uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint);
                    tempEcuInfoData.NumberOfDecimals = tempUint;

                    tempIndex = table.GetFeildIndexByName("Unit");
                    tempEcuInfoData.Unit = rows[rowIdx][(int)tempIndex];

                    tempIndex = table.GetFeildIndexByName("DataType");
                    // Matching ignores case; text that names no member gives the enum's zero
                    // value, which Enum.TryParse writes on failure.
                    Enum.TryParse<IcmDataType>(rows[rowIdx][(int)tempIndex], true, out tempIcmDataType);
                    tempEcuInfoData.IcmDataType = tempIcmDataType;

                    tempIndex = table.GetFeildIndexByName("Pattern Display");
                    string patternDisplayRaw = rows[rowIdx][(int)tempIndex];
                    // Empty pattern text sets neither PatterncodeUnpacker nor PatternDisplay for
                    // this row.
                    if (!patternDisplayRaw.Equals(""))
                    {
                        // PatternCode items keep a parser object instead of a value-to-text map;
                        // if Parse returns false the parser is dropped and the item keeps none.
                        if (tempEcuInfoData.IcmDataType == IcmDataType.PatternCode)
                        {
                            if (tempEcuInfoData.PatterncodeUnpacker == null)
                                tempEcuInfoData.PatterncodeUnpacker = new CaldaRel.Data.Unpacker.PatterncodeUnpacker();
                            if (!tempEcuInfoData.PatterncodeUnpacker.Parse(patternDisplayRaw))
                                tempEcuInfoData.PatterncodeUnpacker = null;
                        }
                        else
                            tempEcuInfoData.PatternDisplay = UnpackPatternDisplay(ref tempEcuInfoData, rows[rowIdx][(int)tempIndex]);
                    }

                    // Optional columns: if one throws, the values read before it stay, the
                    // remaining ones are not set from this row, and the row is still stored.
                    try
                    {
                        tempIndex = table.GetFeildIndexByName("LSB");
                        tempEcuInfoData.LSBText = rows[rowIdx][(int)tempIndex];
                        tempDouble = 0;
                        tempIndex = table.GetFeildIndexByName("Offset");
                        // Invariant culture with thousands separators, so "1,234.5" reads as
                        // 1234.5 whatever the system locale is; unparsable text gives 0.
                        double.TryParse(rows[rowIdx][(int)tempIndex], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out tempDouble);
                        tempEcuInfoData.Offset = tempDouble;

                        tempIndex = table.GetFeildIndexByName("Byte position");
                        uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint);
                        tempEcuInfoData.BytePosition = tempUint;

                        // The lookup uses the column name exactly as written, trailing space
                        // included; BitPosition keeps the raw text.
                        tempIndex = table.GetFeildIndexByName("Bit position ");
                        tempEcuInfoData.BitPosition = rows[rowIdx][(int)tempIndex];

                        tempIndex = table.GetFeildIndexByName("Item support");
                        tempEcuInfoData.ItemSupport = rows[rowIdx][(int)tempIndex];

                        tempIndex = table.GetFeildIndexByName("Display order");
                        uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint);
                        tempEcuInfoData.DisplayOrder = tempUint;

                        tempDouble = 0;
                        tempIndex = table.GetFeildIndexByName("Minimum value");
                        double.TryParse(rows[rowIdx][(int)tempIndex], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out tempDouble);
                        tempEcuInfoData.MinValue = tempDouble;

                        tempDouble = 0;
                        tempIndex = table.GetFeildIndexByName("Maximum value");
                        double.TryParse(rows[rowIdx][(int)tempIndex], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out tempDouble);
                        tempEcuInfoData.MaxValue = tempDouble;

                        tempBool = false;
                        tempIndex = table.GetFeildIndexByName("Complement number");
                        // bool.TryParse accepts only true or false text, ignoring case, so "1" or
                        // an empty cell gives false.
                        bool.TryParse(rows[rowIdx][(int)tempIndex], out tempBool);
                        tempEcuInfoData.IsComplementNumber = tempBool;

                        tempIndex = table.GetFeildIndexByName("Byte_Length");
                        uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint);
                        tempEcuInfoData.ByteLength = tempUint;
                    }
                    catch (Exception) { }
                }
                catch (Exception)
                {
                    // Resets the template so a partly filled row does not carry into the next one.
                    tempEcuInfoData.Clear();
                    continue;
                }
                
                String itemNameKey = null;
                // The key joins ECU ID and item ID, e.g. ECU 3 item 17 gives "3_17"; a null lookup
                // result keeps the name from the table.
                if (this.itemNameMultiLangDbManager != null)                
                {         
                    itemNameKey = String.Format("{0}_{1}", 
                        tempEcuInfoData.EcuID, tempEcuInfoData.ID);

                    string multiTextStr = this.itemNameMultiLangDbManager.GetMultiLangTextByKey(itemNameKey);
                    if (multiTextStr != null)
                        tempEcuInfoData.Name = multiTextStr;
                }

                if (this.patternMultiLangDbManager != null)
                {
                    // ElementAt starts a fresh key enumeration on each pass, so values can be
                    // replaced without changing the dictionary inside a running foreach.
                    for (int i = 0; i < tempEcuInfoData.PatternDisplay.Count; i++)
                    {
                        int currentKey = tempEcuInfoData.PatternDisplay.Keys.ElementAt(i);
                        // The key is "0_" followed by the current text, e.g. "0_On" for the text
                        // "On".
                        itemNameKey = "0_" + tempEcuInfoData.PatternDisplay[currentKey];
                        string multiTextStr = this.patternMultiLangDbManager.GetMultiLangTextByKey(itemNameKey);
                        if (multiTextStr != null)
                            tempEcuInfoData.PatternDisplay[currentKey] = multiTextStr;
                    }
                }


                // Duplicate pairs of ECU ID and item ID keep the last row's data.
                if (!EcuInfoDatasMapping.ContainsKey(tempEcuInfoData.EcuID))
                    EcuInfoDatasMapping.Add(tempEcuInfoData.EcuID, new Dictionary<uint, EcuInfoData>());
                var dictPeek = EcuInfoDatasMapping[tempEcuInfoData.EcuID];
                if (!dictPeek.ContainsKey(tempEcuInfoData.ID))
                    dictPeek.Add(tempEcuInfoData.ID, (EcuInfoData)tempEcuInfoData.Clone());
                else
                    dictPeek[tempEcuInfoData.ID] = tempEcuInfoData.Clone() as EcuInfoData;

                // Resets the template for the next row after its clone has been stored.
                tempEcuInfoData.Clear();
            }

            Console.WriteLine("EcuId Count : " + EcuInfoDatasMapping.Count);
            var ecuIds = EcuInfoDatasMapping.Keys.ToList<uint>();
            foreach (var currentEcuId in ecuIds)
            {
                Console.WriteLine("EcuInfo EcuId : {0} , Contain Values : {1}", currentEcuId, EcuInfoDatasMapping[currentEcuId].Count);
            }

        }

        /// <summary>
        /// Disposes every stored item, then empties the outer map; it does nothing when the map is
        /// already empty.
        /// </summary>
        private void ClearEcuInfoDataMapping()
        {
            if (EcuInfoDatasMapping.Count > 0)
            {
                var innerDictList = (EcuInfoDatasMapping.Values).ToList<Dictionary<uint, EcuInfoData>>();
                foreach (var dataDict in innerDictList)
                {
                    var ecuDataTemps = (dataDict.Values).ToList<EcuInfoData>();
                    foreach (var ecuinfoData in ecuDataTemps)
                        ecuinfoData.Dispose();
                }
                EcuInfoDatasMapping.Clear();
            }
        }

        /// <summary>
        /// Reads ECU_GROUP rows into a reused template and stores a clone per ECU ID, so an ECU
        /// that appears in several rows takes the last row's group. A missing table throws; the
        /// constructor swallows this and then skips loading group definitions as well.
        /// </summary>
        private void GetEcuGroupData()
        {
            EcuGroupsDict.Clear();

            var table = GetEcuGroupI18NTable();
            if (table == null) throw new Exception("NO ECU_GROUP TABLE.");
            var rows = table.GetAll(this.TextEncoding);

            var tempEcuSystemGroupData = new EcuGroupData();
            uint tempIndex;
            EcuCommunicationType tempEcuCommunicationType = EcuCommunicationType.None;
            uint tempUint = 0;
            for (int rowIdx = 0; rowIdx < rows.Length; rowIdx++)
            {
                try
                {
                    // 填值
                    tempIndex = table.GetFeildIndexByName("ECU_ID");
                    uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint);
                    tempEcuSystemGroupData.EcuID = tempUint;

                    tempIndex = table.GetFeildIndexByName("Group");
                    tempEcuSystemGroupData.GroupName = rows[rowIdx][(int)tempIndex];

                    tempIndex = table.GetFeildIndexByName("ECU_Name");
                    tempEcuSystemGroupData.EcuName = rows[rowIdx][(int)tempIndex];

                    // KLine is preset, but Enum.TryParse writes the zero value when the text does
                    // not match, so unmatched text gives that value instead. Matching ignores
                    // case, so "kline" reads as KLine.
                    tempEcuCommunicationType = EcuCommunicationType.KLine;
                    tempIndex = table.GetFeildIndexByName("CommunicationType");
                    Enum.TryParse<EcuCommunicationType>(rows[rowIdx][(int)tempIndex], true, out tempEcuCommunicationType);
                    tempEcuSystemGroupData.EcuCommunicationType = tempEcuCommunicationType;

                    tempIndex = table.GetFeildIndexByName("ItemGrp_ID");
                    uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint);
                    tempEcuSystemGroupData.GroupID = tempUint;


                    // Optional column: a failed parse gives 0, and a lookup that throws leaves the
                    // order the template already held.
                    try { tempUint = uint.MaxValue; tempIndex = table.GetFeildIndexByName("Display order"); uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint); tempEcuSystemGroupData.DisplayOrder = tempUint; } catch (Exception) { }
                }
                catch (Exception)
                {
                    // Skipped rows do not reset the template, so values from the previous row stay
                    // until they are overwritten.
                    continue;
                }

                // 避免重複建立
                if (!mEcuSystemGroupDict.ContainsKey(tempEcuSystemGroupData.EcuID))
                {
                    mEcuSystemGroupDict.Add(tempEcuSystemGroupData.EcuID, (EcuGroupData)tempEcuSystemGroupData.Clone());
                }
                else
                {
                    mEcuSystemGroupDict[tempEcuSystemGroupData.EcuID] = tempEcuSystemGroupData.Clone() as EcuGroupData;
                }
            }
            Console.WriteLine("EcuGroups Count : " + mEcuSystemGroupDict.Count);

            var ecuIds = mEcuSystemGroupDict.Keys.ToList<uint>();
            foreach (var currentEcuId in ecuIds)
            {
                Console.WriteLine("EcuGroup EcuId : {0}, GroupName : {1}, EcuName : {2}", 
                    currentEcuId, mEcuSystemGroupDict[currentEcuId].GroupName, mEcuSystemGroupDict[currentEcuId].EcuName);
            }
        }

        /// <summary>
        /// Parses comma-separated key:text entries, removing '$' and reading keys as hex. A key
        /// written low~high adds a Range to the item's RangeList and maps its lower bound to the
        /// text. For "$00:Off,$01:On,$10~$1F:Mid" the result is {0:Off, 1:On, 16:Mid} plus the
        /// range 16 to 31. A later entry with the same key replaces an earlier one.
        /// </summary>
        private Dictionary<int, string> UnpackPatternDisplay(ref EcuInfoData currentEcuInfoData, string patternStr)
        {
            var decodeDict = new Dictionary<int, string>();
            var decodeTemps = patternStr.Split(new[] { ',' });
            string[] fetchedInfo;
            int intKey = 0;
            string strContent = "";
            foreach (var decodeTemp in decodeTemps)
            {
                try
                {
                    // Only the part between the first and second ':' becomes the text, so "01:A:B"
                    // yields "A"; an entry with no ':' throws on index 1 and is skipped.
                    fetchedInfo = decodeTemp.Split(new[] { ':' });
                    fetchedInfo[0] = fetchedInfo[0].Replace("$", "");
                    if (fetchedInfo[0].Contains("~"))
                    {
                        var rangeNumberTemp = fetchedInfo[0].Split(new[] { '~' });
                        int rangeNumberTemp1 = 0;
                        int rangeNumberTemp2 = 0;
                        // A bound that is not valid hex becomes 0.
                        int.TryParse(rangeNumberTemp[0], System.Globalization.NumberStyles.HexNumber, null, out rangeNumberTemp1);
                        int.TryParse(rangeNumberTemp[1], System.Globalization.NumberStyles.HexNumber, null, out rangeNumberTemp2);

                        strContent = fetchedInfo[1];
                        // Ranges whose bounds are equal or reversed, such as "$05~$05", add
                        // nothing to the map or to RangeList.
                        if (rangeNumberTemp1 >= rangeNumberTemp2)
                            continue;
                        var rangeKey = new CommonLib.CaldaRel.Utilities.Range<int>(rangeNumberTemp1, rangeNumberTemp2);
                        // Changes the caller's item through the ref parameter, so ranges
                        // accumulate on the template being filled.
                        currentEcuInfoData.RangeList.Add(rangeKey);
                        if (!decodeDict.ContainsKey(rangeKey.Minimum))
                            decodeDict.Add(rangeKey.Minimum, strContent);
                        else
                            decodeDict[rangeKey.Minimum] = strContent;
                    }
                    else
                    {
                        // Non-hex key text becomes key 0 and can replace an entry written as $00.
                        int.TryParse(fetchedInfo[0], System.Globalization.NumberStyles.HexNumber, null, out intKey);
                        strContent = fetchedInfo[1];
                        if (!decodeDict.ContainsKey(intKey))
                            decodeDict.Add(intKey, strContent);
                        else
                            decodeDict[intKey] = strContent;
                    }
                }
                catch (Exception) { }
                
            }
            return decodeDict;
        }
        #endregion
    }
}
