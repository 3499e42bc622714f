// Stand-in for the UI side of Android.Content.Context (Mono.Android): resources, assets, system services,
// starting activities, shared preferences.
using System;
using Android.Content.Res;

namespace Android.Content
{
    public abstract partial class Context
    {
        public const string InputMethodService = "input_method";
        public const string LocationService = "location";

        public const string WindowService = "window";

        private static readonly Resources resources = new Resources();
        private static readonly AssetManager assets = new AssetManager();

        public virtual Resources Resources => resources;

        public virtual AssetManager Assets => assets;

        /// <summary> The package name; the host may set it from the manifest. </summary>
        public static string Package { get; set; } = "dranolix.app";

        public virtual string PackageName => Package;

        public string GetString(int resId) => Resources.GetString(resId);

        /// <summary>
        /// Only these four names give a service here, and any other name gives null, whereas
        /// Android serves many more system services.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) => name == InputMethodService ? new Android.Views.InputMethods.InputMethodManager()
            : name == WindowService ? new Android.Views.WindowManager()
            : name == BluetoothService ? Android.Bluetooth.BluetoothManager.Instance
            : name == LocationService ? new Android.Locations.LocationManager() : (Java.Lang.Object)null;

        public virtual void StartActivity(Intent intent) { Android.App.Activity.Start(intent); }

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);
    }

    public enum FileCreationMode { Private = 0 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(Context packageContext, Type type) { ComponentType = type; }

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public Type ComponentType { get; }

        public string Action { get; }

        public Android.Net.Uri Data { get; }
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing and returns true here, whereas Android asks the input method to hide the
        /// soft keyboard.
        /// </summary>
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, int flags) => true;
    }
}

namespace Android.OS
{
    public interface IBinder { }
}
