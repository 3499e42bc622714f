using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CaldaRel.Data
{
    /// <summary>
    /// The texts of a "Pattern Display" cell such as "$00~$FD:OFF,FE:ON", keyed by the value part
    /// as written ("$00~$FD", "FE"); keys are hex with an optional "$", "a~b" is a span.
    /// </summary>
    public class PatternDisplayCollection
    {
        public class PatternDisplayItem
        {
            public int Minimum;
            public int Maximum;
            public string TextValue = "";
        }

        public Dictionary<string, PatternDisplayItem> Content = new Dictionary<string, PatternDisplayItem>();

        public int Count { get { return Content.Count; } }

        public IEnumerable<string> Keys { get { return Content.Keys; } }

        public void Clear()
        {
            Content.Clear();
        }

        /// <summary>
        /// An entry without ':' or with a bad hex value is skipped.
        /// </summary>
        public void Parse(string patternStr)
        {
            foreach (string entry in patternStr.Split(','))
            {
                int colon = entry.IndexOf(':');
                if (colon < 0) { continue; }
                string key = entry.Substring(0, colon);
                string[] bounds = key.Replace("$", "").Split('~');
                int min, max;
                if (!int.TryParse(bounds[0], NumberStyles.HexNumber, null, out min)) { continue; }
                if (!int.TryParse(bounds[bounds.Length - 1], NumberStyles.HexNumber, null, out max)) { continue; }
                Content[key] = new PatternDisplayItem { Minimum = min, Maximum = max, TextValue = entry.Substring(colon + 1) };
            }
        }

        /// <summary>
        /// The text of the first entry holding the value, where "#__VAR" stands for the value; the
        /// value itself when no entry holds it.
        /// </summary>
        public string GetDisplayValueString(decimal value, uint numberOfDecimals)
        {
            string valueStr = StrConverter.ConvertToFloatString(value, numberOfDecimals);
            PatternDisplayItem item = Content.Values.FirstOrDefault(x => x.Minimum <= value && value <= x.Maximum);
            return item == null ? valueStr : item.TextValue.Replace("#__VAR", valueStr);
        }
    }
}
