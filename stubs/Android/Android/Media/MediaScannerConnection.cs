// Stand-in for Android.Media.MediaScannerConnection (Mono.Android): there is no media index on this host,
// so a scan request only checks the files exist.
using Android.Content;

namespace Android.Media
{
    public class MediaScannerConnection : Java.Lang.Object
    {
        public interface IOnScanCompletedListener
        {
            void OnScanCompleted(string path, Android.Net.Uri uri);
        }

        public static void ScanFile(Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
        {
            foreach (string p in paths)
            {
                callback?.OnScanCompleted(p, System.IO.File.Exists(p) ? Android.Net.Uri.Parse("file://" + p) : null);
            }
        }
    }
}
