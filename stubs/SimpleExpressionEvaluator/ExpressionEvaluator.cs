// Stand-in for the SimpleExpressionEvaluator library's ExpressionEvaluator, which no registry serves.
// Only the member the project calls (Evaluate) is here: a small recursive-descent evaluator of
// decimal arithmetic (+ - * / % ^, parentheses, unary signs, decimal and 0x/$ hex numbers).
using System;
using System.Globalization;

namespace SimpleExpressionEvaluator
{
    public class ExpressionEvaluator
    {
        private string text;
        private int pos;

        /// <summary> Evaluates the expression (args is not used by the project: null). Throws on a malformed expression. </summary>
        public decimal Evaluate(string expression, object args)
        {
            if (expression == null) throw new ArgumentNullException(nameof(expression));
            text = expression;
            pos = 0;
            decimal value = ParseSum();
            SkipSpaces();
            if (pos != text.Length) throw new FormatException("Unexpected '" + text[pos] + "' at " + pos);
            return value;
        }

        private decimal ParseSum()
        {
            decimal value = ParseProduct();
            while (true)
            {
                if (Accept('+')) value += ParseProduct();
                else if (Accept('-')) value -= ParseProduct();
                else return value;
            }
        }

        private decimal ParseProduct()
        {
            decimal value = ParsePower();
            while (true)
            {
                if (Accept('*')) value *= ParsePower();
                else if (Accept('/')) value /= ParsePower();
                else if (Accept('%')) value %= ParsePower();
                else return value;
            }
        }

        private decimal ParsePower()
        {
            decimal value = ParseUnary();
            if (Accept('^')) value = (decimal)Math.Pow((double)value, (double)ParsePower());
            return value;
        }

        private decimal ParseUnary()
        {
            if (Accept('-')) return -ParseUnary();
            if (Accept('+')) return ParseUnary();
            if (Accept('('))
            {
                decimal value = ParseSum();
                if (!Accept(')')) throw new FormatException("Missing ')'");
                return value;
            }
            return ParseOperand();
        }

        /// <summary>
        /// Only numbers are read here, so a variable name throws "Operand expected". The library
        /// instead binds names to the properties of the args object given to Evaluate, which this
        /// stub never reads.
        /// </summary>
        private decimal ParseOperand()
        {
            SkipSpaces();
            int start = pos;
            if (pos < text.Length && (text[pos] == '$' || (text[pos] == '0' && pos + 1 < text.Length && (text[pos + 1] == 'x' || text[pos + 1] == 'X'))))
            {
                pos += text[pos] == '$' ? 1 : 2;
                int hexStart = pos;
                while (pos < text.Length && Uri.IsHexDigit(text[pos])) pos++;
                if (pos == hexStart) throw new FormatException("Bad hex number at " + start);
                return long.Parse(text.Substring(hexStart, pos - hexStart), NumberStyles.HexNumber);
            }
            while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.')) pos++;
            if (pos > start) return decimal.Parse(text.Substring(start, pos - start), CultureInfo.InvariantCulture);
            throw new FormatException("Operand expected at " + start);
        }

        private bool Accept(char c)
        {
            SkipSpaces();
            if (pos < text.Length && text[pos] == c) { pos++; return true; }
            return false;
        }

        private void SkipSpaces()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
        }
    }
}
