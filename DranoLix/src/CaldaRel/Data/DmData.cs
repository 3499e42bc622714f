using System;
using System.Collections.Generic;
using CommonLib.CaldaRel.Utilities;
using CommonLib.CaldaRel.Data;
using CaldaRel.Data;

namespace CaldaRel.Data
{
    /// <summary>
    /// Data Monitoring Table row
    /// </summary>
    public class DmData : ICloneable
    {
        /// <summary>
        /// ID(PidWord format AB CD)
        /// </summary>
        public uint ID;
        /// <summary>
        /// 顯示字眼，因多語系故普遍採用字典。
        /// SearchByName方法可依據關鍵字{en}、{tc}、{sc}取得字典對應語系之顯示字眼。
        /// </summary>
        public string Name = "";
        /// <summary>
        /// 小數點位數
        /// </summary>
        public uint NumberOfDecimals;
        /// <summary>
        /// 單位，因多語系故普遍採用字典。
        /// SearchByName方法可依據關鍵字{en}、{tc}、{sc}取得字典對應語系之顯示字眼。
        /// </summary>
        public string Unit = "";
        /// <summary>
        /// 原始數值對應顯示字眼 ( {生產碼}-{EN} )
        /// 因多語系故Item採用字典。
        /// SearchByName方法可依據關鍵字{en}、{tc}、{sc}取得字典對應語系之顯示字眼。
        /// </summary>
        public Dictionary<int, string> PatternDisplay = new Dictionary<int, string>();
        /// <summary>
        /// 是否支援圖表顯示
        /// </summary>
        public bool SupportChart;
        /// <summary>
        /// 短名稱，顯示於手機上的羅盤
        /// </summary>
        public string ShortName = "";
        /// <summary>
        /// 標準值的下限
        /// </summary>
        public System.Nullable<Single> MinValue;
        /// <summary>
        /// 標準值的上限
        /// </summary>
        public System.Nullable<Single> MaxValue;
        /// <summary>
        /// 圖表顯示的刻度間隔，0代表自動
        /// </summary>
        public double ScaleInterval;
        /// <summary>
        /// 圖表顯示文字，在圖表下方與數值顯示，如MPG車輛無法顯示傳感器原始數值。
        /// SearchByName方法可依據關鍵字{en}、{tc}、{sc}取得字典對應語系之顯示字眼。
        /// </summary>
        public string ChartDisplayText = "";
        /// <summary>
        /// 圖表數值的倍率
        /// </summary>
        public double MultipleRate = 1;
        /// <summary>
        /// PID 群組，作為列表中的區分
        /// </summary>
        public string GroupName = "";
        /// <summary>
        /// 海外料號的排序優先權
        /// </summary>
        public uint DisplayOrder = uint.MaxValue;
        /// <summary>
        /// 原始數值對應Range顯示字眼(必須將對應的ValueCode先指定為index)
        /// </summary>
        public List<Range<int>> RangeList = new List<Range<int>>();

        /// <summary>
        /// ECU ID
        /// </summary>
        public uint EcuID;

        /// <summary>
        /// 是否在標準值範圍內
        /// </summary>
        public System.Nullable<bool> IsInStandardValueRange
        {
            get
            {
                // Null means the range cannot be judged: there is no reading, or one of the bounds
                // is not set.
                if (CurrentValue == null
                    || MinValue == null
                    || MaxValue == null)
                    return null;

                // Reversed bounds are also reported as unknown rather than as out of range.
                if (MinValue > MaxValue)
                    return null;

                // Both bounds are inclusive: with Min 0 and Max 100, a reading of 100 is in range.
                if (CurrentValue < MinValue
                    || CurrentValue > MaxValue)
                    return false;

                return true;
            }
        }

        public IcmDataType IcmDataType;

        /// <summary>
        /// DTC Decoding type
        /// </summary>
        public static int DTC_EncodeType = 0;

        public object Clone()
        {
            // Shallow copy but for PatternDisplay, which the clone gets a copy of, so Clear on
            // either object leaves the other's patterns. PatternDisplayCollection is shared.
            // RangeList is not copied at all, so the clone starts with an empty list. CurrentValue
            // is not copied, and the data type is reset to None.
            DmData dataClone = new DmData
            {
                ID = ID,
                Name = Name,
                NumberOfDecimals = NumberOfDecimals,
                Unit = Unit, PatternDisplay = new Dictionary<int, string>(PatternDisplay),
                SupportChart = SupportChart,
                ShortName = ShortName,
                MinValue = MinValue,
                MaxValue = MaxValue,
                ScaleInterval = ScaleInterval,
                ChartDisplayText = ChartDisplayText,
                MultipleRate = MultipleRate,
                GroupName = GroupName,
                DisplayOrder = DisplayOrder,
                EcuID = EcuID,
                IcmDataType = IcmDataType.None,
                PatternDisplayCollection = PatternDisplayCollection
            };

            return dataClone;
        }

        public void Clear()
        {
            ID = 0;
            Name = "";
            NumberOfDecimals = 0;
            Unit = "";
            // Clearing empties the dictionary in place; clones hold their own copies. ScaleInterval
            // and RangeList are not reset here.
            PatternDisplay.Clear();
            SupportChart = false;
            ShortName = "";
            MinValue = null;
            MaxValue = null;
            ChartDisplayText = "";
            MultipleRate = 1;
            GroupName = "";
            DisplayOrder = uint.MaxValue;
            EcuID = 0;
            IcmDataType = IcmDataType.None;
            PatternDisplayCollection = null;
            CurrentValue = null;
        }

        /// <summary>
        /// DM回傳的十進位數值代表的字眼
        /// SearchByName方法可依據關鍵字{en}、{tc}、{sc}取得字典對應語系之顯示字眼。
        /// </summary>
        public PatternDisplayCollection PatternDisplayCollection;

        /// <summary>
        /// Dm回傳的十進位數值
        /// </summary>
        public System.Nullable<Single> CurrentValue;

        public int ConvertValueToPatternDisplayID(int val)
        {
            int id = -1;
            // Returns the lower bound of the first range that holds the value, so overlapping
            // ranges are decided by list order. Returns -1 when no range matches.
            foreach (Range<int> range in RangeList)
                if (range.ContainsValue(val))
                    return range.Minimum;

            return id;
        }
    }
}
