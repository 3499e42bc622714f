// Stand-in for Android.Bluetooth.BluetoothManager, BluetoothAdapter and BluetoothDevice (Mono.Android).
// The radio's only peer is the stand-in dongle (DongleStandIn), which a scan reports until it is stopped.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Bluetooth.LE;

namespace Android.Bluetooth
{
    public class BluetoothManager : Java.Lang.Object
    {
        internal static readonly BluetoothManager Instance = new BluetoothManager();

        public BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;

        public ProfileState GetConnectionState(BluetoothDevice device, ProfileType profile) =>
            profile == ProfileType.Gatt && device?.Gatt != null ? device.Gatt.State : ProfileState.Disconnected;

        public IList<BluetoothDevice> GetConnectedDevices(ProfileType profile) =>
            BluetoothAdapter.DefaultAdapter.KnownDevices().Where(d => GetConnectionState(d, profile) == ProfileState.Connected).ToList();
    }

    public class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

        public interface ILeScanCallback
        {
            void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord);
        }

        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        private readonly Dictionary<string, BluetoothDevice> devices = new Dictionary<string, BluetoothDevice>();
        private readonly List<ILeScanCallback> scans = new List<ILeScanCallback>();

        public bool IsEnabled { get; private set; } = true;

        public bool Enable() { IsEnabled = true; return true; }

        /// <summary> The radio going off: scans stop and every open GATT link drops (its callback hears the disconnect). </summary>
        public bool Disable()
        {
            IsEnabled = false;
            lock (scans) { scans.Clear(); }
            foreach (BluetoothDevice device in KnownDevices()) { device.Gatt?.Disconnect(); }
            return true;
        }

        public BluetoothLeScanner BluetoothLeScanner => IsEnabled ? new BluetoothLeScanner() : null;

        public ICollection<BluetoothDevice> BondedDevices => new List<BluetoothDevice>();

        /// <summary> The device object for an address; the dongle's own when the address is the dongle's. </summary>
        public BluetoothDevice GetRemoteDevice(string address)
        {
            lock (devices)
            {
                if (!devices.TryGetValue(address, out BluetoothDevice device))
                {
                    DongleStandIn dongle = DongleStandIn.Current;
                    devices[address] = device = new BluetoothDevice(address, dongle != null && dongle.Address == address ? dongle : null);
                }
                return device;
            }
        }

        internal List<BluetoothDevice> KnownDevices() { lock (devices) { return devices.Values.ToList(); } }

        /// <summary> Reports the dongle's advertisement at once and then every 100 ms on a background thread until StopLeScan. </summary>
        public bool StartLeScan(ILeScanCallback callback)
        {
            if (!IsEnabled) { return false; }
            lock (scans) { scans.Add(callback); }
            new Thread(() =>
            {
                while (true)
                {
                    lock (scans) { if (!scans.Contains(callback)) { return; } }
                    DongleStandIn dongle = DongleStandIn.Current;
                    if (dongle != null) { callback.OnLeScan(GetRemoteDevice(dongle.Address), dongle.Rssi, new byte[0]); }
                    Thread.Sleep(100);
                }
            }) { IsBackground = true, Name = "LeScan" }.Start();
            return true;
        }

        public void StopLeScan(ILeScanCallback callback)
        {
            lock (scans) { scans.Remove(callback); }
        }
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        private readonly DongleStandIn dongle;

        internal BluetoothDevice(string address, DongleStandIn dongle)
        {
            Address = address;
            this.dongle = dongle;
        }

        public string Address { get; }

        public string Name => dongle?.Name;

        internal BluetoothGatt Gatt { get; private set; }

        /// <summary> Opens a GATT client; the connection state arrives through the callback. </summary>
        public BluetoothGatt ConnectGatt(Android.Content.Context context, bool autoConnect, BluetoothGattCallback callback)
        {
            Gatt = new BluetoothGatt(this, dongle, callback);
            Gatt.Connect();
            return Gatt;
        }
    }
}

namespace Android.Bluetooth.LE
{
    // Stand-in for Android.Bluetooth.LE (Mono.Android): the scanner and scan-callback types.
    public class BluetoothLeScanner : Java.Lang.Object
    {
    }

    public enum ScanCallbackType
    {
        AllMatches = 1,
        FirstMatch = 2,
        MatchLost = 4,
    }

    public class ScanResult : Java.Lang.Object
    {
        public ScanResult(BluetoothDevice device, int rssi)
        {
            Device = device;
            Rssi = rssi;
        }

        public BluetoothDevice Device { get; }

        public int Rssi { get; }
    }

    public abstract class ScanCallback : Java.Lang.Object
    {
        public virtual void OnScanResult(ScanCallbackType callbackType, ScanResult result) { }
    }
}
