// Stand-in for Android.Bluetooth.BluetoothGatt (Mono.Android): a GATT client link to the stand-in dongle.
// Callbacks run in order on the link's own thread, as Android runs them on a binder thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Android.Bluetooth
{
    public class BluetoothGatt : Java.Lang.Object
    {
        private readonly DongleStandIn dongle;
        private readonly BluetoothGattCallback callback;
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly List<BluetoothGattService> services = new List<BluetoothGattService>();

        internal BluetoothGatt(BluetoothDevice device, DongleStandIn dongle, BluetoothGattCallback callback)
        {
            Device = device;
            this.dongle = dongle;
            this.callback = callback;
            new Thread(() =>
            {
                foreach (Action action in queue.GetConsumingEnumerable()) { action(); }
            }) { IsBackground = true, Name = "GattCallback" }.Start();
        }

        public BluetoothDevice Device { get; }

        internal ProfileState State { get; private set; } = ProfileState.Disconnected;

        public IList<BluetoothGattService> Services { get { lock (services) { return new List<BluetoothGattService>(services); } } }

        private bool Post(Action action)
        {
            if (queue.IsAddingCompleted) { return false; }
            try { queue.Add(action); return true; }
            catch (InvalidOperationException) { return false; }
        }

        /// <summary> Connects after a short link set-up; a device with no dongle behind it fails (status 133). </summary>
        public bool Connect()
        {
            State = ProfileState.Connecting;
            return Post(() =>
            {
                Thread.Sleep(50);
                if (dongle == null || !BluetoothAdapter.DefaultAdapter.IsEnabled)
                {
                    State = ProfileState.Disconnected;
                    callback.OnConnectionStateChange(this, (GattStatus)133, ProfileState.Disconnected);
                    return;
                }
                dongle.Connected();
                State = ProfileState.Connected;
                new Thread(Stream) { IsBackground = true, Name = "GattStream" }.Start();
                callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Connected);
            });
        }

        public void Disconnect()
        {
            Post(() =>
            {
                if (State == ProfileState.Disconnected) { return; }
                State = ProfileState.Disconnected;
                callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected);
            });
        }

        public void Close()
        {
            State = ProfileState.Disconnected;
            // Actions already queued still drain after CompleteAdding, so callbacks posted before
            // Close can still arrive, unlike Android, where Close stops all callbacks.
            queue.CompleteAdding();
        }

        public bool DiscoverServices()
        {
            if (State != ProfileState.Connected) { return false; }
            return Post(() =>
            {
                lock (services)
                {
                    services.Clear();
                    services.AddRange(dongle.Services);
                }
                callback.OnServicesDiscovered(this, GattStatus.Success);
            });
        }

        public bool ReadRemoteRssi() => State == ProfileState.Connected && Post(() => callback.OnReadRemoteRssi(this, dongle.Rssi, GattStatus.Success));

        public bool ReadCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            if (State != ProfileState.Connected || characteristic == null) { return false; }
            return Post(() =>
            {
                // Android's ReadCharacteristic returns false at once for a characteristic without
                // the read property, but this stub accepts it and reports ReadNotPermitted through
                // the callback.
                byte[] value = (characteristic.Properties & GattProperty.Read) != 0 ? dongle.Read(characteristic.Uuid) : null;
                if (value != null) { characteristic.SetValue(value); }
                callback.OnCharacteristicRead(this, characteristic, value != null ? GattStatus.Success : GattStatus.ReadNotPermitted);
            });
        }

        /// <summary> Sends the characteristic's value; the write is confirmed, then the dongle's replies are notified. </summary>
        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            if (State != ProfileState.Connected || characteristic == null) { return false; }
            byte[] value = (byte[])characteristic.GetValue()?.Clone();
            // Android also returns false for a characteristic without a write property and while
            // an earlier GATT operation is still pending, but this stub checks neither and queues
            // every request.
            if (value == null) { return false; }
            return Post(() =>
            {
                callback.OnCharacteristicWrite(this, characteristic, GattStatus.Success);
                foreach ((Java.Util.UUID uuid, byte[] reply) in dongle.Write(characteristic.Uuid, value))
                {
                    // One connection interval passes before the peripheral's notification arrives.
                    Thread.Sleep(DongleStandIn.NotifyLatencyMillis);
                    Notify(uuid, reply);
                }
            });
        }

        private void Notify(Java.Util.UUID uuid, byte[] value)
        {
            BluetoothGattCharacteristic notifyCh = dongle.Characteristic(uuid);
            if (notifyCh == null || State != ProfileState.Connected || !IsNotifying(notifyCh)) { return; }
            notifyCh.SetValue(value);
            callback.OnCharacteristicChanged(this, notifyCh);
        }

        /// <summary> While connected, the dongle's live-data stream is notified every 100 ms. </summary>
        private void Stream()
        {
            while (State == ProfileState.Connected && !queue.IsAddingCompleted)
            {
                Thread.Sleep(100);
                foreach ((Java.Util.UUID uuid, byte[] value) in dongle.Stream()) { Post(() => Notify(uuid, value)); }
            }
        }

        public bool WriteDescriptor(BluetoothGattDescriptor descriptor)
        {
            if (State != ProfileState.Connected || descriptor == null) { return false; }
            return Post(() => callback.OnDescriptorWrite(this, descriptor, GattStatus.Success));
        }

        private readonly HashSet<BluetoothGattCharacteristic> notifying = new HashSet<BluetoothGattCharacteristic>();

        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
        {
            lock (notifying) { if (enable) { notifying.Add(characteristic); } else { notifying.Remove(characteristic); } }
            return true;
        }

        /// <summary> Notifications reach the app once it asked for them and wrote the CCCD. </summary>
        private bool IsNotifying(BluetoothGattCharacteristic characteristic)
        {
            lock (notifying) { if (!notifying.Contains(characteristic)) { return false; } }
            byte[] cccd = characteristic.GetDescriptor(DongleStandIn.CccdUuid)?.GetValue();
            return cccd != null && cccd.Length > 0 && (cccd[0] & 0x03) != 0;
        }

        // Android's hidden BluetoothGatt.refresh(), reached by reflection: clears the cached services.
        private bool refresh()
        {
            lock (services) { services.Clear(); }
            return true;
        }
    }
}
