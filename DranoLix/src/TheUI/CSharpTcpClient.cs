/*
 * Keeps one TCP connection with a binary reader and writer over its network stream, and converts
 * numbers to and from big-endian (network order) bytes. The constructor connects at once. Connect
 * first tears down any earlier socket through CloseAll, which disposes the reader, writer, stream
 * and client and clears the success flag. The static converters and the numeric Write overloads
 * use the same byte reversal. ReadString expects a 4-byte big-endian length followed by that many
 * bytes, which it decodes as UTF-8.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace TheUI
{
    public class CSharpTcpClient
    {
        TcpClient client = null;
        NetworkStream stream;
        BinaryReader br = null;
        BinaryWriter bw = null;
        string _server;
        int _port;
        /// <summary>
        /// Set only by a successful Connect and cleared by CloseAll, so Connected reports the last
        /// attempt, not the live socket state.
        /// </summary>
        bool IsConnectionSuccessful = false;
        public bool Exists { 
            get {
                return client != null;
            }
        }

        int millisecondsTimeout = 5000;

        public CSharpTcpClient(string server, int port)
        {
            this._server = server;
            this._port = port;
            this.Connect ();
        }

        /// <summary>
        /// Leaves _server null and _port 0, so the TcpClient constructor throws, Connect catches
        /// it, and the object stays unconnected with Exists false.
        /// </summary>
        public CSharpTcpClient()
        {
            this.Connect ();
        }

        public void CloseAll() {
            if (br != null) {
                br.Close ();
            }
            br = null;

            if (bw != null) {
                bw.Close ();
            }
            bw = null;

            if (stream != null) {
                stream.Close ();
            }
            stream = null;

            if (client != null) {
                client.Close ();
            }
            client = null;

            IsConnectionSuccessful = false;
        }

        public bool Connected {
            get
            {
                return IsConnectionSuccessful;
            }
        }

        /// <summary>
        /// Returns true once the socket and both wrappers exist. Any exception during connection is
        /// swallowed, everything opened so far is closed, and false is returned.
        /// </summary>
        public bool Connect()
        {
            try
            {

                if (client != null) {
                    CloseAll ();
                }

                client = new TcpClient(_server, _port);
                stream = client.GetStream();
                br = new BinaryReader(stream);
                bw = new BinaryWriter(stream);

                IsConnectionSuccessful = true;
            }
            catch
            {
                CloseAll();
                IsConnectionSuccessful = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Example: 1 becomes 00 00 00 01. On a little-endian machine GetBytes gives 01 00 00 00,
        /// and the reverse puts the most significant byte first.
        /// </summary>
        public static byte[] ToBytes(int value)
        {
            byte[] ary = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(ary);
            return ary;
        }

        /// <summary>
        /// Reverses the caller's array in place before reading, so the same array must not be
        /// decoded twice. It needs at least 4 bytes, otherwise ToInt32 throws.
        /// </summary>
        public static int ToInt(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return BitConverter.ToInt32(bytes, 0);
        }

        public static byte[] ToBytes(long value)
        {
            byte[] ary = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(ary);
            return ary;
        }

        public static long ToLong(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return BitConverter.ToInt64(bytes, 0);
        }

        public static byte[] ToBytes(short value)
        {
            byte[] ary = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(ary);
            return ary;
        }

        public static short ToShort(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return BitConverter.ToInt16(bytes, 0);
        }

        public static byte[] ToBytes(float value)
        {
            byte[] ary = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(ary);
            return ary;
        }

        public static float ToFloat(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return BitConverter.ToSingle(bytes, 0);
        }

        public static byte[] ToBytes(double value)
        {
            byte[] ary = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(ary);
            return ary;
        }

        public static double ToDouble(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return BitConverter.ToDouble(bytes, 0);
        }

        public static byte[] ToBytes(string value)
        {
            return System.Text.Encoding.Default.GetBytes(value);
        }

        public static string ToString(byte[] bytes)
        {
            return System.Text.Encoding.Default.GetString(bytes);
        }

        public void Write(int value)
        {
            byte[] ary = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(ary);
            bw.Write(ary);
        }

        public void Write(long value)
        {
            byte[] ary = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(ary);
            bw.Write(ary);
        }

        public void Write(short value)
        {
            byte[] ary = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(ary);
            bw.Write(ary);
        }

        public void Write(float value)
        {
            byte[] ary = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(ary);
            bw.Write(ary);
        }

        public void Write(double value)
        {
            byte[] ary = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(ary);
            bw.Write(ary);
        }

        public void Write(string value)
        {
            bw.Write(System.Text.Encoding.Default.GetBytes(value));
        }

        /// <summary>
        /// Does nothing when there is no writer or the socket reports itself disconnected, and
        /// flushes so the bytes go out at once.
        /// </summary>
        public void Write(byte[] bytes)
        {
            if (bw != null && client.Connected)
            {
                bw.Write(bytes);
                bw.Flush();
            }
        }

        public void Write(byte[] bytes, int index, int count)
        {
            bw.Write(bytes, index, count);
            bw.Flush();
        }

        /// <summary>
        /// Returns 0 when there is no reader. If the stream ends before 4 bytes arrive, the short
        /// array makes ToInt throw.
        /// </summary>
        public int ReadInt()
        {
            if (br == null)
            {
                return 0;
            }
            byte[] ary = br.ReadBytes(4);
            return CSharpTcpClient.ToInt(ary);
        }
        /// <summary>
        /// Returns null when there is no reader. Otherwise it reads the length prefix, then pulls
        /// the body in chunks until that many bytes have arrived.
        /// </summary>
        public string ReadString()
        {
            if (br == null)
            {
                return null;
            }
            byte[] ary = br.ReadBytes(4);
            int length = CSharpTcpClient.ToInt(ary);
            // A negative prefix cannot be a length, so it is rejected before any buffer is sized
            // from it.
            if (length < 0)
            {
                throw new InvalidDataException("Invalid string length: " + length);
            }
            using (MemoryStream ms = new MemoryStream())
            {
                // Example: length 10000 gives an 8192-byte chunk, filled as 8192 then 1808 bytes.
                // Length 0 gives an empty chunk, the loop never runs, and the result is the empty
                // string.
                byte[] chunk = new byte[Math.Min(length, 8192)];
                int remaining = length;
                while (remaining > 0)
                {
                    int read = br.Read(chunk, 0, Math.Min(remaining, chunk.Length));
                    // Read returns 0 at end of stream; breaking here returns the bytes received so
                    // far instead of looping forever.
                    if (read <= 0)
                    {
                        break;
                    }
                    ms.Write(chunk, 0, read);
                    remaining -= read;
                }
                return System.Text.Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
}
