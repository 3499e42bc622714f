/*
 * Holds a generic minimum and maximum and compares values and other ranges against them, inclusive
 * at both ends, through IComparable. Range does not override Equals, so two ranges with the same
 * bounds are different objects to list lookups.
 */
using System;

namespace CommonLib.CaldaRel.Utilities
{
    /// <summary>
    /// 數值範圍型態
    /// </summary>
    public class Range<T> where T : IComparable<T>
    {
        /// <summary>
        /// Leaves both bounds at default(T), which is 0 for long.
        /// </summary>
        public Range() { }

        public Range(T minVal, T maxVal)
        {
            this.Minimum = minVal;
            this.Maximum = maxVal;
        }

        /// <value>
        /// 獲取或設定小數字或最小的界線
        /// </value>
        public T Minimum { get; set; }

        /// <value>
        /// 獲取或設定大數字或最大的界線
        /// </value>
        public T Maximum { get; set; }

        /// <summary>
        /// 以 [最小值 - 最大值] 格式回傳數值值域字串。
        /// </summary>
        public override string ToString()
        {
            return String.Format("[{0} - {1}]", Minimum, Maximum);
        }

        /// <summary>
        /// <para>判斷是否數值值域有效。</para>
        /// <para>如果數值值域無效(到期)也會回復false。</para>
        /// </summary>
        public bool IsValid()
        {
            return (Minimum.CompareTo(Maximum) <= 0);
        }

        /// <summary>
        /// <para>判斷是否給入數值是否在Range(數值值域)之內。</para>
        /// <para>如果數值值域無效(到期)也會回復false。</para>
        /// </summary>
        public bool ContainsValue(T value)
        {
            // Both ends are inclusive: Range(1460, 1489) holds 1460 and 1489 but not 1490. When
            // minimum exceeds maximum, no value passes.
            return (Minimum.CompareTo(value) <= 0) && value.CompareTo(Maximum) <= 0;
        }

        /// <summary>
        /// <para>判斷是否給入的Range(數值值域)數值值域在此Range(數值值域)之內。</para>
        /// <para> 如果此Range或參數中的Range數值值域無效(到期)也會回復false。</para>
        /// </summary>
        public bool IsInsideRange(Range<T> range)
        {
            // Asks whether this range lies within the argument, the reverse of ContainsRange:
            // Range(2, 3).IsInsideRange(Range(1, 10)) is true.
            return (IsValid() && range.IsValid() && range.ContainsValue(Minimum) && range.ContainsValue(Maximum));
        }

        /// <summary>
        /// <para>判斷是否給入的Range(數值值域)在此Range(數值值域)之內。</para>
        /// <para>如果此Range或參數中的Range數值值域無效(到期)也會回復false。</para>
        /// </summary>
        public bool ContainsRange(Range<T> range)
        {
            // Range(1, 10).ContainsRange(Range(2, 3)) is true; an inverted range on either side
            // gives false.
            return (IsValid() && range.IsValid() && this.ContainsValue(range.Minimum) && this.ContainsValue(range.Maximum));
        }
    }
}
