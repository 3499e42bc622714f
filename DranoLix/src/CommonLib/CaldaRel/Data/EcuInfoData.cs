/*
 * Describes one ECU information item and turns its raw reply bytes into display text. DisplayValue
 * tries, in order, ASCII text, the pattern-code decoder, an exact or range match in
 * PatternDisplay, and finally the scaled number with its unit. Clone copies the lookup collections
 * so a clone can be edited on its own. Clear, also run by Dispose, resets every field.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CommonLib.CaldaRel.Utilities;

namespace CommonLib.CaldaRel.Data
{
    /// <summary>
    /// One ECU_INFO row; RawValues holds the ECU's reply and DisplayValue shows it decoded.
    /// </summary>
    public class EcuInfoData : ICloneable, IDisposable
    {
        public uint ID;
        public uint EcuID;
        public uint PidID;
        public string Name = "";
        public uint NumberOfDecimals;
        public string Unit = "";
        public IcmDataType IcmDataType;
        public global::CaldaRel.Data.Unpacker.PatterncodeUnpacker PatterncodeUnpacker;
        public Dictionary<int, string> PatternDisplay = new Dictionary<int, string>();
        public List<Range<int>> RangeList = new List<Range<int>>();
        public string LSBText = "";
        public double Offset;
        public uint BytePosition;
        public string BitPosition = "";
        public string ItemSupport = "";
        public uint DisplayOrder;
        public double MinValue;
        public double MaxValue;
        public bool IsComplementNumber;
        public uint ByteLength;
        public byte[] RawValues;

        /// <summary>
        /// ASCII items show the text, pattern-code items their decoded text; other items read
        /// ByteLength bytes (all when 0) big-endian from BytePosition, show the PatternDisplay text
        /// of that value or its range, else value * LSB + Offset with the unit.
        /// </summary>
        public string DisplayValue
        {
            get
            {
                if (RawValues == null) { return ""; }
                if (IcmDataType == IcmDataType.ASCII) { return Encoding.ASCII.GetString(RawValues).TrimEnd('\0', ' '); }
                if (PatterncodeUnpacker != null) { return PatterncodeUnpacker.Unpack(RawValues) ? PatterncodeUnpacker.Result : ""; }

                // ByteLength 0 means from BytePosition to the end of the reply; the loop also
                // stops at the reply's end.
                int length = ByteLength > 0 ? (int)ByteLength : RawValues.Length - (int)BytePosition;
                long raw = 0;
                // Big-endian read: with BytePosition 1, ByteLength 2 and bytes 00 FF FE, raw
                // becomes 0xFFFE = 65534.
                for (int i = 0; i < length && BytePosition + i < RawValues.Length; i++)
                    raw = (raw << 8) | RawValues[BytePosition + i];
                // For two's complement, a set top bit of the field subtracts 2^(8*length): 65534 -
                // 65536 = -2. Lengths of 8 or more stay unsigned, so the shift never reaches 64
                // bits.
                if (IsComplementNumber && length > 0 && length < 8 && (raw & (1L << (length * 8 - 1))) != 0)
                    raw -= 1L << (length * 8);

                if (PatternDisplay.ContainsKey((int)raw)) { return PatternDisplay[(int)raw]; }
                foreach (var range in RangeList)
                    if (range.ContainsValue((int)raw)) { return PatternDisplay[range.Minimum]; }

                // A blank LSBText, or an expression that evaluates to null, scales by 1. For
                // example, raw -2 with LSB 0.5 and Offset 10 gives 9 before formatting.
                decimal lsb = string.IsNullOrEmpty(LSBText) ? 1 : MathExpressionParser.Evaluate(LSBText) ?? 1;
                string value = StrConverter.ConvertToFloatString(raw * lsb + (decimal)Offset, NumberOfDecimals);
                return Unit.Equals("") ? value : value + " " + Unit;
            }
        }

        public object Clone()
        {
            var clone = (EcuInfoData)MemberwiseClone();
            // MemberwiseClone is shallow. These copies keep the clone's edits out of the original,
            // while RawValues and PatterncodeUnpacker stay shared.
            clone.PatternDisplay = new Dictionary<int, string>(PatternDisplay);
            clone.RangeList = new List<Range<int>>(RangeList);
            return clone;
        }

        public void Clear()
        {
            ID = EcuID = PidID = NumberOfDecimals = BytePosition = DisplayOrder = ByteLength = 0;
            Name = Unit = LSBText = BitPosition = ItemSupport = "";
            IcmDataType = IcmDataType.None;
            PatterncodeUnpacker = null;
            PatternDisplay.Clear();
            RangeList.Clear();
            Offset = MinValue = MaxValue = 0;
            IsComplementNumber = false;
            RawValues = null;
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
