/*
 * Groups a CanType, a Head, an InsertByte, an AddSpase value and three bytes. The constructor
 * copies each argument into the field of the same name, in declaration order.
 */
namespace CaldaRel
{
    public struct CanMessageSet
    {
        public CanType canType;

        public Head head;

        public InsertByte insertByte;

        public AddSpase addSpase;

        public byte bs;

        public byte st;

        public byte tSubID;

        public CanMessageSet(CanType canType, Head head, InsertByte insertByte,
            AddSpase addSpase, byte bs, byte st, byte tSubID)
        {
            this.canType = canType;
            this.head = head;
            this.insertByte = insertByte;
            this.addSpase = addSpase;
            this.bs = bs;
            this.st = st;
            this.tSubID = tSubID;
        }
    }
}
