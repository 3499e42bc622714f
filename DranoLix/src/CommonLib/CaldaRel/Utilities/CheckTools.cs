/*
 * Checks that a firmware string is exactly three characters matching one letter followed by two
 * digits, compiling the pattern into a static Regex on first use.
 */
using System;
using System.Text.RegularExpressions;
using System.Linq;

namespace CommonLib.CaldaRel.Utilities
{
	public class CheckTools
	{
        /// <summary>
        /// LorbefenVdi韌體版本的正規表示式
        /// </summary>
        protected const string lorbefenVdiFirmwarePattern = @"[a-zA-Z]{1}[0-9]{2}";

        protected static Regex regEx;

        /// <summary> 檢查IcmVDi韌體版本 </summary>
        public static bool ValidateVdiFirmwareStr(string firmwareStr)
        {
            // With the length fixed at 3 and a three-character pattern, any match must cover the
            // whole string, so the unanchored pattern still rejects extra characters.
            if (firmwareStr == null || firmwareStr.Count() != 3) { return false; }

            if (regEx == null) { regEx = new Regex(lorbefenVdiFirmwarePattern); }
            return regEx.Match(firmwareStr)?.Success == true ? true : false;
        }
    }
}
