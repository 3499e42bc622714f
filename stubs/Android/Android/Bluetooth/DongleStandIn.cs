// Stand-in for the diagnostic dongle (VDI) on the far side of the Bluetooth link. It exposes the
// services of the app's protocol and answers each write from the table in its device file
// (format: README, "Stand-ins"), keeps its memory (f600) and composes live data (f100) for any list of the
// ids it has rows for. It computes nothing about a vehicle: the replies are the run's input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Java.Util;

namespace Android.Bluetooth
{
    public class DongleStandIn
    {
        internal static readonly UUID CccdUuid = UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");
        internal static int NotifyLatencyMillis = 15;
        private static string deviceFile = System.Environment.GetEnvironmentVariable("DRANOLIX_DEVICE_FILE");
        private static DongleStandIn current;

        /// <summary> The device file the radio's dongle is loaded from; the host or a test sets it at start. </summary>
        public static string DeviceFile
        {
            get { return deviceFile; }
            set { lock (typeof(DongleStandIn)) { deviceFile = value; current = null; } }
        }

        internal static DongleStandIn Current
        {
            get { lock (typeof(DongleStandIn)) { return current ??= deviceFile == null ? null : new DongleStandIn(deviceFile); } }
        }

        public string Name { get; private set; }

        public string Address { get; private set; }

        public int Rssi { get; private set; } = -60;

        internal List<BluetoothGattService> Services { get; } = new List<BluetoothGattService>();

        private readonly Dictionary<int, string> deviceInformation = new Dictionary<int, string>();
        private readonly Dictionary<(int service, string request), List<byte[]>> table = new Dictionary<(int, string), List<byte[]>>();

        // DataLink (fa00) framing: the packets of the app's payload and the reply waiting to be read.
        private int writeBlocks;
        private List<byte> writePayload;
        private List<byte[]> readBlocks;

        // Live data (f100): the last answered request's replies repeat until the app writes FF FF.
        private List<byte[]> stream;

        // Device memory (f600): the 4-byte values written since power-on, by id; the file's "22 <id>" rows answer the others.
        private readonly Dictionary<byte, byte[]> memory = new Dictionary<byte, byte[]>();

        public DongleStandIn(string path)
        {
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Split('#')[0].Trim();
                if (line.Length == 0) { continue; }
                int arrow = line.IndexOf("->", StringComparison.Ordinal);
                string[] words = (arrow < 0 ? line : line.Substring(0, arrow)).Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries).Select(w => w.Trim()).ToArray();
                if (arrow >= 0)
                {
                    // "<service> <request hex> -> <reply hex> [| <reply hex> ...]"; a request ending in * matches any remaining bytes
                    List<byte[]> replies = line.Substring(arrow + 2).Split('|').Select(Hex).Where(r => r.Length > 0).ToList();
                    string request = words.Length > 1 ? words[1] : "";
                    table[(Convert.ToInt32(words[0], 16), Key(Hex(request.TrimEnd('*'))) + (request.EndsWith("*") ? "*" : ""))] = replies;
                }
                else if (words[0] == "name") { Name = words[1]; }
                else if (words[0] == "address") { Address = words[1].ToUpperInvariant(); }
                else if (words[0] == "rssi") { Rssi = int.Parse(words[1]); }
                else { deviceInformation[Convert.ToInt32(words[0], 16)] = words.Length > 1 ? words[1] : ""; }
            }
            if (Name == null || Address == null) { throw new InvalidDataException(path + ": a device file needs 'name' and 'address' lines"); }

            BluetoothGattService info = new BluetoothGattService(Base16(0x180A));
            foreach (int code in new[] { 0x2A25, 0x2A26, 0x2A27, 0x2A28, 0x2A29 })
            {
                info.AddCharacteristic(new BluetoothGattCharacteristic(Base16(code), GattProperty.Read, GattPermission.Read));
            }
            Services.Add(info);
            foreach (int service in new[] { 0xf000, 0xf100, 0xf200, 0xf300, 0xf400, 0xf500, 0xf600, 0xf800, 0xfa00, 0xfb00 })
            {
                Services.Add(Service(service, (service + 1, GattProperty.Write | GattProperty.WriteNoResponse), (service + 2, GattProperty.Notify)));
            }
            Services.Add(Service(0xf700, (0xf701, GattProperty.Read | GattProperty.Notify), (0xf702, GattProperty.WriteNoResponse)));
            Services.Add(Service(0xf900, (0xf901, GattProperty.Notify)));
        }

        private static UUID Base16(int code) => UUID.FromString(string.Format("0000{0:x4}-0000-1000-8000-00805f9b34fb", code));

        private static UUID Vendor(int code) => UUID.FromString(string.Format("6274{0:x4}-506f-7765-7265-64627949434d", code));

        private static byte[] Hex(string text)
        {
            string digits = new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
            return Enumerable.Range(0, digits.Length / 2).Select(i => Convert.ToByte(digits.Substring(i * 2, 2), 16)).ToArray();
        }

        private static string Key(byte[] bytes) => BitConverter.ToString(bytes);

        /// <summary> The replies to a request: its own row, else a row whose request ends in * and begins it; null for none. </summary>
        private List<byte[]> Replies(int service, byte[] value)
        {
            string key = Key(value);
            return table.TryGetValue((service, key), out var replies) ? replies
                : table.FirstOrDefault(e => e.Key.service == service && e.Key.request.EndsWith("*") && key.StartsWith(e.Key.request.TrimEnd('*'))).Value;
        }

        private static BluetoothGattService Service(int code, params (int code, GattProperty props)[] characteristics)
        {
            BluetoothGattService service = new BluetoothGattService(Vendor(code));
            foreach ((int c, GattProperty props) in characteristics)
            {
                var ch = new BluetoothGattCharacteristic(Vendor(c), props, (props & GattProperty.Read) != 0 ? GattPermission.Read | GattPermission.Write : GattPermission.Write);
                if ((props & GattProperty.Notify) != 0) { ch.AddDescriptor(new BluetoothGattDescriptor(CccdUuid, GattDescriptorPermission.Read | GattDescriptorPermission.Write)); }
                service.AddCharacteristic(ch);
            }
            return service;
        }

        internal BluetoothGattCharacteristic Characteristic(UUID uuid) =>
            Services.SelectMany(s => s.Characteristics).FirstOrDefault(c => c.Uuid.Equals(uuid));

        /// <summary> A new link: notifications are off and no DataLink transfer is under way. </summary>
        internal void Connected()
        {
            lock (this)
            {
                foreach (BluetoothGattDescriptor d in Services.SelectMany(s => s.Characteristics).SelectMany(c => c.Descriptors)) { d.SetValue(null); }
                writeBlocks = 0;
                writePayload = null;
                readBlocks = null;
                stream = null;
            }
        }

        /// <summary> The value of a readable characteristic: Device Information text from the file. </summary>
        internal byte[] Read(UUID uuid)
        {
            int code = (int)((uuid.MostSignificantBits >> 32) & 0xFFFF);
            return deviceInformation.TryGetValue(code, out string text) ? Encoding.UTF8.GetBytes(text) : null;
        }

        /// <summary> The notifications (characteristic, value) that answer a write, in order. </summary>
        internal List<(UUID, byte[])> Write(UUID uuid, byte[] value)
        {
            int code = (int)((uuid.MostSignificantBits >> 32) & 0xFFFF);
            int service = code & 0xFF00;
            UUID notify = Vendor(service == 0xf700 ? 0xf701 : service == 0xf900 ? 0xf901 : service + 2);
            List<byte[]> replies;
            lock (this)
            {
                replies = service == 0xfa00 ? DataLink(value) : service == 0xf600 ? Memory(value) ?? Replies(service, value)
                    : Replies(service, value) ?? (service == 0xf100 ? LiveData(value) : null);
                replies ??= new List<byte[]>();
                if (service == 0xf100 && (replies.Count > 0 || Key(value) == "FF-FF")) { stream = replies.Count > 0 && Key(value) != "FF-FF" ? replies : null; }
            }
            Android.Util.Log.Debug("DongleStandIn", service.ToString("x4") + " <- " + Key(value) + " -> " + string.Join(" | ", replies.Select(Key)));
            return replies.Select(r => (notify, r)).ToList();
        }

        /// <summary> Device memory: 3B <id> <4 bytes> stores the value -> 7B; 22 <id> of a written id -> 62 <stored value>; else null (the table answers). </summary>
        private List<byte[]> Memory(byte[] value)
        {
            if (value.Length == 6 && value[0] == 0x3B)
            {
                memory[value[1]] = value.Skip(2).ToArray();
                return new List<byte[]> { new byte[] { 0x7B } };
            }
            return value.Length == 2 && value[0] == 0x22 && memory.TryGetValue(value[1], out byte[] stored) ? new List<byte[]> { new byte[] { 0x62 }.Concat(stored).ToArray() } : null;
        }

        /// <summary>
        /// Live data for an id list without its own row: the 32-bit mask, one bit per id, then each id's float32
        /// from its single-id row, in request order; null when an id has no such row.
        /// </summary>
        private List<byte[]> LiveData(byte[] value)
        {
            int n = value.Length / 2;
            if (n == 0 || value.Length % 2 != 0) { return null; }
            uint mask = (uint)((1L << n) - 1);
            var reply = new List<byte> { (byte)(mask >> 24), (byte)(mask >> 16), (byte)(mask >> 8), (byte)mask };
            for (int i = 0; i < n; i++)
            {
                if (!table.TryGetValue((0xf100, Key(value.Skip(i * 2).Take(2).ToArray())), out var single) || single.Count != 1 || single[0].Length != 8) { return null; }
                reply.AddRange(single[0].Skip(4));
            }
            return new List<byte[]> { reply.ToArray() };
        }

        internal List<(UUID, byte[])> Stream()
        {
            lock (this) { return stream == null ? new List<(UUID, byte[])>() : stream.Select(r => (Vendor(0xf102), r)).ToList(); }
        }

        /// <summary>
        /// DataLink framing. App write: 90 LenH LenL N -> 91 N 01, N packets [seq][<=19 bytes] -> 93 LenH LenL N.
        /// The payload's reply (EE when the table lacks it) is then announced 90 LenH LenL M; the app asks 91 count start
        /// and gets blocks [idx][<=19 bytes]; its 93 ends the read.
        /// </summary>
        private List<byte[]> DataLink(byte[] value)
        {
            var replies = new List<byte[]>();
            if (value.Length == 4 && value[0] == 0x90)
            {
                writeBlocks = value[3];
                writePayload = new List<byte>();
                replies.Add(new byte[] { 0x91, value[3], 0x01 });
            }
            else if (value.Length == 3 && value[0] == 0x91 && readBlocks != null)
            {
                for (int i = value[2]; i < value[2] + value[1] && i <= readBlocks.Count; i++) { replies.Add(readBlocks[i - 1]); }
            }
            else if (value.Length > 0 && value[0] == 0x93)
            {
                readBlocks = null;
            }
            else if (writePayload != null && value.Length > 1 && value[0] == writePayload.Count / 19 + 1)
            {
                writePayload.AddRange(value.Skip(1));
                if (value[0] == writeBlocks)
                {
                    replies.Add(new byte[] { 0x93, (byte)(writePayload.Count >> 8), (byte)writePayload.Count, (byte)writeBlocks });
                    // A payload the table lacks gets EE, the dongle's "no answer from the vehicle".
                    List<byte[]> payloads = Replies(0xfa00, writePayload.ToArray()) ?? new List<byte[]> { new byte[] { 0xEE } };
                    if (payloads.Count > 0)
                    {
                        byte[] payload = payloads[0];
                        readBlocks = payload.Select((b, i) => (b, i)).GroupBy(x => x.i / 19)
                            .Select(g => new[] { (byte)(g.Key + 1) }.Concat(g.Select(x => x.b)).ToArray()).ToList();
                        replies.Add(new byte[] { 0x90, (byte)(payload.Length >> 8), (byte)payload.Length, (byte)readBlocks.Count });
                    }
                    writePayload = null;
                }
            }
            return replies;
        }
    }
}
