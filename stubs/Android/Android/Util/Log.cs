// Stand-in for Android.Util.Log (Mono.Android): writes to standard error when ANDROID_LOG is set.
namespace Android.Util
{
    public static class Log
    {
        private static readonly bool enabled = System.Environment.GetEnvironmentVariable("ANDROID_LOG") != null;

        private static int Write(string level, string tag, string msg)
        {
            if (enabled) { System.Console.Error.WriteLine(level + "/" + tag + ": " + msg); }
            // Always 0, where Android returns the number of bytes written.
            return 0;
        }

        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Debug(string tag, string format, params object[] args) => Write("D", tag, string.Format(format, args));

        public static int Info(string tag, string msg) => Write("I", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);
    }
}
