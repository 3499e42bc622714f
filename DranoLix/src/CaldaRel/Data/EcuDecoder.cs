using System;
using System.Linq;
using CommonLib.CaldaRel.Utilities;
using CaldaRel.Data;

namespace CaldaRel.Data
{
    /// <summary>
    /// EcuDecoder
    /// </summary>
    [Serializable]
    public class EcuDecoder : ICloneable, IDisposable
    {
        
        /// <summary>
        /// ECU ID for bit decoding each ECU's OCSOEP
        /// </summary>
        public uint EcuID;

        /// <summary>
        /// ECU DM  Decoding Block Length
        /// </summary>
        public int BlockLength;

        /// <summary>
        /// Data length of this OCSOEP response
        /// </summary>
        public int DataLength;

        /// <summary>
        /// Data start from the response offset
        /// </summary>
        public int StartPosition;

        /// <summary>
        /// Clear
        /// </summary>
        public void Clear()
        {
            EcuID = 0;
            BlockLength = 0;
            StartPosition = 0;
            DataLength = 0;
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Shallow copy; all fields are value types.
            return MemberwiseClone();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Dispose only zeroes the fields and releases nothing, so the object can still be used
            // afterwards.
            EcuID = 0;
            BlockLength = 0;
            StartPosition = 0;
            DataLength = 0;
        }
    }
}
