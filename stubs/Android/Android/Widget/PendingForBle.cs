// TEMPORARY stand-ins, written only so the BLE layer (BLEWrapper, LeScanCallback) compiles before the
// UI stand-ins land; the integrator deletes this file when merging those. They stand in for
// Android.Widget.TextView/Toast, Android.Content.Intent and PM.PackageManager, Activity's
// PackageManager and StartActivityForResult, and Android.OS.Environment (Mono.Android).
namespace Android.Widget
{
    public class TextView : Java.Lang.Object
    {
        public string Text { get; set; }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        private string text;

        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast { text = text };

        public void SetText(string s) { text = s; }

        public void Show() { System.Console.WriteLine("Toast: " + text); }
    }
}

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public Intent(string action) { Action = action; }

        public string Action { get; }
    }
}

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureBluetoothLe = "android.hardware.bluetooth_le";

        public bool HasSystemFeature(string name) => name == FeatureBluetoothLe;
    }
}

namespace Android.App
{
    public partial class Activity
    {
        public Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();

        public virtual void StartActivityForResult(Android.Content.Intent intent, int requestCode) { }
    }
}

namespace Android.OS
{
    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.IO.Path.GetTempPath());
    }
}
