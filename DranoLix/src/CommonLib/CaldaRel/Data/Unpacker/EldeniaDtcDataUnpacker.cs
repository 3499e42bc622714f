/*
 * DTC unpacker that hands the bytes to the base class's Unpack(byte[], int) with 3 as the second
 * argument.
 */
using System.IO;
using CaldaRel.Data.Unpacker;
using CaldaRel.Data;
using CaldaRel.Database;

namespace CommonLib.CaldaRel.Data.Unpacker
{
    public class EldeniaDtcDataUnpacker : DtcDataUnpacker
    {
        public EldeniaDtcDataUnpacker(Stream stream, string fileName) : base(stream, fileName)
        {
        }

        public EldeniaDtcDataUnpacker(string dtcIcmDbPath) : base(dtcIcmDbPath)
        {
        }

        public EldeniaDtcDataUnpacker(IcmDB dtcDB) : base(dtcDB)
        {
        }

        public override bool Unpack(byte[] datas)
        {
            // U69DtcDataUnpacker makes the same base call, but passes 4.
            return Unpack(datas, 3);
        }
    }
}
