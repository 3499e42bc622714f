// Stand-in for java.util.Locale (Mono.Android Java.Util): the host's current culture.
using System.Globalization;

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        private readonly CultureInfo culture;

        private Locale(CultureInfo culture) { this.culture = culture; }

        public static Locale Default => new Locale(CultureInfo.CurrentCulture);

        public string Country => culture.Name.Contains('-') ? new RegionInfo(culture.Name).TwoLetterISORegionName : "";

        public string ISO3Country => culture.Name.Contains('-') ? new RegionInfo(culture.Name).ThreeLetterISORegionName : "";

        /// <summary>
        /// Gives the whole culture name with its region, unlike Java's language-only name.
        /// </summary>
        public string DisplayLanguage => culture.DisplayName;
    }
}
