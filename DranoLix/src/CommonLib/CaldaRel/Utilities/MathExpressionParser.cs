/*
 * Offers static checks for plain decimal and hex number text, and tests or evaluates expression
 * strings with one shared evaluator. IsMathExpression and Evaluate swallow every exception, so bad
 * input shows up as false or null.
 */
using System;

namespace CommonLib.CaldaRel.Utilities
{
	public class MathExpressionParser
	{
        #region Fields -------------------------------
        /// <summary>
        /// Matches unsigned digits with an optional fraction, such as "12" or "12.5"; "-3", ".5"
        /// and "1." do not match.
        /// </summary>
        private static readonly string CheckIsNumberRegPattern = @"^(\d+(\.\d+)?)$";
        private static readonly System.Text.RegularExpressions.Regex nubmerRegex = new System.Text.RegularExpressions.Regex(CheckIsNumberRegPattern);

        /// <summary>
        /// Requires a "0x", "0X" or "$" prefix before the hex digits, so a bare "FF" fails.
        /// </summary>
        private static readonly string CheckIsHexNumberRegPattern = @"^(0[xX]|\$)[A-Fa-f0-9]+$";
        private static readonly System.Text.RegularExpressions.Regex hexNubmerRegex = new System.Text.RegularExpressions.Regex(CheckIsHexNumberRegPattern);

        static SimpleExpressionEvaluator.ExpressionEvaluator engine = new SimpleExpressionEvaluator.ExpressionEvaluator();
        #endregion -----------------------------------

        #region Functions ---------------------------
        public static bool IsNumbericText(string text)
        {
            return nubmerRegex.IsMatch(text);
        }

        public static bool IsHexNumbericText(string text)
        {
            return hexNubmerRegex.IsMatch(text);
        }
        public static bool IsMathExpression(string mathExpressionStr)
        {
            bool result = false;

            try
            {
                engine.Evaluate(mathExpressionStr, null);
                // Evaluation must succeed and the text must not be a plain number, so "1+2" gives
                // true and "12" gives false.
                result = IsNumbericText(mathExpressionStr) ? false : true;
            }
            catch (Exception ex) { }

            return result;
        }

        public static decimal? Evaluate(string mathExpressionStr)
        {
            decimal? result = null;
            try
            {
                // Null comes back when the evaluator throws.
                result = engine.Evaluate(mathExpressionStr, null);
            }
            catch (Exception ex) { }

            return result;
        }
        #endregion ---------------------------
    }
}
