/*
 * Serialises seven text fields in fixed order, each as a one-byte length followed by its bytes,
 * and ends with the ECU id as 4 big-endian bytes.
 */
using System.IO;
using System.Linq;

namespace TheUI
{
    public class InfoDataCondense
    {
        public static byte[] ToBytes(string InterfaceSN, string FW_Version, string SW_Version, string Brand, string VehicleId, string VehicleName, string ModCode, int EcuID)
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);

            int len = 0;
            // The prefix counts UTF-8 bytes, and BinaryWriter's default UTF-8 encoding writes the
            // char array, so prefix and body agree. A null or empty string writes only a 0 byte.
            // Example: "AB" gives 02 41 42.
            len = (InterfaceSN == null)?0: System.Text.Encoding.UTF8.GetBytes (InterfaceSN).Length;
            // The cast keeps only the low 8 bits, so a 300-byte string gets the prefix 44 while
            // all 300 bytes still follow.
            bw.Write ((byte)(len));
            if (len > 0)
                bw.Write (InterfaceSN.ToArray ());

            len = (FW_Version == null)?0: System.Text.Encoding.UTF8.GetBytes (FW_Version).Length;
            bw.Write ((byte)(len));
            if (len > 0)
                bw.Write (FW_Version.ToArray ());

            len = (SW_Version == null)?0: System.Text.Encoding.UTF8.GetBytes (SW_Version).Length;
            bw.Write ((byte)(len));
            if (len > 0)
                bw.Write (SW_Version.ToArray ());

            len = (Brand == null)?0: System.Text.Encoding.UTF8.GetBytes (Brand).Length;
            bw.Write ((byte)(len));
            if (len > 0)
                bw.Write (Brand.ToArray ());

            len = (VehicleId == null)?0: System.Text.Encoding.UTF8.GetBytes (VehicleId).Length;
            bw.Write ((byte)(len));
            if (len > 0)
                bw.Write (VehicleId.ToArray ());

            len = (VehicleName == null)?0: System.Text.Encoding.UTF8.GetBytes (VehicleName).Length;
            bw.Write ((byte)(len));
            if (len > 0)
                bw.Write (VehicleName.ToArray ());

            len = (ModCode == null)?0: System.Text.Encoding.UTF8.GetBytes (ModCode).Length;
            bw.Write ((byte)(len));
            if (len > 0)
                bw.Write (ModCode.ToArray ());

            bw.Write (CSharpTcpClient.ToBytes(EcuID));


            return ms.ToArray();
        }
    }
}
