// Stand-in for Android.Content.PM (Mono.Android): the configuration-change flags of [Activity].
using System;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Locale = 4, Orientation = 128, ScreenSize = 1024 }
}

namespace Android.App
{
    /// <summary> Stand-in for Android.App.ActivityAttribute: what the manifest would say of an activity. </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }
}

namespace Android.Content.PM
{
    /// <summary> The device's features: this host has Bluetooth LE. </summary>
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

        /// <summary> No activity answers a request here (the Bluetooth-enable request among them). </summary>
        public virtual void StartActivityForResult(Android.Content.Intent intent, int requestCode) { }
    }
}
