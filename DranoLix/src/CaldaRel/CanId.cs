/*
 * Holds two identifiers; the constructor takes recId before sendId.
 */
namespace CaldaRel
{
    public class CanId
    {
        public uint sendId;

        public uint recId;

        public CanId(uint recId, uint sendId)
        {
            this.sendId = sendId;
            this.recId = recId;
        }
    }
}
