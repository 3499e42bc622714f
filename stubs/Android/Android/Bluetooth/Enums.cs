// Stand-in for the Android.Bluetooth enums (Mono.Android): GATT status, profile states and types,
// characteristic properties, permissions and write types, with Android's values.
using System;

namespace Android.Bluetooth
{
    public enum GattStatus
    {
        Success = 0,
        ReadNotPermitted = 2,
        WriteNotPermitted = 3,
        InsufficientAuthentication = 5,
        RequestNotSupported = 6,
        InvalidOffset = 7,
        InvalidAttributeLength = 13,
        InsufficientEncryption = 15,
        ConnectionCongested = 143,
        Failure = 257,
    }

    public enum ProfileState
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3,
    }

    public enum ProfileType
    {
        Headset = 1,
        A2dp = 2,
        Health = 3,
        Gatt = 7,
        GattServer = 8,
        Sap = 10,
    }

    [Flags]
    public enum GattProperty
    {
        Broadcast = 1,
        Read = 2,
        WriteNoResponse = 4,
        Write = 8,
        Notify = 16,
        Indicate = 32,
        SignedWrite = 64,
        ExtendedProps = 128,
    }

    /// <summary>
    /// Only Read and Write are defined here, whereas Android also defines encrypted and
    /// authenticated read and write permissions.
    /// </summary>
    [Flags]
    public enum GattPermission
    {
        Read = 1,
        Write = 16,
    }

    public enum GattWriteType
    {
        NoResponse = 1,
        Default = 2,
        Signed = 4,
    }
}
