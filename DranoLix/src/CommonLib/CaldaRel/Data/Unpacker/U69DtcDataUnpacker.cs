/*
 * DTC unpacker whose Unpack forwards the bytes to the base class's Unpack(byte[], int) with 4 as
 * the second argument.
 */
using System.IO;
using CaldaRel.Data.Unpacker;
using CaldaRel.Data;
using CaldaRel.Database;

namespace CommonLib.CaldaRel.Data.Unpacker
{
    public class U69DtcDataUnpacker : DtcDataUnpacker
    {
        /// <summary>
        /// Every constructor passes its arguments straight to the base.
        /// </summary>
        public U69DtcDataUnpacker(Stream stream, string fileName) : base(stream, fileName)
        {
        }

        public U69DtcDataUnpacker(string dtcIcmDbPath) : base(dtcIcmDbPath)
        {
        }

        public U69DtcDataUnpacker(IcmDB dtcDB) : base(dtcDB)
        {
        }

        public override bool Unpack(byte[] datas)
        {
            return Unpack(datas, 4);
        }
    }
}
