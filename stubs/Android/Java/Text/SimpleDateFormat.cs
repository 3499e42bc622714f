// Stand-in for java.text.SimpleDateFormat (Mono.Android Java.Text): formats a Date with a Java date pattern.
namespace Java.Text
{
    public class SimpleDateFormat : Java.Lang.Object
    {
        private readonly string pattern;

        public SimpleDateFormat(string pattern)
        {
            // Java's milliseconds "SSS" is .NET's "fff"; the other letters this code uses mean the same.
            this.pattern = pattern.Replace("SSS", "fff");
        }

        public string Format(Java.Util.Date date) =>
            date.ToLocalDateTime().ToString(pattern, System.Globalization.CultureInfo.InvariantCulture);
    }
}
