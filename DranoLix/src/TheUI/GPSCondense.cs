/*
 * Encodes a position as 20 big-endian bytes: a 2-byte tag 6001 with the 8-byte longitude, then a
 * 2-byte tag 6002 with the 8-byte latitude.
 */
using System.Linq;
using System.IO;

namespace TheUI
{
    public class GPSCondense
    {
        public static byte[] ToBytes(double longitude, double latitude) {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(CSharpTcpClient.ToBytes((short)6001));//INDEX_DTP_LONGITUDE
            bw.Write(CSharpTcpClient.ToBytes(longitude));//SIGNAL_LONGITUDE
            bw.Write(CSharpTcpClient.ToBytes((short)6002));//INDEX_DTP_LATITUDE
            bw.Write(CSharpTcpClient.ToBytes(latitude));//SIGNAL_LATITUDE

            return ms.ToArray();
        }
    }
}
