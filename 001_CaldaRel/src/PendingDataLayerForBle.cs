// TEMPORARY, not project code: declares only what DmData.cs and BleVdiDataUnpacker.cs need from
// the data layer (IcmDB, DmIcmDBHelper), so BLEWrapper and its live-data decoding compile before
// the data layer lands. The integrator deletes this file when merging the data layer's branch.
using System.Collections.Generic;
using CaldaRel.Data;

public enum IcmDataType
{
    None,
}

namespace CaldaRel.Data
{
    public class PatternDisplayCollection
    {
    }
}

namespace CaldaRel.Database.IcmDBHelper
{
    public class DmIcmDBHelper
    {
        public bool IsJ1939LvIdUnpackMode => false;

        public Dictionary<int, DmData> DmValues { get; } = new Dictionary<int, DmData>();

        public Dictionary<int, DmData> ReadinessValues { get; } = new Dictionary<int, DmData>();

        public List<DmData> ValuesForGauge { get; } = new List<DmData>();

        public Dictionary<int, DmData> ValuesForGaugeDictionary { get; } = new Dictionary<int, DmData>();
    }
}
