// Stand-in for Android.OS.Environment (Mono.Android): external storage is the folder named by
// $ANDROID_EXTERNAL_STORAGE, else "sdcard" beside the program.
namespace Android.OS
{
    public static class Environment
    {
        public static string ExternalStoragePath =>
            System.Environment.GetEnvironmentVariable("ANDROID_EXTERNAL_STORAGE") ?? System.IO.Path.Combine(System.AppContext.BaseDirectory, "sdcard");

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(ExternalStoragePath);
    }
}
