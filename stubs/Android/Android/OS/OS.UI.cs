// Stand-in for Android.OS.Build and Android.OS.Process (Mono.Android): this host as the device; killing
// the own process ends the program.
namespace Android.OS
{
    public static class Build
    {
        public static string Manufacturer => "Host";

        public static string Model => System.Environment.MachineName;

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Lollipop;
        }
    }

    public enum BuildVersionCodes { Kitkat = 19, Lollipop = 21 }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        public static void KillProcess(int pid)
        {
            if (pid == MyPid()) System.Environment.Exit(0);
            System.Diagnostics.Process.GetProcessById(pid).Kill();
        }
    }
}

namespace Java.Lang
{
    public static class JavaSystem
    {
        public static void Exit(int status) { System.Environment.Exit(status); }
    }
}
