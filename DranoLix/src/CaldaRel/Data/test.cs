/*
 * The constructor makes a BinaryWriter over a new MemoryStream and a six-byte array, and writes
 * nothing.
 */
using System.IO;
using System.Security.Cryptography;
using CaldaRel.Data;


namespace CaldaRel.Data
{
    public class test
    {
        public test()
        {
            BinaryWriter stream = new BinaryWriter(new MemoryStream());
            var b = (new byte[] { 0x00, 0x64, 0x00, 0x00, 0x03, 0xE7 });
    
        }
    }
}
