/*
 * Reads the LvMonitorScript table, or its localized variant, from an ICM database once during
 * construction and then disposes the database. Each row's columns are looked up by name and parsed
 * into locals that are reused across rows.
 */
using CommonLib.CaldaRel.Data;
using System;
using System.Text;


namespace CaldaRel.Database.IcmDBHelper
{
    public class LvStdValIcmDBHelper : IcmDBHelper
    {
        protected bool initOK = false;

        /// <summary>
        /// Cached table; GetInfoFromIcmDB looks it up only while this is still null.
        /// </summary>
        protected IcmDB.Table lvStdValTable = null;
        protected string lvStdValDbPath = "";
        /// <summary>
        /// Base table name; GetI18NTable may add _ZHTW or _ZHCN to it.
        /// </summary>
        protected string lvStdValTableName = "LvMonitorScript";

        #region Lv監視值
        /// <summary>
        /// Every constructor loads before disposing the database, so any override of
        /// GetInfoFromIcmDB must do all its reads during construction. Because it is a virtual call
        /// from the constructor, an override runs before the derived class's constructor body.
        /// </summary>
        public LvStdValIcmDBHelper(System.IO.Stream stream, string fileName, string isoCountryCodeStr = null, Encoding encoding = null) :
            base(stream, fileName, isoCountryCodeStr, encoding)
        {
            GetInfoFromIcmDB();
            DB.Dispose();
        }

        public LvStdValIcmDBHelper(string dtcIcmDbPath, string isoCountryCodeStr = null, Encoding encoding = null) :
            base(dtcIcmDbPath, isoCountryCodeStr, encoding)
        {
            GetInfoFromIcmDB();
            DB.Dispose();
        }

        /// <summary>
        /// The passed-in database is disposed here, so the caller cannot keep using that instance.
        /// </summary>
        public LvStdValIcmDBHelper(IcmDB dtcDB, string isoCountryCodeStr = null, Encoding encoding = null) :
            base(dtcDB, isoCountryCodeStr, encoding)
        {
            GetInfoFromIcmDB();
            DB.Dispose();
        }

        protected IcmDB.Table GetDtcI18NTable()
        {
            return GetI18NTable(lvStdValTableName);
        }
        
        /// <summary>
        /// Returns without reading anything when no table is found, so an absent script table
        /// leaves the helper empty instead of making construction fail.
        /// </summary>
        public virtual void GetInfoFromIcmDB()
        {
            if (lvStdValTable == null)
                lvStdValTable = GetDtcI18NTable();
            if (lvStdValTable == null)
                return;


            if (lvStdValTable == null) throw new Exception("NO LV STANDARD VALUE SCRIPT TABLE.");
            var rows = lvStdValTable.GetAll(this.TextEncoding);
            uint tempIndex;
            uint tempUint = 0;
            int tempInt = 0;
            double tempDouble = 0.0;

            // There is no per-row catch, so an exception from a column lookup or row index leaves
            // this method and the constructor.
            for (int rowIdx = 0; rowIdx < rows.Length; rowIdx++)
            {
                tempIndex = lvStdValTable.GetFeildIndexByName("ModCode");
                string modCode = rows[rowIdx][(int)tempIndex];
                tempIndex = lvStdValTable.GetFeildIndexByName("EcuID");
                // The int and uint parses write 0 on failure, and the same local is reused for
                // every column of that type.
                uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint);
                tempIndex = lvStdValTable.GetFeildIndexByName("FlowID");
                int.TryParse(rows[rowIdx][(int)tempIndex], out tempInt);
                tempIndex = lvStdValTable.GetFeildIndexByName("LV_ID");
                string lvId = rows[rowIdx][(int)tempIndex];
                tempIndex = lvStdValTable.GetFeildIndexByName("SamplingTime");
                uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint);
                tempIndex = lvStdValTable.GetFeildIndexByName("TimeMode");
                uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint);
                tempIndex = lvStdValTable.GetFeildIndexByName("CycleTime");
                uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint);
                tempIndex = lvStdValTable.GetFeildIndexByName("DelayTime");
                uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint);
                tempIndex = lvStdValTable.GetFeildIndexByName("Calculation");
                uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint);
                tempIndex = lvStdValTable.GetFeildIndexByName("Comparsion");
                uint.TryParse(rows[rowIdx][(int)tempIndex], out tempUint);
                tempIndex = lvStdValTable.GetFeildIndexByName("PARA_Value1");
                // These double parses use the current culture, unlike the invariant parsing in the
                // ECU loader, so the decimal separator follows the system locale.
                double.TryParse(rows[rowIdx][(int)tempIndex], out tempDouble);
                tempIndex = lvStdValTable.GetFeildIndexByName("PARA_Value2");
                double.TryParse(rows[rowIdx][(int)tempIndex], out tempDouble);
                tempIndex = lvStdValTable.GetFeildIndexByName("PARA_Value3");
                double.TryParse(rows[rowIdx][(int)tempIndex], out tempDouble);
                tempIndex = lvStdValTable.GetFeildIndexByName("PARA_Value4");
                double.TryParse(rows[rowIdx][(int)tempIndex], out tempDouble);
                tempIndex = lvStdValTable.GetFeildIndexByName("Next_FlowID");
                int.TryParse(rows[rowIdx][(int)tempIndex], out tempInt);
                tempIndex = lvStdValTable.GetFeildIndexByName("Other_FlowID");
                int.TryParse(rows[rowIdx][(int)tempIndex], out tempInt);
            }
        }
        #endregion
    }
}
