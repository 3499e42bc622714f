/*
 * Reads the DM_ICON table once, while the object is being constructed, into an in-memory mapping
 * from icon names to lists of communication IDs, and then disposes the database so the two public
 * lookups answer from memory alone. Each constructor runs GetLvIconInfo before disposing. For each
 * row, the LV_ICON_SN number is cast to an icon name and the COMMUNICATION_ID cell is split into
 * IDs that are added under that name.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Text;

using CommonLib.CaldaRel.Data;

namespace CaldaRel.Database.IcmDBHelper
{
    /// <summary>
    /// Loads the icon-to-communication-ID mapping from the DM_ICON table, then disposes the
    /// database.
    /// </summary>
    public class DmIconIcmDBHelper : IcmDBHelper
    {        
        /// <summary>
        /// Holds every mapping that was loaded; it is cleared when loading starts, so only the rows
        /// of the current table are kept.
        /// </summary>
        private LiveDataIconIDsManager IconIDsManager = new LiveDataIconIDsManager();
        /// <summary>
        /// These are the UTF-16 little-endian bytes of ',', which gives the same one-character
        /// separator when decoded as Unicode.
        /// </summary>
        private readonly byte[] mSplitSymbolBytesUnicode = new byte[] { 0x2c, 0x00 };

        public DmIconIcmDBHelper(string dbPath, string isoCountryCodeStr = null, System.Text.Encoding encoding = null)
            : base(dbPath, isoCountryCodeStr, encoding)
        {                        
            GetLvIconInfo();
            // Dispose must come after loading, because GetI18NTable and GetAll read through DB.
            DB.Dispose();
        }

        public DmIconIcmDBHelper(IcmDB db, string isoCountryCodeStr = null, System.Text.Encoding encoding = null)
            : base(db, isoCountryCodeStr, encoding)
        {
            GetLvIconInfo();
            // The database object passed in by the caller is disposed here, not the one held by
            // the base class.
            db.Dispose();
        }

        public DmIconIcmDBHelper(Stream stream, string fileName, string isoCountryCodeStr = null, System.Text.Encoding encoding = null)
            : base(stream, fileName, isoCountryCodeStr, encoding)
        {
            GetLvIconInfo();
            DB.Dispose();
        }

        private IcmDB.Table GetLvIconI18NTable()
        {
            return GetI18NTable("DM_ICON");
        }

        private void GetLvIconInfo()
        {
            IconIDsManager.Clear();

            IcmDB.Table unpackedTable = GetLvIconI18NTable();
            if (unpackedTable == null)
            {
                // A missing table stops construction with this exception, while a row with a bad
                // ID cell is only skipped.
                throw new Exception("NO DM TABLE.");
            }

            string[][] strings = unpackedTable.GetAll(TextEncoding);

            UInt32 _tempIndex = 0;

            UInt32 _LV_ICON_SNUInt32 = 0;
            String _COMMUNICATION_IDStr;
            UInt32 _tempUInt32 = 0;
            UInt32 _COMM_IDUInt32 = 0;

            LiveDataIconItemNames _tempLiveDataIconName;

            List<UInt32> communicationIdArray = new List<uint>();

            for (int index = 0; index < strings.Length; index++)
            {
                communicationIdArray.Clear();

                _tempIndex = unpackedTable.GetFeildIndexByName("LV_ICON_SN");
                // A failed parse leaves 0, so that row is checked as icon name 0.
                UInt32.TryParse(strings[index][_tempIndex], out _LV_ICON_SNUInt32);
                _tempUInt32 = _LV_ICON_SNUInt32;
                // The cast accepts any number, including one that matches no named member, so the
                // check below decides whether the row is used.
                _tempLiveDataIconName = (LiveDataIconItemNames)_tempUInt32;
                // Rows whose icon serial number is not a name known to the manager are ignored.
                if (IconIDsManager.ContainsIconName(_tempLiveDataIconName))
                {
                    _tempIndex = unpackedTable.GetFeildIndexByName("COMMUNICATION_ID");
                    _COMMUNICATION_IDStr = strings[index][_tempIndex];

                    _COMM_IDUInt32 = 0;
                    // An exception while splitting or adding ends only the current row. IDs from
                    // that row that were already added stay in place.
                    try
                    {                                                
                        string splitStr = string.Intern(",");
                        if(TextEncoding == Encoding.Unicode)
                        {
                            splitStr = string.Intern(Encoding.Unicode.GetString(mSplitSymbolBytesUnicode));
                        }

                        // For example, "12,x,0,30" adds 12 and 30, "7" adds 7, and an empty cell
                        // adds 0.
                        if (_COMMUNICATION_IDStr.Contains(splitStr))
                        {
                            // Parts that fail to parse or are zero are skipped in a list. A single
                            // value is added even when it is 0, unlike the list case.
                            string[] sVs = _COMMUNICATION_IDStr.Split(splitStr.ToCharArray());
                            foreach(var ss in sVs)
                            {
                                _COMM_IDUInt32 = 0;
                                UInt32.TryParse(ss, out _COMM_IDUInt32);
                                if (_COMM_IDUInt32 != 0)
                                {
                                    IconIDsManager.AddIDs(_tempLiveDataIconName, _COMM_IDUInt32, true);
                                }
                            }
                        }
                        else
                        {
                            _COMM_IDUInt32 = 0;
                            UInt32.TryParse(_COMMUNICATION_IDStr, out _COMM_IDUInt32);

                            IconIDsManager.AddIDs(_tempLiveDataIconName, _COMM_IDUInt32, true);
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
                
            }                        
            communicationIdArray.Clear();
            communicationIdArray = null;
        }

        /// <summary>
        /// Answers only from the mapping that was loaded, because the database is already disposed
        /// by the time this can be called.
        /// </summary>
        public List<UInt32> GetLvIconIdList(LiveDataIconItemNames idName)
        {
            return IconIDsManager.GetIDs(idName);
        }

        public bool ContainsIconName(LiveDataIconItemNames idName)
        {
            return IconIDsManager.ContainsIconName(idName);
        }
    }
}
