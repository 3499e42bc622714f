/*
 * Builds the binary frame of a control command: a function byte, a status byte, a 2-byte payload
 * length, the payload, then a 2-byte checksum taken from an MD5 digest of the bytes before it. The
 * payload setter keeps the inherited length in step with the array. GenerateBytes writes the frame
 * and appends what CalcChecksum returns. Clear resets header, payload and checksum so one instance
 * can be reused.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace tw.com.kc.data.cmd
{
    /// <summary>
    /// Ble control command.
    /// </summary>
    public class CtrlCmd : CtrlCmdHeader
    {
        /// <summary>
        /// Checksum's bytes.
        /// </summary>
        protected byte[] checksumBytes = new byte[2];

        /// <summary>
        /// MD5 crypto service provider.
        /// </summary>
        protected MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

        /// <summary>
        /// Payload content's raw value.
        /// </summary>
        protected byte[] payLoadRawVals;


        /// <summary>
        /// Payload content's raw value.
        /// </summary>
        public byte[] PayLoadRawVals
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            get { return payLoadRawVals; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                payLoadRawVals = value;
                // Only a non-null array updates length, which is the array's count cast to ushort.
                if (payLoadRawVals != null)
                    this.length = (ushort)payLoadRawVals.Length;
            }
        }


        /// <summary>
        /// The CMD's checksum.
        /// Convenient method for using.
        /// </summary>
        public ushort CheckSum
        {
            // Combines the two checksum bytes big-endian, so bytes 0x3A and 0x05 give 0x3A05,
            // which is 14853.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            get { return (ushort)((checksumBytes[0] << 8) + checksumBytes[1]); }
        }


        /// <summary>
        /// The CMD's checksum.
        /// </summary>
        public byte[] CheckSumBytes
        {
            get { return checksumBytes; }
        }


        /// <summary>
        /// Keeps only MD5 digest bytes 1 and 14 and writes them into the shared checksumBytes
        /// field. It returns that same array, so a later call overwrites what an earlier caller
        /// holds. Null input returns null.
        /// </summary>
        public virtual byte[] CalcChecksum(byte[] datas)
        {
            if (datas == null)
                return null;

            var ret = md5.ComputeHash(datas);

            if (ret.Length == 16)
                Array.Clear(checksumBytes, 0, checksumBytes.Length);

            try
            {
                checksumBytes[0] = ret[1];
                checksumBytes[1] = ret[14];
            }
            catch (Exception) { }

            return checksumBytes;
        }

        /// <summary>
        /// Generate byte datas.
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public byte[] GenerateBytes(bool IsLittleEndian = false)
        {
            byte[] ret = null;

            try
            {
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    //Function
                    writer.Write(this.FunctionCode);

                    //Status
                    writer.Write(this.Status);

                    //PayLoad
                    if (!IsLittleEndian)
                    {
                        var length_binary = System.BitConverter.GetBytes(this.length);

                        Array.Reverse(length_binary);

                        writer.Write(length_binary);
                        // The payload is cloned so the caller's array keeps its order. The whole
                        // payload is reversed, so AA BB goes out as BB AA.
                        var payLoad = (byte[])(payLoadRawVals ?? new byte[0]).Clone();
                        Array.Reverse(payLoad);
                        writer.Write(payLoad);
                    }
                    else
                    {
                        // BinaryWriter writes the ushort little-endian and writes the payload
                        // unchanged.
                        writer.Write(Length);
                        writer.Write(payLoadRawVals ?? new byte[0]);
                    }

                    //CheckSum
                    var datas = ms.ToArray();
                    // The checksum covers the bytes exactly as written, including the reversed
                    // payload, so a receiver must hash the frame before restoring the payload
                    // order.
                    var checkSum = this.CalcChecksum(datas);
                    writer.Write(checkSum);

                    // Copies the stream again so the result includes the checksum. On a
                    // little-endian machine, function 0x10, status 0 and payload AA BB give 10 00
                    // 00 02 BB AA followed by the two checksum bytes.
                    ret = ms.ToArray();
                }
            }

            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return null;
            }

            return ret;
        }

        /// <summary>
        /// Clear contents.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override void Clear()
        {
            base.Clear();

            // Setting null through the property leaves the length at the zero that base.Clear set.
            this.PayLoadRawVals = null;
            Array.Clear(checksumBytes, 0, checksumBytes.Length);
        }
    }
}
