/*
 * Loads data-monitor item definitions from an IcmDB when the helper is built and keeps them in
 * memory for lookup. Each constructor stores the two optional translation helpers, runs GetDmInfo,
 * then disposes the database, so every table is read once, up front. The DM table is read first
 * and its failure aborts construction; the READINESS, DTC_TYPE and DM_STANDARD_VALUE tables
 * follow, and their failures are swallowed. DM rows go into three dictionaries: by ID, by ECU ID
 * and, for chart items, a gauge map that shares objects with the ID dictionaries, where readiness
 * rows can replace DM entries. Item names and pattern texts are swapped for translated strings
 * while rows are read, and UpdateMultiLangText can redo the name swap later.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Text;

using CommonLib.CaldaRel.Data;
using CommonLib.CaldaRel.Utilities;
using CaldaRel.Data;

namespace CaldaRel.Database.IcmDBHelper
{
    public class DmIcmDBHelper : IcmDBHelper
    {
        /// <summary>
        /// The last row read wins for each ID, so two DM rows with ID 7 leave only the second here.
        /// The key is the UInt32 ID cast to int, which wraps in the default unchecked context, so
        /// ID 4294967295 is stored under -1.
        /// </summary>
        private Dictionary<int, DmData> DmDatas                       = new Dictionary<int, DmData>();   
        /// <summary>
        /// Groups DM rows by ECU ID. Unlike DmDatas, every row is appended, so two rows with ID 7
        /// on ECU 2 both appear in the list under key 2.
        /// </summary>
        private Dictionary<int, List<DmData>>  DmDatasWithEcuID       = new Dictionary<int,List<DmData>>(); 
        /// <summary>
        /// Holds only rows whose Support Chart is true, keyed by ID. The values are the very
        /// objects stored in DmDatas or ReadinessDatas, not further clones. Readiness rows load
        /// after DM rows, so a chart readiness row with ID 7 replaces a chart DM row with ID 7.
        /// </summary>
        private Dictionary<int, DmData> DmDatasForGauge               = new Dictionary<int,DmData>();   
        /// <summary>
        /// Rows of the READINESS table by ID, with the last one winning; these never enter DmDatas,
        /// DmDatasWithEcuID or Exist.
        /// </summary>
        private Dictionary<int, DmData> ReadinessDatas                = new Dictionary<int, DmData>(); 
                
        /// <summary>
        /// Keyed by item ID, "_", then vehicle ID, so ID 12 with vehicle "3" gives "12_3" and ID 1
        /// with vehicle "23" gives "1_23".
        /// </summary>
        private Dictionary<string, StandardValueData> mStandardValuesDict = new Dictionary<string, StandardValueData>();
        /// <summary>
        /// Every DM_STANDARD_VALUE row in table order, duplicates included. Each entry is the same
        /// object the dictionary holds under its key, so two rows with key "5_A" give two list
        /// entries but only one dictionary entry, the later one.
        /// </summary>
        private List<StandardValueData> mStandardValues = new List<StandardValueData>();
        protected MultiLangIcmDBHelper itemNameMultiLangDbManager;
        protected MultiLangIcmDBHelper patternMultiLangDbManager;
        /// <summary>
        /// Turns true as soon as any DM row's ECU_ID text is exactly "65535", and this class never
        /// sets it back to false.
        /// </summary>
        private bool isJ1939LvIdUnpackMode = false;

        /// <summary>
        /// Both getters return the live collections, so callers see the loaded entries directly and
        /// any change they make affects this helper.
        /// </summary>
        public Dictionary<string, StandardValueData> StandardValuesDict { get { return mStandardValuesDict; } }
        public List<StandardValueData> StandardValues { get { return mStandardValues; } }
        /// <summary>
        /// Setting this after construction does not redo the name swap done during loading;
        /// UpdateMultiLangText applies the new helper to DmDatas.
        /// </summary>
        public MultiLangIcmDBHelper CurrentItemNameMultiLangIcmDb
        {
            get
            {
                return itemNameMultiLangDbManager;
            }

            set
            {
                this.itemNameMultiLangDbManager = value;
            }
        }
        /// <summary>
        /// Pattern texts are translated only while rows load, and UpdateMultiLangText redoes only
        /// item names, so a helper set here later leaves pattern texts already loaded unchanged.
        /// </summary>
        public MultiLangIcmDBHelper CurrentPatternMultiLangIcmDb
        {
            get
            {
                return patternMultiLangDbManager;
            }

            set
            {
                this.patternMultiLangDbManager = value;
            }
        }

        /// <summary>
        /// Walks DmDatas and reapplies name translation to each item through
        /// SearchAndReplaceMultiLangStr, logging OK or Failed for each ID. Readiness items are not
        /// touched. Gauge entries that came from DM rows change too, because they are the same
        /// objects.
        /// </summary>
        public void UpdateMultiLangText()
        {
            bool searchStat = false;
            foreach(int idKey in DmDatas.Keys)
            {
                    searchStat = SearchAndReplaceMultiLangStr(DmDatas[idKey]);
                    Console.WriteLine("Id : {0}, Search : {1}", idKey, searchStat ? "OK" : "Failed");
            }
        }
     
        /// <summary>
        /// Both helpers must be stored before GetDmInfo runs, because the DM row loop reads them to
        /// translate names and patterns. An exception from the DM table load leaves the constructor
        /// before the dispose call.
        /// </summary>
        public DmIcmDBHelper(string dbPath, string iso3CountryCodeStr = null, System.Text.Encoding encoding = null, MultiLangIcmDBHelper itemNameMultiLangDb = null, MultiLangIcmDBHelper patternMultiLangDb = null)
            :base(dbPath, iso3CountryCodeStr, encoding)
        {
            this.itemNameMultiLangDbManager = itemNameMultiLangDb;
            this.patternMultiLangDbManager = patternMultiLangDb;
            GetDmInfo();

            // The database is disposed only after all four tables have been read, so what this
            // instance holds is everything it gets from that database.
            DB.Dispose();
        }

        /// <summary>
        /// Uses the same load order as the path-based constructor, but the IcmDB passed in by the
        /// caller is the object disposed when loading ends.
        /// </summary>
        public DmIcmDBHelper(IcmDB db, string iso3CountryCodeStr = null, System.Text.Encoding encoding = null, MultiLangIcmDBHelper itemNameMultiLangDb = null, MultiLangIcmDBHelper patternMultiLangDb = null)
            : base(db, iso3CountryCodeStr, encoding)
        {
            this.itemNameMultiLangDbManager = itemNameMultiLangDb;
            this.patternMultiLangDbManager = patternMultiLangDb;
            GetDmInfo();

            db.Dispose();                        
        }

        /// <summary>
        /// Opens the database from a stream plus file name through the base class; loading and
        /// disposal then match the other constructors.
        /// </summary>
        public DmIcmDBHelper(Stream stream, string fileName, string iso3CountryCodeStr = null, System.Text.Encoding encoding = null, MultiLangIcmDBHelper itemNameMultiLangDb = null, MultiLangIcmDBHelper patternMultiLangDb = null)
            : base(stream, fileName, iso3CountryCodeStr, encoding)
        {
            this.itemNameMultiLangDbManager = itemNameMultiLangDb;
            this.patternMultiLangDbManager = patternMultiLangDb;
            GetDmInfo();

            DB.Dispose();
        }

        /// <summary>
        /// Only the DM table load can fail construction, because its exception escapes. A missing
        /// or broken READINESS, DTC_TYPE or DM_STANDARD_VALUE table is caught and ignored, leaving
        /// that data as far as it got. Readiness must load after the DM rows for the gauge override
        /// described at DmDatasForGauge to hold.
        /// </summary>
        private void GetDmInfo()
        {
            GetLvDmInfo();

            try
            {
                GetReadinessDmInfo();
            }
            catch (Exception ex)
            {
                
            }

            try
            {
                GetDtcEncodeTypeInfo();
            }
            catch (Exception ex)
            {

            }

            try
            {
                GetStandardValueInfo();
            }
            catch (Exception ex)
            {

            }
        }              

        /// <summary>
        /// Looks up the DM table through the base class's GetI18NTable; a null result makes
        /// GetLvDmInfo throw.
        /// </summary>
        private IcmDB.Table GetLvI18NTable()
        {
            return GetI18NTable("DM");
        }

        public bool IsJ1939LvIdUnpackMode
        {
            get
            {
                return this.isJ1939LvIdUnpackMode;
            }
        }

        /// <summary>
        /// Reads every DM row into one scratch DmData and stores Clone results, then clears the
        /// scratch object and reuses it for the next row. The ID, Name, Number of Decimals, Unit
        /// and Pattern Display columns are read without a guard, so an error in any of them stops
        /// the whole load. The chart, ECU_ID, Display order and DataType columns each sit in their
        /// own try block, and an error there skips just that field.
        /// </summary>
        private void GetLvDmInfo()
        {                                               
            DmDatas.Clear();

            IcmDB.Table unpackedTable = GetLvI18NTable();
            if (unpackedTable == null)
            {
                throw new Exception("NO DM TABLE.");
            }

            string[][] strings = unpackedTable.GetAll(TextEncoding);

            DmData       _unpackedData   = new DmData();
            UInt32       _tempIndex      = 0;
            IcmDataType  _icmDataType    = IcmDataType.None;
            UInt32       _tempUInt32     = 0;            

            Boolean _tempBoolean = false;
            Double  _tempDouble  = 0;            

            for (int index = 0; index < strings.Length; index++)
            {
                // Text that UInt32.TryParse rejects, such as "" or "-1", gives ID 0.
                _tempIndex = unpackedTable.GetFeildIndexByName("ID");
                UInt32.TryParse(strings[index][_tempIndex], out _tempUInt32);
                _unpackedData.ID = _tempUInt32;

                _tempIndex = unpackedTable.GetFeildIndexByName("Name");
                _unpackedData.Name = strings[index][_tempIndex];

                _tempIndex = unpackedTable.GetFeildIndexByName("Number of Decimals");
                UInt32.TryParse(strings[index][_tempIndex], out _tempUInt32);
                _unpackedData.NumberOfDecimals = _tempUInt32;

                _tempIndex = unpackedTable.GetFeildIndexByName("Unit");
                _unpackedData.Unit = strings[index][_tempIndex];

                _tempIndex = unpackedTable.GetFeildIndexByName("Pattern Display");

                // An empty cell leaves PatternDisplay and PatternDisplayCollection as DmData.Clear
                // left them for this row.
                if (!strings[index][_tempIndex].Equals(""))
                {
                    // The ref overload fills PatternDisplay with one entry per single key or range
                    // start and records ranges in RangeList; PatternDisplayCollection then parses
                    // the same text separately.
                    _unpackedData.PatternDisplay = UnpackPatternDisplay(ref _unpackedData, strings[index][_tempIndex]);
                    // The collection lives on the reused scratch object, so it is emptied before
                    // parsing to keep the previous row's entries out.
                    if (_unpackedData.PatternDisplayCollection == null)
                        _unpackedData.PatternDisplayCollection = new PatternDisplayCollection();
                    else
                        _unpackedData.PatternDisplayCollection.Clear();
                    _unpackedData.PatternDisplayCollection.Parse(strings[index][_tempIndex]);
                }

                #region - Chart Support Features -

                try
                {
                    _tempIndex = unpackedTable.GetFeildIndexByName("Support Chart");
                    Boolean.TryParse(strings[index][_tempIndex], out _tempBoolean);
                    _unpackedData.SupportChart = _tempBoolean;
                }
                catch (Exception ex)
                { }

                try
                {
                    _tempIndex = unpackedTable.GetFeildIndexByName("Short Name");
                    _unpackedData.ShortName = (strings[index][_tempIndex]);
                }
                catch (Exception ex)
                { }

                try
                {
                    _tempIndex = unpackedTable.GetFeildIndexByName("Min");
                    var testStr= strings[index][_tempIndex];
                    // The parse uses the invariant culture, so "12.5" gives 12.5 whatever the
                    // system locale is. An empty or non-numeric cell throws, and the catch stores
                    // null, meaning no minimum.
                    _unpackedData.MinValue = float.Parse(testStr, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    _unpackedData.MinValue = null;
                }

                try
                {
                    _tempIndex = unpackedTable.GetFeildIndexByName("Max");
                    var testStr = strings[index][_tempIndex];
                    _unpackedData.MaxValue = float.Parse(testStr, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch(Exception ex)
                {
                    _unpackedData.MaxValue = null;
                }

                try
                {
                    _tempIndex = unpackedTable.GetFeildIndexByName("Scale Interval");
                    // TryParse uses the invariant culture and allows thousands separators, so
                    // "1,000.5" gives 1000.5. A failed parse gives 0 rather than null.
                    Double.TryParse(strings[index][_tempIndex], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out _tempDouble);
                    _unpackedData.ScaleInterval = _tempDouble;
                }
                catch (Exception ex)
                { }

                try
                {
                    _tempIndex = unpackedTable.GetFeildIndexByName("Chart Display Text");
                    _unpackedData.ChartDisplayText = (strings[index][_tempIndex]);
                }
                catch (Exception ex)
                { }

                try
                {
                    _tempIndex = unpackedTable.GetFeildIndexByName("Multiple Rate");
                    Double.TryParse(strings[index][_tempIndex], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out _tempDouble);
                    _unpackedData.MultipleRate = _tempDouble;
                }
                catch (Exception ex)
                { }

                #endregion

                try
                {
                    // The reset means a failed parse stores ECU 0. The raw text is checked before
                    // parsing, so only the exact string "65535" switches the mode on, and " 65535"
                    // does not.
                    _tempUInt32 = 0;
                    _tempIndex = unpackedTable.GetFeildIndexByName("ECU_ID");
                    string ecuIdStr = strings[index][_tempIndex];
                    if (ecuIdStr.Equals("65535") && !this.isJ1939LvIdUnpackMode)
                        this.isJ1939LvIdUnpackMode = true;
                    UInt32.TryParse(strings[index][_tempIndex], out _tempUInt32);
                    _unpackedData.EcuID = _tempUInt32;
                }
                catch (Exception ex)
                {                                        
                }

                try
                {
                    _tempUInt32 = UInt32.MaxValue;
                    _tempIndex = unpackedTable.GetFeildIndexByName("Display order");
                    UInt32.TryParse(strings[index][_tempIndex], out _tempUInt32);
                    _unpackedData.DisplayOrder = _tempUInt32;
                }
                catch (Exception ex)
                {
                }

                try
                {
                    _tempIndex = unpackedTable.GetFeildIndexByName("DataType");
                    // The member name is matched case-insensitively. Text that names no
                    // IcmDataType member leaves the out value at default(IcmDataType).
                    Enum.TryParse<IcmDataType>(strings[index][_tempIndex], true, out _icmDataType);
                    _unpackedData.IcmDataType = _icmDataType;
                }
                catch (Exception ex)
                {

                }

                #region - Search and replace multi-language names -

                string idKeyStr = null;
                // The name lookup key is the ECU ID, "_", then the item ID, so ECU 3 and item 17
                // look up "3_17". A null result keeps the table's own name.
                if (this.itemNameMultiLangDbManager != null)
                {
                    idKeyStr = string.Format("{0}_{1}", _unpackedData.EcuID, _unpackedData.ID);
                    string repTextStr = itemNameMultiLangDbManager.GetMultiLangTextByKey(idKeyStr);
                    if (repTextStr != null)
                    {
                        _unpackedData.Name = repTextStr;
                    }
                }

                if (this.patternMultiLangDbManager != null)
                {
                    // Each pattern text is looked up as "0_" plus the text, so the text ON looks
                    // up "0_ON". A hit replaces the text in place under the same numeric key.
                    for (int i = 0; i < _unpackedData.PatternDisplay.Count; i++)
                    {
                        // ElementAt reads by position. Replacing a value under an existing key
                        // leaves the key set unchanged, so the positions stay valid throughout the
                        // loop.
                        int k = _unpackedData.PatternDisplay.Keys.ElementAt(i);
                        idKeyStr = "0_" + _unpackedData.PatternDisplay[k];
                        string repTextStr = patternMultiLangDbManager.GetMultiLangTextByKey(idKeyStr);
                        if (repTextStr != null)                  
                        {
                            _unpackedData.PatternDisplay[k] = repTextStr;
                        }
                    }

                    // Translates the collection's text values with the same "0_" key rule, walking
                    // the collection's string keys.
                    if (_unpackedData.PatternDisplayCollection != null)
                    {
                        for (int po = 0; po < _unpackedData.PatternDisplayCollection.Count; po++)
                        {
                            string poKey = _unpackedData.PatternDisplayCollection.Keys.ElementAt(po);
                            idKeyStr = "0_" + _unpackedData.PatternDisplayCollection.Content[poKey].TextValue;
                            string repTextStr = patternMultiLangDbManager.GetMultiLangTextByKey(idKeyStr);
                            if(repTextStr != null)
                                _unpackedData.PatternDisplayCollection.Content[poKey].TextValue = repTextStr;
                        }
                    }
                }
                #endregion

                // Stores the Clone result rather than the scratch object, which the next row
                // overwrites after Clear. A repeated ID replaces the earlier entry.
                if (!DmDatas.ContainsKey((int)_unpackedData.ID))
                {
                    DmDatas.Add((int)_unpackedData.ID, _unpackedData.Clone() as DmData);
                }
                else
                {
                    DmDatas[(int)_unpackedData.ID] = _unpackedData.Clone() as DmData;
                }

                if (!DmDatasWithEcuID.ContainsKey((int)_unpackedData.EcuID))
                {
                    DmDatasWithEcuID.Add((int)_unpackedData.EcuID, new List<DmData>());
                }
                // DmDatas and this list each get their own Clone call, while the gauge map below
                // reuses the DmDatas object instead of cloning again.
                DmDatasWithEcuID[(int)_unpackedData.EcuID].Add(_unpackedData.Clone() as DmData);

                if (_unpackedData.SupportChart)
                {
                    if (!DmDatasForGauge.ContainsKey((int)_unpackedData.ID))
                    {
                        DmDatasForGauge.Add((int)_unpackedData.ID, DmDatas[(int)_unpackedData.ID]);
                    }
                    else
                    {
                        DmDatasForGauge[(int)_unpackedData.ID] = DmDatas[(int)_unpackedData.ID];
                    }
                }
                // Resets the scratch object for the next row; a field whose column read fails on
                // that row keeps whatever Clear leaves.
                _unpackedData.Clear();
            }

            Console.WriteLine("DmDatas Count : " + DmDatas.Count);
        }

        /// <summary>
        /// Finds the first translation record whose EcuID equals the item's ECU ID and whose
        /// IdString equals the item's ID as decimal text, and writes that record's Value into Name.
        /// For example, ID 17 matches IdString "17" but not "017". Returns false when no helper is
        /// set, the helper has no records, or nothing matches.
        /// </summary>
        protected bool SearchAndReplaceMultiLangStr(DmData dmData)
        {
            if (this.itemNameMultiLangDbManager == null)
                return false;
            List<IcmMultiLangData> allMultiLangDatas = this.itemNameMultiLangDbManager.Values;
            if (allMultiLangDatas.Count <= 0)
                return false;
            IcmMultiLangData tempMultiLangData = null;
            var tempResult = allMultiLangDatas.Where(x => x.EcuID == dmData.EcuID).Where(x => x.IdString.Equals(dmData.ID.ToString()));
            if(tempResult.Count() >= 1)
            {
                tempMultiLangData = tempResult.ToList()[0];
                dmData.Name = tempMultiLangData.Value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the load-time path, this matches IdString against the raw pattern text with no
        /// "0_" prefix and ignores the ECU ID; the first match replaces each text. It returns true
        /// once all three guards pass, even if no text matched.
        /// </summary>
        protected bool SearchAndReplacePatternMultiLangStr(DmData dmData)
        {
            if (this.patternMultiLangDbManager == null)
                return false;
            if (dmData.PatternDisplay.Count <= 0)
                return false;

            List<IcmMultiLangData> allMultiLangDatas = this.patternMultiLangDbManager.Values;
            if (allMultiLangDatas.Count <= 0)
                return false;

            for (int i = 0; i < dmData.PatternDisplay.Count; i++)
            {
                IcmMultiLangData tempMultiLangData = null;
                int tempPatKey = dmData.PatternDisplay.Keys.ElementAt(i);
                string patternDisplayStr = dmData.PatternDisplay[tempPatKey];
                var tempResult = allMultiLangDatas.Where(x => x.IdString.Equals(patternDisplayStr));
                if (tempResult.Count() >= 1)
                {
                    tempMultiLangData = tempResult.ToList()[0];
                    dmData.PatternDisplay[tempPatKey] = tempMultiLangData.Value;
                }
            }

            return true;
        }

        private IcmDB.Table GetReadinessDmI18NTable()
        {
            return GetI18NTable("READINESS");
        }

        /// <summary>
        /// Reads READINESS rows like GetLvDmInfo but with fewer guards. Only Min and Max have try
        /// blocks, so a missing chart column ends the load, which GetDmInfo then swallows, keeping
        /// the rows stored so far. ECU ID, display order, data type and translation are not read
        /// here.
        /// </summary>
        private void GetReadinessDmInfo()
        {
            ReadinessDatas.Clear();

            IcmDB.Table unpackedTable = GetReadinessDmI18NTable();
            if (unpackedTable == null)
            {
                throw new Exception("NO READINESS TABLE.");
            }

            string[][] strings = unpackedTable.GetAll(TextEncoding);

            DmData _unpackedData = new DmData();
            UInt32 _tempIndex = 0;

            Boolean _tempBoolean = false;
            Double _tempDouble = 0;
            UInt32 _tempUInt32 = 0;
            for (int index = 0; index < strings.Length; index++)
            {
                _tempIndex = unpackedTable.GetFeildIndexByName("ID");
                UInt32.TryParse(strings[index][_tempIndex], out _tempUInt32);
                _unpackedData.ID = _tempUInt32;

                _tempIndex = unpackedTable.GetFeildIndexByName("Name");
                _unpackedData.Name = strings[index][_tempIndex];

                _tempIndex = unpackedTable.GetFeildIndexByName("Number of Decimals");
                UInt32.TryParse(strings[index][_tempIndex], out _tempUInt32);
                _unpackedData.NumberOfDecimals = _tempUInt32;

                _tempIndex = unpackedTable.GetFeildIndexByName("Unit");
                _unpackedData.Unit = strings[index][_tempIndex];

                _tempIndex = unpackedTable.GetFeildIndexByName("Pattern Display");

                if (!strings[index][_tempIndex].Equals(""))
                {
                    // Uses the expanding overload, so a range like "$00~$02:OFF" adds keys 0, 1
                    // and 2. No RangeList or PatternDisplayCollection is filled for readiness
                    // rows.
                    _unpackedData.PatternDisplay = UnpackPatternDisplay(strings[index][_tempIndex]);
                }

                #region - Chart Support Features -

                _tempIndex = unpackedTable.GetFeildIndexByName("Support Chart");
                // Boolean.TryParse accepts "True" or "false" in any case, while "1" or "" gives
                // false and keeps the row out of the gauge map.
                Boolean.TryParse(strings[index][_tempIndex], out _tempBoolean);
                _unpackedData.SupportChart = _tempBoolean;

                _tempIndex = unpackedTable.GetFeildIndexByName("Short Name");
                _unpackedData.ShortName = (strings[index][_tempIndex]);

                try
                {
                    _tempIndex = unpackedTable.GetFeildIndexByName("Min");
                    string testStr = strings[index][_tempIndex];
                    _unpackedData.MinValue = float.Parse(testStr, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    _unpackedData.MinValue = null;
                }

                try
                {
                    _tempIndex = unpackedTable.GetFeildIndexByName("Max");
                    string testStr = strings[index][_tempIndex];
                    _unpackedData.MaxValue = float.Parse(testStr, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    _unpackedData.MaxValue = null;
                }                

                _tempIndex = unpackedTable.GetFeildIndexByName("Scale Interval");
                Double.TryParse(strings[index][_tempIndex], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out _tempDouble);
                _unpackedData.ScaleInterval = _tempDouble;

                _tempIndex = unpackedTable.GetFeildIndexByName("Chart Display Text");
                _unpackedData.ChartDisplayText = (strings[index][_tempIndex]);

                _tempIndex = unpackedTable.GetFeildIndexByName("Multiple Rate");
                Double.TryParse(strings[index][_tempIndex], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out _tempDouble);
                _unpackedData.MultipleRate = _tempDouble;

                #endregion

                // Follows the same last-row-wins rule as DmDatas, storing the Clone result of the
                // scratch object.
                if (!ReadinessDatas.ContainsKey((int)_unpackedData.ID))
                {
                    ReadinessDatas.Add((int)_unpackedData.ID, _unpackedData.Clone() as DmData);
                }
                else
                {
                    ReadinessDatas[(int)_unpackedData.ID] = _unpackedData.Clone() as DmData;
                }

                // Overwrites any DM gauge entry with the same ID, since this runs after
                // GetLvDmInfo.
                if (_unpackedData.SupportChart)
                {
                    if (!DmDatasForGauge.ContainsKey((int)_unpackedData.ID))
                    {
                        DmDatasForGauge.Add((int)_unpackedData.ID, ReadinessDatas[(int)_unpackedData.ID]);
                    }
                    else
                    {
                        DmDatasForGauge[(int)_unpackedData.ID] = ReadinessDatas[(int)_unpackedData.ID];
                    }
                }

                _unpackedData.Clear();
            }

            Console.WriteLine("ReadinessDatas Count : " + ReadinessDatas.Count);
        }

        /// <summary>
        /// Reads the DTC_TYPE table into the static DmData.DTC_EncodeType, which is shared by all
        /// DmData. Each row overwrites it, so rows 1 then 2 leave 2. An empty table leaves the
        /// previous value, and unparsable text gives 0.
        /// </summary>
        private void GetDtcEncodeTypeInfo()
        {
            IcmDB.Table unpackedTable = DB.GetTableByName("DTC_TYPE");
            if (unpackedTable == null)
            {
                throw new Exception("NO DTC_TYPE TABLE.");
            }

            // Called without TextEncoding, unlike the other tables read here.
            string[][] strings = unpackedTable.GetAll();

            DmData _unpackedData = new DmData();
            UInt32 _tempIndex = 0;
            UInt32 _tempUInt32 = 0;
            for (int index = 0; index < strings.Length; index++)
            {
                _tempIndex = unpackedTable.GetFeildIndexByName("DTC_TYPE");
                UInt32.TryParse(strings[index][_tempIndex], out _tempUInt32);
                DmData.DTC_EncodeType = (int)_tempUInt32;
            }

            Console.WriteLine("DTC_Encode_Type : " + DmData.DTC_EncodeType);
        }

        //DM_STANDARD_VALUE
        private void GetStandardValueInfo()
        {
            // A missing table throws before the clears below run, so GetDmInfo swallows the
            // exception and the earlier standard values stay as they were.
            IcmDB.Table unpackedTable = DB.GetTableByName("DM_STANDARD_VALUE");
            if (unpackedTable == null)
            {
                throw new Exception("NO DM_STANDARD_VALUE TABLE.");
            }

            mStandardValuesDict.Clear();
            mStandardValues.Clear();
            string[][] strings = unpackedTable.GetAll(TextEncoding);

            StandardValueData _unpackedData = new StandardValueData();
            UInt32 _tempIndex = 0;
            UInt32 _tempUInt32 = 0;

            for (int index = 0; index < strings.Length; index++)
            {
                _tempIndex = unpackedTable.GetFeildIndexByName("ID");
                UInt32.TryParse(strings[index][_tempIndex], out _tempUInt32);

                _unpackedData.ID = _tempUInt32;

                _tempIndex = unpackedTable.GetFeildIndexByName("VEHICLE_ID");
                string _VEHICLE_IDStr = strings[index][_tempIndex];
                // The vehicle ID is kept as raw text, so "3" and "03" form different keys.
                _unpackedData.VehicleID = _VEHICLE_IDStr;

                try
                {
                    _tempIndex = unpackedTable.GetFeildIndexByName("Min");
                    var testStr = strings[index][_tempIndex];
                    // Uses the same invariant parse as the DM rows, so an empty cell gives null
                    // instead of a limit.
                    _unpackedData.MinValue = float.Parse(testStr, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    _unpackedData.MinValue = null;
                }

                try
                {
                    _tempIndex = unpackedTable.GetFeildIndexByName("Max");
                    var testStr = strings[index][_tempIndex];
                    _unpackedData.MaxValue = float.Parse(testStr, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    _unpackedData.MaxValue = null;
                }

                UInt32 _ID = _unpackedData.ID;
                string _VEHICLE_ID = _unpackedData.VehicleID;
                string _Key = _ID.ToString() + "_" + _VEHICLE_ID;

                // One Clone result feeds both the dictionary and the list, so both hold the same
                // object for a row.
                StandardValueData _SVData = _unpackedData.Clone() as StandardValueData;

                if (!mStandardValuesDict.ContainsKey(_Key))
                {
                    mStandardValuesDict.Add(_Key, _SVData);
                }
                else
                {
                    // A repeated key replaces the dictionary entry, while the list below still
                    // gets every row.
                    mStandardValuesDict[_Key] = _SVData;
                }

                mStandardValues.Add(_SVData);
                _unpackedData.Clear();
            }

            Console.WriteLine("StandardValuesDict Count : " + mStandardValuesDict.Count);
            Console.WriteLine("StandardValues Count : " + mStandardValues.Count);
        }        

        /// <summary>
        /// Parses comma-separated "key:text" entries whose keys are hex with an optional "$", and
        /// expands each "min~max" range into one entry per value. For "$00~$02:OFF,FE:ON" the
        /// result maps 0, 1 and 2 to OFF and 254 to ON. Later entries overwrite earlier ones with
        /// the same key.
        /// </summary>
        private Dictionary<int, string> UnpackPatternDisplay(string patternStr)
        {
            Dictionary<int, string> resultDict = new Dictionary<int, string>();

            // split
            string[] unPatternArray = patternStr.Split(new char[] { ',' });
            string[] tempDisplayArray;

            int _key = 0;
            string _Display = "";

            foreach (string _s in unPatternArray)
            {
                try
                {
                    // Only parts 0 and 1 are used, so "01:A:B" yields text A. An entry with no
                    // colon throws when part 1 is read, and the catch drops that entry.
                    tempDisplayArray = _s.Split(new char[] { ':' });

                    tempDisplayArray[0] = tempDisplayArray[0].Replace("$", "");

                    if (tempDisplayArray[0].Contains("~"))
                    {
                        string[] tempArray = tempDisplayArray[0].Split(new char[] { '~' });

                        int minKey = 0;
                        int maxKey = 0;

                        // A key that fails hex parsing becomes 0; the entry is not skipped.
                        int.TryParse(tempArray[0], System.Globalization.NumberStyles.HexNumber, null, out minKey);
                        int.TryParse(tempArray[1], System.Globalization.NumberStyles.HexNumber, null, out maxKey);

                        _Display = tempDisplayArray[1];

                        // Ranges whose start is not below their end are dropped, so "$05~$05:X"
                        // and "$09~$02:X" add nothing.
                        if (minKey >= maxKey) continue;

                        for (int i = minKey; i <= maxKey; i++)
                        {
                            if (!resultDict.ContainsKey(i))
                            {
                                resultDict.Add(i, _Display);
                            }
                            else
                            {
                                resultDict[i] = _Display;
                            }
                        }

                        Range<int> patternRange = new Range<int>(minKey, maxKey);
                    }
                    else
                    {
                        int.TryParse(tempDisplayArray[0], System.Globalization.NumberStyles.HexNumber, null, out _key);

                        _Display = tempDisplayArray[1];

                        if (!resultDict.ContainsKey(_key))
                        {
                            resultDict.Add(_key, _Display);
                        }
                        else
                        {
                            resultDict[_key] = _Display;
                        }                        
                    }

                }
                catch (Exception ex)
                {

                }
            }

            return resultDict;
        }

        /// <summary>
        /// Variant used for DM rows. A single key is stored as in the other overload, but a range
        /// is stored once under its start key and recorded in currentDmData.RangeList. For
        /// "$00~$FD:OFF,FE:ON,$FF:INIT" the result maps 0 to OFF, 254 to ON and 255 to INIT, and
        /// RangeList gains the range 0 to 253.
        /// </summary>
        private Dictionary<int, string> UnpackPatternDisplay(ref DmData currentDmData, string patternStr)
        {
            Dictionary<int, string> resultDict = new Dictionary<int, string>();

            // split
            string[] unPatternArray = patternStr.Split(new char[] { ',' });
            string[] tempDisplayArray;

            int _key = 0;
            string _Display = "";

            foreach (string _s in unPatternArray)
            {
                try
                {
                    tempDisplayArray = _s.Split(new char[] { ':' });

                    tempDisplayArray[0] = tempDisplayArray[0].Replace("$", "");

                    if (tempDisplayArray[0].Contains("~"))
                    {
                        string[] tempArray = tempDisplayArray[0].Split(new char[] { '~' });

                        int minKey = 0;
                        int maxKey = 0;

                        int.TryParse(tempArray[0], System.Globalization.NumberStyles.HexNumber, null, out minKey);
                        int.TryParse(tempArray[1], System.Globalization.NumberStyles.HexNumber, null, out maxKey);

                        _Display = tempDisplayArray[1];

                        // A range whose start is not below its end is dropped before anything is
                        // added to RangeList.
                        if (minKey >= maxKey) continue;

                        Range<int> patternRange = new Range<int>(minKey, maxKey);
                        currentDmData.RangeList.Add(patternRange);

                        if (!resultDict.ContainsKey(patternRange.Minimum))
                        {
                            resultDict.Add(patternRange.Minimum, _Display);
                        }
                        else
                        {
                            resultDict[patternRange.Minimum] = _Display;
                        }
                    }
                    else
                    {
                        int.TryParse(tempDisplayArray[0], System.Globalization.NumberStyles.HexNumber, null, out _key);
                        _Display = tempDisplayArray[1];
                        if (!resultDict.ContainsKey(_key))
                        {
                            resultDict.Add(_key, _Display);
                        }
                        else
                        {
                            resultDict[_key] = _Display;
                        }
                    }

                }
                catch (Exception ex)
                {

                }
            }

            return resultDict;
        }

        /// <summary>
        /// Checks DM table IDs only, since readiness IDs are not in DmDatas. The argument is the
        /// int key, so it must match the cast described at DmDatas.
        /// </summary>
        public bool Exist(int DataMonitorID)
        {
            return DmDatas.ContainsKey(DataMonitorID);
        }

        public Dictionary<int, DmData> DmValues
        {
            get { return DmDatas; }
        }

        public Dictionary<int, List<DmData>> DmValuesWithEcuID
        {
            get { return DmDatasWithEcuID; }
        }

        public Dictionary<int, DmData> ReadinessValues
        {        
            get { return ReadinessDatas; }
        }

        /// <summary>
        /// Builds a new list on each get, so the list itself is a snapshot while its items are the
        /// shared DmData objects.
        /// </summary>
        public List<DmData> ValuesForGauge
        {
            get { return (DmDatasForGauge.Values.ToList<DmData>()); }
        }

        public Dictionary<int, DmData> ValuesForGaugeDictionary
        {
            get 
            { 
                return DmDatasForGauge; 
            }
        }

        // Unpack test
        private void PatternDisplay1UseProcess(int feedDmValue, string patternDisplay)
        {
            // Decodes a pattern string into a throwaway DmData with the range-aware overload, then
            // prints the text for feedDmValue. A value that is not a stored key goes through
            // ConvertValueToPatternDisplayID, and a result of -1 prints the value itself.
            DmData tempDmData = new DmData();
            tempDmData.PatternDisplay = UnpackPatternDisplay(ref tempDmData, patternDisplay);
            int fullValueKeyId = -1;
            if (!(tempDmData.PatternDisplay.ContainsKey(feedDmValue)))
            {
                fullValueKeyId = tempDmData.ConvertValueToPatternDisplayID(feedDmValue);
            }
            string patternDisplayStr = (fullValueKeyId == -1) ? feedDmValue.ToString() : tempDmData.PatternDisplay[fullValueKeyId];
            Console.WriteLine("Get Value : {0}", patternDisplayStr);
        }

        private void PatternDisplay1Test1()
        {
            // With this pattern only 0, 254 and 255 are stored keys, so 100 goes through
            // ConvertValueToPatternDisplayID, with RangeList holding 0 to 253.
            PatternDisplay1UseProcess(100, "$00~$FD:OFF,FE:ON,$FF:INIT");
            PatternDisplay1UseProcess(100, "$00~$FD:#__VAR,FE:ON,$FF:INIT");
        }
    }   
}
