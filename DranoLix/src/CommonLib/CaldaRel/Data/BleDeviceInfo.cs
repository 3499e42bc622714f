/*
 * Holds the dongle's device-information strings. Clear returns every field to null rather than
 * empty, so a null field also means the value was not read since the last clear.
 */
namespace CommonLib.CaldaRel.Data
{
    /// <summary>
    /// The dongle's Device Information values as BLEWrapper reads them after connecting.
    /// </summary>
    public class BleDeviceInfo
    {
        public string SerialNumber;
        public string FirmwareRevision;
        public string SoftwareRevision;
        public string DatabaseRevision;
        public string HardwareRevision;
        public string Manufacturer;
        public string DeviceName;

        public void Clear()
        {
            SerialNumber = null;
            FirmwareRevision = null;
            SoftwareRevision = null;
            DatabaseRevision = null;
            HardwareRevision = null;
            Manufacturer = null;
            DeviceName = null;
        }
    }
}
