/*
 * Opens an ICM database from a path, an existing instance or a stream, and keeps it together with
 * a country code and a text encoding. Derived loaders use it to pick localized tables. Every
 * constructor throws when no database is obtained, and a null encoding falls back to Big5.
 */
using System;
using System.IO;
using System.Text;

namespace CaldaRel.Database.IcmDBHelper
{
    public class IcmDBHelper
    {
        /// <summary>
        /// Shared with the derived loaders, which dispose it once their constructors have read the
        /// tables.
        /// </summary>
        protected IcmDB DB;
        protected string AppIsoCountryStr;
        protected Encoding TextEncoding;

        public IcmDBHelper(string dbPath, string isoCountryCodeStr, Encoding encoding = null)
        {
            DB = IcmDB.OpenIcmDB(dbPath);
            if (DB == null) { throw new Exception("NO DB FILE."); }
            AppIsoCountryStr = isoCountryCodeStr;

            InitEncoding(encoding);
        }

        public IcmDBHelper(IcmDB db, string isoCountryCodeStr = null, Encoding encoding = null)
        {
            DB = db;
            if (DB == null) { throw new Exception("NO DB FILE."); }
            AppIsoCountryStr = isoCountryCodeStr;

            InitEncoding(encoding);
        }

        public IcmDBHelper(System.IO.Stream stream, string fileName, string isoCountryCodeStr = null, Encoding encoding = null)
        {
            DB = IcmDB.OpenIcmDB(stream, fileName);
            if (DB == null) { throw new Exception("NO DB FILE."); }
            AppIsoCountryStr = isoCountryCodeStr;

            InitEncoding(encoding);
        }

        protected void InitEncoding(Encoding encoding)
        {
            TextEncoding = encoding;
            // Big5 is used whenever no encoding is passed, and it applies to all rows read through
            // GetAll.
            if (encoding == null) { TextEncoding = System.Text.Encoding.GetEncoding("big5"); }
        }

        /// <summary>
        /// Appends _ZHTW for TWN or TW and _ZHCN for CHN or CN, so "ECU_INFO" with "TWN" asks for
        /// "ECU_INFO_ZHTW". The comparison is case-sensitive, and a three-letter code is checked
        /// only against the three-letter names.
        /// </summary>
        protected IcmDB.Table GetI18NTable(string tableName)
        {
            IcmDB.Table table = null;
            if (AppIsoCountryStr != null)
            {
                if (AppIsoCountryStr.Length == 3)
                {
                    if (AppIsoCountryStr.Equals(ISO3CountryCode.TWN.ToString()))
                        table = DB.GetTableByName(tableName + "_ZHTW");
                    else if (AppIsoCountryStr.Equals(ISO3CountryCode.CHN.ToString()))
                        table = DB.GetTableByName(tableName + "_ZHCN");
                }
                else
                {
                    if (AppIsoCountryStr.Equals(ISO2CountryCode.TW.ToString()))
                        table = DB.GetTableByName(tableName + "_ZHTW");
                    else if (AppIsoCountryStr.Equals(ISO2CountryCode.CN.ToString()))
                        table = DB.GetTableByName(tableName + "_ZHCN");
                }
            }
            // Falls back to the unsuffixed table when the code is null, is none of those four, or
            // the localized table is not found.
            if (table == null)
                table = DB.GetTableByName(tableName);

            return table;
        }

    }
}
