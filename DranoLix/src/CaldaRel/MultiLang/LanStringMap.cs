/*
 * Loads one language column of a table read through Database.IcmDB00.ReadTable into a string-keyed
 * dictionary, with keys from column 0 and the language at column enum value plus 1. The
 * placeholder cells " -" and "--" are stored as empty strings, and missing keys read as empty.
 */
using System;
using System.Collections.Generic;
using CommonLib.CaldaRel.Utilities;

namespace CaldaRel.MultiLang
{
    /// <summary>
    /// 對應語系用字典
    /// </summary>
    public class LanStringMap : Dictionary<string, string>
    {
        /// <summary>
        /// 將表格 ( .ctbl ) 內容轉為字典資料
        /// </summary>
        /// <param name="file"></param>
        public LanStringMap(string file)
            : this(file, AppLanguage.EN)
        {
        }

        /// <summary>
        /// 將表格 ( .ctbl ) 指定語系轉為字典資料
        /// </summary>
        /// <param name="file"></param>
        public LanStringMap(string file, AppLanguage lan)
        {
            int languageOffset = (int)lan + 1;
            int keyColunmIndex = 0;

            var table = Database.IcmDB00.ReadTable(file);
            foreach (var row in table.Data)
            {
                // Goes through the hiding setter below, so placeholders are emptied while loading;
                // a repeated key keeps the last row's value.
                this[row[keyColunmIndex]] = row[languageOffset];
            }
        }

        /// <summary>
        /// 如需求find key未找到，回傳空字串。
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        new public string this[string key]
        {
            get
            {
                try
                {
                    return base[key];
                }
                catch (KeyNotFoundException)
                {
                    return string.Empty;
                }
            }
            set
            {
                // A null value throws here, because Equals is called on it.
                if (value.Equals(" -") || value.Equals("--"))
                {
                    base[key] = string.Empty;
                }
                else
                {
                    base[key] = value;
                }
            }
        }
    }
}
