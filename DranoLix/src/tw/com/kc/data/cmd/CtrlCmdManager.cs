/*
 * Turns a function code, a status and a payload into a framed command, and parses a received frame
 * back into a CtrlCmd. Create reuses a single CtrlCmd field and clears it before each build.
 * Unpack builds a fresh instance and returns it only when the recomputed checksum equals the
 * received one.
 */
using System;
using System.IO;
using System.Linq;
using tw.com.kc.data.cmd;

namespace tw.com.kc.data.cmd
{
    public class CtrlCmdManager
    {
        private CtrlCmd cmd = new CtrlCmd();

        public byte[] Create<T>(CtrlCmdFunction ctrlCmdFunction, T payload, int status = 0) where T : struct
        {
            // A byte payload is wrapped as a single byte. Other structs use the
            // BitConverter.GetBytes overload for their runtime type, in machine byte order. On a
            // little-endian machine the int 258 gives 02 01 00 00, which the default frame
            // reverses to 00 00 01 02.
            var binary = payload is byte b
                ? new byte[] { b }
                : (byte[])typeof(BitConverter).GetMethod("GetBytes", new Type[] { payload.GetType() }).Invoke(null, new object[] { payload });

            return Create(ctrlCmdFunction, binary, status);
        }

        public byte[] Create(CtrlCmdFunction ctrlCmdFunction, byte[] payload, int status = 0)
        {
            // A null payload yields null. The status is cast to a byte, so only its low 8 bits are
            // sent.
            if (payload == null)
                return null;

            this.cmd.Clear();
            this.cmd.Function = ctrlCmdFunction;
            this.cmd.Status = (byte)status;
            this.cmd.PayLoadRawVals = payload;
            var ret = this.cmd.GenerateBytes();

            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public virtual CtrlCmd Unpack(byte[] datas, bool IsLittleEndian = false)
        {
            if (datas == null)
                return null;


            bool checkSumEquals = false;
            CtrlCmd cmd = new CtrlCmd();
            cmd.Clear();

            try
            {
                using (var ms = new MemoryStream(datas))
                using (var reader = new BinaryReader(ms))
                {
                    //1. Function
                    var functionBytes = (CtrlCmdFunction)reader.ReadByte();

                    //2. Status
                    var status = reader.ReadByte();

                    //3. PayLoad's length
                    var payLoadLengthBytes = reader.ReadBytes(2);

                    // Default mode expects a big-endian length and a reversed payload, which
                    // undoes what GenerateBytes did.
                    if (!IsLittleEndian)
                        Array.Reverse(payLoadLengthBytes);

                    var payLoadLength = BitConverter.ToInt16(payLoadLengthBytes, 0);
                    

                    //4. PayLoad's content
                    var payLoadBytes = reader.ReadBytes(payLoadLength);

                    if (!IsLittleEndian)
                        Array.Reverse(payLoadBytes);



                    //5. CheckSum
                    var checkSumBytes = reader.ReadBytes(2);
                    var revCheckSum = (UInt16)((checkSumBytes[0] << 8) + checkSumBytes[1]);


                    //6. Calculates now checksum
                    cmd.Function = functionBytes;
                    cmd.Status = status;
                    cmd.PayLoadRawVals = payLoadBytes;
                    ms.Position = 0;

                    // Rewinds and hashes every byte except the final two. That is the frame as
                    // sent, with the payload still in wire order, which matches what the sender
                    // hashed.
                    var calBytes = reader.ReadBytes((int)ms.Length - 2);
                    var calCheckSum = cmd.CalcChecksum(calBytes);

                    var iCalCheckSum = (UInt16)((calCheckSum[0] << 8) + calCheckSum[1]);
                    checkSumEquals = (revCheckSum == iCalCheckSum);
                }
            }

            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                // Short or truncated input makes a read or an index fail, and that returns null
                // just as a checksum mismatch does.
                return null;
            }

            if (checkSumEquals)
            {
                return cmd;
            }

            return null;
        }
    }
}
