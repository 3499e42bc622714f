/*
 * Loads one language column of a table read through Database.IcmDB00.ReadTable into an int-keyed
 * dictionary, parsing column 1 as the key. Reads through a LanIntegerMap reference return an empty
 * string for a missing key.
 */
using System;
using System.Collections.Generic;

namespace CaldaRel.MultiLang
{
    /// <summary>
    /// 對應語系用字典
    /// </summary>
    public class LanIntegerMap : Dictionary<int, string>
    {
        /// <summary>
        /// 將表格 ( .csv ) 內容轉為字典資料
        /// </summary>
        /// <param name="file"></param>
        public LanIntegerMap(string file)
            : this(file, AppLanguage.EN)
        {
        }

        /// <summary>
        /// 將表格 ( .csv ) 指定語系轉為字典資料
        /// </summary>
        /// <param name="file"></param>
        public LanIntegerMap(string file, AppLanguage lan)
        {
            // Language columns start at 2: a language whose enum value is 1 reads column 3.
            int languageOffset = (int)lan + 2;
            int keyColunmIndex = 1;

            var table = Database.IcmDB00.ReadTable(file);
            foreach (var row in table.Data)
            {
                try
                {
                    this[int.Parse(row[keyColunmIndex])] = row[languageOffset];
                }
                catch (Exception ex)
                {
                    // If the language cell can't be read, the key still gets an empty string; a
                    // key that fails int.Parse throws again here and ends the constructor. A
                    // repeated key keeps the last row.
                    this[int.Parse(row[keyColunmIndex])] = string.Empty;
                }
            }
        }

        /// <summary>
        /// 如需求find key未找到，回傳空字串。
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        new public string this[int key]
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
                base[key] = value;
            }
        }
    }
}
