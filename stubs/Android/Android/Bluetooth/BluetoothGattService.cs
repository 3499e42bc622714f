// Stand-in for Android.Bluetooth.BluetoothGattService, BluetoothGattCharacteristic and
// BluetoothGattDescriptor (Mono.Android): the attribute tree a connected device exposes.
using System.Collections.Generic;
using Java.Util;

namespace Android.Bluetooth
{
    public class BluetoothGattService : Java.Lang.Object
    {
        private readonly List<BluetoothGattCharacteristic> characteristics = new List<BluetoothGattCharacteristic>();

        /// <summary>
        /// Takes no service type here, whereas Android's constructor also takes one (primary or
        /// secondary).
        /// </summary>
        public BluetoothGattService(UUID uuid) { Uuid = uuid; }

        public UUID Uuid { get; }

        public IList<BluetoothGattCharacteristic> Characteristics => characteristics;

        public bool AddCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            characteristic.Service = this;
            characteristics.Add(characteristic);
            return true;
        }

        public BluetoothGattCharacteristic GetCharacteristic(UUID uuid) => characteristics.Find(c => c.Uuid.Equals(uuid));
    }

    public class BluetoothGattCharacteristic : Java.Lang.Object
    {
        private readonly List<BluetoothGattDescriptor> descriptors = new List<BluetoothGattDescriptor>();
        private byte[] value;

        public BluetoothGattCharacteristic(UUID uuid, GattProperty properties, GattPermission permissions)
        {
            Uuid = uuid;
            Properties = properties;
            Permissions = permissions;
            WriteType = (properties & GattProperty.WriteNoResponse) != 0 ? GattWriteType.NoResponse : GattWriteType.Default;
        }

        public UUID Uuid { get; }

        public GattProperty Properties { get; }

        public GattPermission Permissions { get; }

        public GattWriteType WriteType { get; set; }

        public BluetoothGattService Service { get; internal set; }

        public IList<BluetoothGattDescriptor> Descriptors => descriptors;

        public bool AddDescriptor(BluetoothGattDescriptor descriptor)
        {
            descriptor.Characteristic = this;
            descriptors.Add(descriptor);
            return true;
        }

        public BluetoothGattDescriptor GetDescriptor(UUID uuid) => descriptors.Find(d => d.Uuid.Equals(uuid));

        public byte[] GetValue() { lock (this) { return value; } }

        public bool SetValue(byte[] value) { lock (this) { this.value = value; } return true; }
    }

    public class BluetoothGattDescriptor : Java.Lang.Object
    {
        private byte[] value;

        /// <summary>
        /// The permissions argument is dropped here, whereas Android keeps it and reports it
        /// through the descriptor's Permissions.
        /// </summary>
        public BluetoothGattDescriptor(UUID uuid, GattDescriptorPermission permissions) { Uuid = uuid; }

        public UUID Uuid { get; }

        public BluetoothGattCharacteristic Characteristic { get; internal set; }

        public byte[] GetValue() { lock (this) { return value; } }

        public bool SetValue(byte[] value) { lock (this) { this.value = value; } return true; }
    }

    [System.Flags]
    public enum GattDescriptorPermission
    {
        Read = 1,
        Write = 16,
    }
}
