/*
 * Pairs a baud rate with an on/off flag, both set by the constructor.
 */
namespace CaldaRel
{
    public struct BaudSet
    {
        public uint baudRate;

        public bool autoBaudOn;

        public BaudSet(uint baudRate, bool autoBaudOn)
        {
            this.baudRate = baudRate;
            this.autoBaudOn = autoBaudOn;
        }
    }
}
