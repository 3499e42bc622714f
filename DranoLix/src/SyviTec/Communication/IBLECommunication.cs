/*
 * Adds a device scan step to the general communication contract for BLE links.
 */
namespace SyviTec.Communication
{
    public interface IBLECommunication : ICommunication
    {
        void Scan();
    }
}
