/// <summary>
/// Exposes one assignable callback field that receives a device name string.
/// </summary>
public class BleDeviceNameConfirmGetter
{
    public delegate void GetBleDeviceNameConfirmDelegate(string deviceName);
    public GetBleDeviceNameConfirmDelegate BleDeviceNameConfirmCallback;

}
