// Stand-in for Android.Content.Context (Mono.Android), the Bluetooth part: the system's Bluetooth service.
namespace Android.Content
{
    public abstract partial class Context
    {
        public const string BluetoothService = "bluetooth";
    }
}
