using System.Text;
using Android.Text;
using Java.Lang;

namespace tw.com.icm.android.ui.custom
{
    /// <summary>
    /// Input filter that keeps only hexadecimal digits, turned to upper case.
    /// </summary>
    public class HexInputFilter : Object, IInputFilter
    {
        /// <summary>
        /// Returns null to accept the input as typed, or the filtered text to put in its place.
        /// </summary>
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            string input = source.ToString().Substring(start, end - start);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char c in input)
            {
                if (System.Uri.IsHexDigit(c))
                {
                    sb.Append(char.ToUpperInvariant(c));
                }
            }
            if (sb.ToString() == input)
            {
                return null;
            }
            return new String(sb.ToString());
        }
    }
}
