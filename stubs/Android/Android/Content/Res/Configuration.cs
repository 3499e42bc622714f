// Stand-in for Android.Content.Res.Configuration (Mono.Android): the locale is the host's default one.
namespace Android.Content.Res
{
    public partial class Resources
    {
        public Configuration Configuration { get; } = new Configuration();
    }

    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale => Java.Util.Locale.Default;
    }
}
