/*
 * Reads a demo recording into a list of timestamped groups of PID samples. Both constructors end
 * by calling Unpack, so Values is filled as soon as the object exists. The big-endian layout
 * repeats a group made of a length byte and a float timestamp, followed by (length - 4) / 6 pairs
 * of a 16-bit PID and a float value. Known PIDs get a display name, a unit and a decimal count.
 */
using System.Collections.Generic;
using System.IO;
using CaldaRel.Data;

namespace CommonLib.CaldaRel.Database
{
    public class DemoBinUnpacker
    {
        private Stream mStream;
        private byte[] mDatas;
        protected List<DmDataGroup> dmList = new List<DmDataGroup>();

        public DemoBinUnpacker(Stream stream)
        {
            mStream = stream;
            // Disposing the StreamReader also disposes the passed stream, so the caller's stream
            // is closed once this constructor returns and mStream then refers to a closed stream.
            using (StreamReader sr = new StreamReader(stream))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    sr.BaseStream.CopyTo(ms);
                    mDatas = ms.ToArray();
                }
            }
            // Unpack is virtual and is called from the constructor, so an override in a subclass
            // runs before that subclass's own constructor body.
            Unpack(mDatas);
        }

        public DemoBinUnpacker(byte[] datas)
        {
            if (datas == null)
            {
                throw new System.Exception("Demo File Stream is Null Error.");
            }
            mDatas = datas;
            Unpack(mDatas);
        }

        public List<DmDataGroup> Values { get => dmList; }

        protected virtual void Unpack(byte[] datas)
        {
            if (datas == null)
            {
                return;
            }
            long dataSize = datas.Length;
            using (ByteBufferReader br =  new ByteBufferReader(datas, global::CaldaRel.Data.ByteOrder.BIG_ENDIAN))
            {
                try
                {
                    while (dataSize>0)
                    {
                        DmDataGroup g = new DmDataGroup();
                        var length = br.ReadByte();
                        var timestamp = br.ReadSingle();
                        // Five bytes consumed: one for the length byte and four for the timestamp.
                        dataSize -= 5;
                        // The float timestamp is truncated toward zero; for example, 12.9 becomes
                        // 12.
                        g.TimeStamp = (long)timestamp;

                        // length counts the timestamp and the pairs but not itself: length 16
                        // gives (16 - 4) / 6 = 2 pairs, and the group spans 17 bytes. A remainder
                        // is dropped without skipping its bytes, so the next group starts on them.
                        // Any length below 10 gives no pairs.
                        var pid_times = length - 4;
                        pid_times /= 6;//2[pid len]+4[float len]=6

                        for (int i = 0; i < pid_times; i++)
                        {
                            //read pid 
                            DmData dmdata = new DmData();
                            var pid = br.ReadUInt16();
                            dataSize -= 2;
                            var value = br.ReadSingle();
                            dataSize -= 4;
                            dmdata.ID = pid;
                            // A demo sample has a single value, so it serves as both bounds.
                            dmdata.MinValue = value;
                            dmdata.MaxValue = value;
                            // Unlisted PIDs keep DmData's default name, unit and decimals; PIDs
                            // 912 and 749 both map to Battery Voltage.
                            switch (pid)
                            {
                                case 2:
                                    dmdata.Name = "RPM";
                                    dmdata.Unit = "rpm";
                                    dmdata.NumberOfDecimals = 0;
                                    break;
                                case 903:
                                    dmdata.Name = "Throttle Position";
                                    dmdata.Unit = "%";
                                    dmdata.NumberOfDecimals = 1;
                                    break;
                                case 906:
                                    dmdata.Name = "Engine Temp.<Coiling>";
                                    dmdata.Unit = "℃";
                                    dmdata.NumberOfDecimals = 0;
                                    break;
                                case 912:
                                    dmdata.Name = "Battery Voltage";
                                    dmdata.Unit = "V";
                                    dmdata.NumberOfDecimals = 1;
                                    break;
                                case 729:
                                    dmdata.Name = "Manifold air pressure";
                                    dmdata.Unit = "kPa";
                                    dmdata.NumberOfDecimals = 1;
                                    break;
                                case 749:
                                    dmdata.Name = "Battery Voltage";
                                    dmdata.Unit = "V";
                                    dmdata.NumberOfDecimals = 1;
                                    break;
                                case 750:
                                    dmdata.Name = "Lambda sensor voltage up 1";
                                    dmdata.Unit = "V";
                                    dmdata.NumberOfDecimals = 4;
                                    break;
                                default:
                                    break;
                            }

                            // A PID repeated within one group keeps its last sample.
                            if (g.DmDataDict.ContainsKey(pid))
                            {
                                g.DmDataDict[pid] = dmdata;
                            }
                            else
                            {
                                g.DmDataDict.Add(pid, dmdata);
                            }
                        }

                        dmList.Add(g);
                    }
                    return;
                }
                catch (System.Exception ex)
                {
                    // Any read error ends parsing silently: groups already added stay in Values,
                    // and the group being read is dropped.
                    return;
                }
            }            
        }

        public class DmDataGroup
        {
            public long TimeStamp;
            public Dictionary<uint, DmData> DmDataDict = new Dictionary<uint, DmData>();
        }
    }
}
