namespace CaldaRel.Data.Unpacker
{
    /// <summary>
    /// One field of a pattern-code string: where it sits in the reply and how it is decoded.
    /// </summary>
    public class Patterncode
    {
        public int BytePos;
        public int BitPos;
        public int MinByteLength;
        public int MaxByteLength;
        public int BitLength;
        public int BitMask;
        public bool Condensed;
        public AsamBaseDataType DataType;
        public AsamEncodingType EncodingType;
        public ByteOrder ByteOrder;
        public AsamDiagCodedType LengthType;
        public string ContactStringBefore = "";
        public string ContactStringAfter = "";
    }
}
