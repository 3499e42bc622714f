/*
 * Turns device frames of live values into a map from value id to float. Add gathers the ids the
 * device reports. It filters them against the database helper's ids when a helper exists, and in
 * J1939 mode it also records an ECU id per entry. Setting builds the ordered id list whose
 * positions the frame bitmasks refer to, and Unpack and Unpack32 read a bitmask plus one float per
 * set bit into mVdiLvData. Unpack refuses data until an Add call has set isInit. ClearLVIDs resets
 * what Add gathered, and ClearLVData resets the values and the send list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;
using CaldaRel.Database.IcmDBHelper;

namespace CaldaRel.Data.Unpacker {
    /**
     * BleVdiDataUnpacker
     */
    public class BleVdiDataUnpacker : IDataUnpacker {
        /// <summary>
        /// Reader over the byte array of whichever call is running. Add, Setting and both Unpack
        /// methods each replace it, so its content only has meaning inside one call.
        /// </summary>
        private ByteBufferReader beReader;
        /// <summary>
        /// Set by any Add call that finishes without throwing, in either mode. Unpack and Unpack32
        /// return false while it is false, and ClearLVIDs leaves it as it is.
        /// </summary>
        private bool isInit;

        public bool IsInit {
            get {
                return this.isInit;
            }
        }
        /// <summary>
        /// Fixed by the constructor: WithDmIcmDB when a helper was given, WithoutDmIcmDB otherwise.
        /// Add picks its parsing branch from it.
        /// </summary>
        protected LvDataUnpackMode unpackMode;

        /// <summary>
        /// Guards mVdiLvData and mCurrentSendLvIdTable across the unpack methods, ClearLVData,
        /// ShowData and Values. ClearLVData and Values take only this lock, not the instance lock
        /// that the Synchronized attribute gives the other methods.
        /// </summary>
        private readonly object VdiUnpackerLocker = new object();
        /// <summary>
        /// Latest value per id. Each Unpack overwrites the entry for every id its mask selects and
        /// leaves other ids untouched until ClearLVData.
        /// </summary>
        private ConcurrentDictionary<int, float> mVdiLvData = new ConcurrentDictionary<int, float>();

        /// <summary>
        /// Null in WithoutDmIcmDB mode, which makes the database-backed properties return null.
        /// </summary>
        private DmIcmDBHelper mDmHelper;

        /// <summary>
        /// Ids gathered by Add, keyed by a running index taken from mAllLvIdTableCurrentIndex.
        /// Values are unique and never zero.
        /// </summary>
        private Dictionary<int, int> mAllLvIdTable = new Dictionary<int, int>();
        /// <summary>
        /// Next key for mAllLvIdTable. Only ClearLVIDs resets it to 0, together with the table.
        /// </summary>
        private int mAllLvIdTableCurrentIndex;
        /// <summary>
        /// Rebuilt by the AllReadinessIDValues getter, with keys running 0, 1, 2 in the order ids
        /// are found.
        /// </summary>
        private Dictionary<int, int> mAllReadinessIdTable = new Dictionary<int, int>();
        /// <summary>
        /// Ids being streamed, keyed by their position 0, 1, 2 in Setting input. That position is
        /// the bit index a frame mask uses to select the id.
        /// </summary>
        private Dictionary<int, int> mCurrentSendLvIdTable = new Dictionary<int, int>();
        /// <summary>
        /// Distinct ids from the helper's DmValues, keyed 0, 1, 2 in enumeration order. In database
        /// mode, Add uses it to drop ids the database does not list.
        /// </summary>
        Dictionary<int, int> dmIcmDBLvIds = new Dictionary<int, int>();
        /// <summary>
        /// Every id Add reads, including zero and ids absent from the database.
        /// AllReadinessIDValues filters these against the readiness values.
        /// </summary>
        private HashSet<int> EcuIdsFromEcu = new HashSet<int>();

        /// <summary>
        /// Reused by CurrentLvDatasForGauge, which clears and refills this same list on each read,
        /// so a list returned earlier changes too.
        /// </summary>
        private List<DmData> currentLvDatasForGauge = new List<DmData>();
        
        /// <summary>
        /// A null helper selects WithoutDmIcmDB mode and leaves mDmHelper null and dmIcmDBLvIds
        /// empty. Otherwise dmIcmDBLvIds is built once here and does not follow later changes to
        /// DmValues.
        /// </summary>
        public BleVdiDataUnpacker(DmIcmDBHelper dmHelper) {
            if (dmHelper == null) {
                this.unpackMode = LvDataUnpackMode.WithoutDmIcmDB;
                return;
            } else {
                this.mDmHelper = dmHelper;
                int index = 0;
                foreach (var value in dmHelper.DmValues.Values) {
                    // Skips repeats, so an id appearing under several DmValues keys gets one
                    // entry. The index only advances when an id is added, keeping keys
                    // consecutive.
                    if (!dmIcmDBLvIds.ContainsValue((int)value.ID)) {
                        dmIcmDBLvIds.Add(index++, (int)value.ID);
                    }
                }
                this.unpackMode = LvDataUnpackMode.WithDmIcmDB;
            }
        }
        /// <summary>
        /// Appends ids from one block of big-endian entries without clearing earlier ones, so
        /// repeated calls accumulate until ClearLVIDs. A null array is ignored and leaves isInit
        /// unchanged. The Synchronized attribute locks the instance for the whole call.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Add(byte[] lvIds) {
            if (lvIds == null) {
                return;
            }

            if (unpackMode == LvDataUnpackMode.WithDmIcmDB) {
                MemoryStream stream = new MemoryStream(lvIds);
                beReader = new ByteBufferReader(stream, ByteOrder.BIG_ENDIAN);
                // Entries are 2 bytes normally and 4 bytes in J1939 mode. A trailing partial entry
                // is not read, so 9 bytes give 4 entries, or 2 in J1939 mode.
                int maxLen = lvIds.Length / 2;
                if (mDmHelper.IsJ1939LvIdUnpackMode) {
                    maxLen = lvIds.Length / 4;
                }
                UInt32 dwEcuId = 0;
                Int16 nLvId = 0;
                try {
                    int currentAllLvIdTableIndex = mAllLvIdTable.Count;
                    Dictionary<int, DmData> allDmValues = mDmHelper.DmValues;
                    // i only counts maxLen passes; whatever its start value, each pass reads the
                    // next entry from the stream.
                    for (int i = currentAllLvIdTableIndex; i < currentAllLvIdTableIndex + maxLen; i++) {
                        nLvId = beReader.ReadInt16();

                        if (mDmHelper.IsJ1939LvIdUnpackMode) {
                            // The cast from a signed Int16 sign-extends, and the mask keeps only
                            // the low 16 bits. A value read as -2 first becomes 0xFFFFFFFE and
                            // ends as 0xFFFE.
                            dwEcuId = (UInt32)beReader.ReadInt16(); 
                            dwEcuId &= 0x0000FFFF; // 4字节为Ecu id, 只有2字节有效数据

                            // EcuID is written only while it still equals 0xFFFF, so once an
                            // earlier Add has stored a different value, that value is kept.
                            if (allDmValues.ContainsKey(nLvId) && allDmValues[nLvId].EcuID == 0xFFFF) {
                                allDmValues[nLvId].EcuID = dwEcuId;
                            }
                        }

                        // Records every id read, before any filtering, for use by
                        // AllReadinessIDValues.
                        if (!EcuIdsFromEcu.Contains(nLvId)) {
                            EcuIdsFromEcu.Add(nLvId);
                        }

                        // An id joins mAllLvIdTable only once, only if non-zero and only if the
                        // database lists it. For example, the same id read in two Add calls is
                        // stored once, and 0 is never stored.
                        if (!mAllLvIdTable.ContainsValue(nLvId) && 
                            nLvId!= 0 &&
                            !mAllLvIdTable.ContainsValue(nLvId) &&
                            dmIcmDBLvIds.ContainsValue(nLvId)) {
                            mAllLvIdTable.Add(mAllLvIdTableCurrentIndex++, nLvId);
                        }
                    }
                    beReader.Close();
                    stream.Close();
                } catch (Exception e) {
                    beReader.Close();
                    stream.Close();
                    throw new Exception("BleVdiDataUnpacker", e);
                }

                // Marks the unpacker ready for Unpack. An empty array also reaches here, with no
                // entries read.
                this.isInit = true;
            } else if (unpackMode == LvDataUnpackMode.WithoutDmIcmDB) {
                MemoryStream stream = new MemoryStream(lvIds);
                beReader = new ByteBufferReader(stream, ByteOrder.BIG_ENDIAN);
                // Each entry is a 2-byte id, as SendLvData writes them. Entry count is Length / 2.
                int maxLen = lvIds.Length / 2;
                Int16 nLvId = 0;
                try {
                    int currentAllLvIdTableIndex = mAllLvIdTable.Count;
                    for (int i = currentAllLvIdTableIndex; i < currentAllLvIdTableIndex + maxLen; i++) {
                        nLvId = beReader.ReadInt16();
                        if (!EcuIdsFromEcu.Contains(nLvId)) {
                            EcuIdsFromEcu.Add(nLvId);
                        }

                        // Without a database there is no id filter: any non-zero id not yet in the
                        // table is added.
                        if (!mAllLvIdTable.ContainsValue((int)nLvId) &&
                            nLvId != 0 &&
                            !mAllLvIdTable.ContainsValue((int)nLvId)) {
                            mAllLvIdTable.Add(mAllLvIdTableCurrentIndex++, (int)nLvId);
                        }
                    }
                    beReader.Close();
                    stream.Close();
                } catch (Exception e) {
                    beReader.Close();
                    stream.Close();
                    throw new Exception("BleVdiDataUnpacker", e);
                }

                this.isInit = true;
            }
        }

        #region Get Current Send LVIDs
        /// <summary>
        /// Setting LV IDs which send to ICM
        /// </summary>
        /// <param name="currentLvIds">已经转换成bit位存储的</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Setting(byte[] currentLvIds) {
            if (currentLvIds == null) {
                return;
            }
            // Reads 2-byte big-endian ids; an odd trailing byte is ignored.
            MemoryStream stream = new MemoryStream(currentLvIds);
            beReader = new ByteBufferReader(stream, ByteOrder.BIG_ENDIAN);
            int maxLen = currentLvIds.Length / 2;
            try {
                for (int i = 0; i < maxLen; i++) {
                    Int16 nLvId = beReader.ReadInt16();
                    // Skips -1 and ids already present, and keys each new id by the current count,
                    // so ids keep positions 0, 1, 2 in first-seen order. The table is not cleared
                    // here: a second call appends after earlier ids, and only ClearLVData empties
                    // it.
                    if (nLvId != -1 && !mCurrentSendLvIdTable.ContainsValue(nLvId)) {
                        mCurrentSendLvIdTable.Add(mCurrentSendLvIdTable.Count, nLvId);
                    }
                }
            } catch (Exception e) {
                // Read failures are rethrown wrapped, and ids added before the failure remain in
                // the send list.
                throw new Exception("BleVdiDataUnpacker", e);
            }
        }
        #endregion
        #region 清除已经收复计算过的LV ID 列表
        /// <summary>
        /// Drops what Add gathered plus the readiness table, and restarts keys at 0. The values,
        /// the send list and isInit are kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void ClearLVIDs() {
            mAllLvIdTableCurrentIndex = 0;
            EcuIdsFromEcu.Clear();
            mAllLvIdTable.Clear();
            mAllReadinessIdTable.Clear();
        }
        #endregion

        #region Lv Data
        /// <summary>
        /// Reads one frame: a big-endian 16-bit mask, then one float per set bit, lowest bit first.
        /// A mask of 0x0005 selects positions 0 and 2, so the first float goes to the id at
        /// mCurrentSendLvIdTable[0] and the second to the one at [2]. Returns false before init, on
        /// null, or on 2 bytes or fewer. The attribute and lock(this) both take the instance lock,
        /// which nests without blocking.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool Unpack(byte[] datas) {
            lock (this) {
                if (!isInit) {
                    return false;
                }
                if (datas == null) {
                    return false;
                }
                if (datas.Length <= 2) {
                    return false;
                }
                MemoryStream stream = new MemoryStream(datas);
                beReader = new ByteBufferReader(stream, ByteOrder.BIG_ENDIAN);

                // Read before the try; the length check above ensures these bytes exist. When bit
                // 15 is set the int is sign-extended, which does not matter because only bits 0 to
                // 15 are tested.
                int bitsCount = beReader.ReadInt16();
                int trigNum = 1;
                int dinamicBitPos = 0;

                try {
                    lock(VdiUnpackerLocker) {
                        List<int> bitPosIds = new List<int>();
                        // Collects ids for set bits in ascending order, which is the order their
                        // floats follow in the frame.
                        for (int i = 0; i < 16; i++) {
                            dinamicBitPos = trigNum << i;
                            if ((bitsCount & dinamicBitPos) != 0) {
                                // A set bit with no id at that position throws
                                // KeyNotFoundException, caught below. The whole frame is then
                                // rejected before any of its floats is stored.
                                bitPosIds.Add(mCurrentSendLvIdTable[i]);
                            }
                        }
                        foreach (var ID in bitPosIds.ToList()) {
                            try {
                                    // Adds or overwrites the value. If one id's float cannot be
                                    // read, the error is logged, that id keeps its previous value,
                                    // the loop continues and the method still returns true.
                                    if (!mVdiLvData.ContainsKey(ID)) {
                                        mVdiLvData.TryAdd(ID, beReader.ReadSingle());
                                    } else {
                                        mVdiLvData[ID] = beReader.ReadSingle();
                                    }
                                } catch (Exception e) {
                                    Console.WriteLine(e.StackTrace);
                                    Console.WriteLine(mVdiLvData.Count);
                                }
                        }
                    }
                } catch (Exception e) {
                    // Only failures outside the per-id reads land here, such as the
                    // missing-position lookup. The reader and stream are disposed and false is
                    // returned.
                    Console.WriteLine("BleVdiDataUnpacker : " + e.StackTrace);
                    beReader.Dispose();
                    stream.Dispose();
                    return false;
                }
                beReader.Dispose();
                stream.Dispose();
            }
            return true;
        }
        /// <summary>
        /// Same as Unpack, but with a 32-bit mask covering positions 0 to 31, so frames must be
        /// longer than 4 bytes. A mask of 0x00010001 selects positions 0 and 16.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool Unpack32(byte[] datas) {
            lock (this) {
                if (!isInit) {
                    return false;
                }
                if (datas == null) {
                    return false;
                }
                if (datas.Length <= 4) {
                    return false;
                }
                MemoryStream stream = new MemoryStream(datas);
                beReader = new ByteBufferReader(stream, ByteOrder.BIG_ENDIAN);

                int bitsCount = beReader.ReadInt32();
                int trigNum = 1;
                int dinamicBitPos = 0;
                try {
                    lock (VdiUnpackerLocker) {
                        List<int> bitPosIds = new List<int>();
                        for (int i = 0; i < 32; i++) {
                            dinamicBitPos = trigNum << i;
                            if ((bitsCount & dinamicBitPos) != 0) {
                                bitPosIds.Add(mCurrentSendLvIdTable[i]);
                            }
                        }
                        foreach (var ID in bitPosIds.ToList()) {
                            try {
                                if (!mVdiLvData.ContainsKey(ID)) {
                                    mVdiLvData.TryAdd(ID, beReader.ReadSingle());
                                }
                                else {
                                    mVdiLvData[ID] = beReader.ReadSingle();
                                }
                            }
                            catch (Exception e) {
                                Console.WriteLine(e.StackTrace);
                                Console.WriteLine(mVdiLvData.Count);
                            }
                        }
                    }
                }
                catch (Exception e) {
                    Console.WriteLine("BleVdiDataUnpacker : " + e.StackTrace);
                    beReader.Dispose();
                    stream.Dispose();
                    return false;
                }
                beReader.Dispose();
                stream.Dispose();
            }
            return true;
        }
        /// <summary>
        /// Empties the values and the send list. Afterwards, any frame with a set bit makes Unpack
        /// return false until Setting supplies ids again.
        /// </summary>
        public void ClearLVData() {
            lock (VdiUnpackerLocker) {
                mVdiLvData.Clear();
                mCurrentSendLvIdTable.Clear();
            }
        }

        /// <summary>
        /// Snapshot copy: later Unpack calls change mVdiLvData but not the returned dictionary.
        /// </summary>
        public Dictionary<int, float> CloneVdiLvData() {
            return new Dictionary<int, float>(mVdiLvData);
        }
        #endregion

        /// <summary>
        /// Returns the live table, not a copy. The lock only covers fetching the reference, so
        /// later Add or ClearLVIDs calls change what the caller holds.
        /// </summary>
        public Dictionary<int, int> AllDmIDValues {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get {
                return mAllLvIdTable;
            }
        }
        /// <summary>
        /// Live send list, returned without any lock; its keys are the bit positions Unpack uses.
        /// </summary>
        public Dictionary<int, int> CurrentDmIDValues {
            get {
                return mCurrentSendLvIdTable;
            }
        }
        public Dictionary<int, int> AllReadinessIDValues {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get {
                // With no helper, or before Add has seen any id, the table has never been filled
                // since construction or ClearLVIDs, so it is returned empty.
                if (mDmHelper == null || EcuIdsFromEcu.Count == 0) {
                    return mAllReadinessIdTable;
                }
                // Rebuilt on every read from the ids Add collected that are keys of
                // ReadinessValues, numbered 0, 1, 2 in the HashSet's enumeration order.
                mAllReadinessIdTable.Clear();
                var enm = EcuIdsFromEcu.GetEnumerator();
                int idx = 0;
                while (enm.MoveNext()) {
                    if (mDmHelper.ReadinessValues.ContainsKey((int)enm.Current)) {
                        mAllReadinessIdTable.Add(idx++, (int)enm.Current);
                    }
                }
                return mAllReadinessIdTable;
            }
        }
        
        /// <summary>
        /// Returns the live dictionary. The lock only covers handing out the reference, so later
        /// reads can see concurrent Unpack writes.
        /// </summary>
        public ConcurrentDictionary<int, float> Values {
            get {
                lock(VdiUnpackerLocker) {
                    return mVdiLvData;
                }
            }
        }
        /// <summary>
        /// Builds one "ID : x , VAL : v" line per send-list position, ending each with a carriage
        /// return and line feed. Ids without a stored value show VAL : 0, and an empty string is
        /// returned when no values are stored.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string ShowData(){
            if (mCurrentSendLvIdTable == null || mVdiLvData == null || mVdiLvData.Count == 0) {
                return ("");
            }
            string mShowBuilding = "";
            int id = 0;
            int mCount = mCurrentSendLvIdTable.Count;
            try {
                lock(VdiUnpackerLocker) {
                    // Walks keys 0 to Count-1, relying on the consecutive position keys Setting
                    // assigns.
                    for (int i = 0; i < mCount; i++) {
                        id = mCurrentSendLvIdTable[i];
                        mShowBuilding += "ID : " + id;
                        mShowBuilding += " , ";
                        if (mVdiLvData.ContainsKey(id)) {
                            mShowBuilding += "VAL : " + mVdiLvData[id] + "\r\n";
                        }
                        else {
                            mShowBuilding += "VAL : 0\r\n";
                        }
                    }
                }
            } catch (Exception) {
                
            }
            // Any exception inside the loop is swallowed, and whatever lines were built so far are
            // returned.
            return mShowBuilding;
        }
        public bool Unpack(byte[] datas, int perDataBlockLen, int startPos, int dataLen, int firmwareNum = -1, string customerCompanyName = "") {
            return true;
        }
        public bool Unpack(List<byte[]> datasList, int firmwareNum = -1, string customerCompanyName = "") {
            byte[] datas1;
            // Joins the chunks in list order into one frame for the 16-bit-mask Unpack, so
            // together they must form mask first, then floats.
            datas1 = datasList.SelectMany(a => a).ToArray<byte>();
            return Unpack(datas1);
        }

        #region Gesture
        public GesturePos GesturePosValue {
            get {
                return mGesturePos;
            }
            set {
                mGesturePos = value;
            }
        }
        private GesturePos mGesturePos;
        #endregion

        #region Hardware Status
        public bool HardwareStatus {
            get {
                return mHardwareStatus;
            }
            set {
                mHardwareStatus = value;
            }
        }
        private bool mHardwareStatus;
        #endregion

        #region Static Value(Lv Values And Readiness Values)
        /// <summary>
        /// This property and the two below it return null when no helper was given, and otherwise
        /// return the helper's collections.
        /// </summary>
        public Dictionary<int, DmData> LvDatas {
            get {
                if (mDmHelper == null) {
                    return null;
                }
                return mDmHelper.DmValues;
            }
        }
        public Dictionary<int, DmData> ReadinessDatas {
            get {
                if (mDmHelper == null){
                    return null;
                }
                return mDmHelper.ReadinessValues;
            }
        }
        public List<DmData> AllLvDatasForGauge {
            get {
                if (mDmHelper == null){
                    return null;
                }
                return mDmHelper.ValuesForGauge;
            }
        }
        public List<DmData> CurrentLvDatasForGauge {
            get {
                if (mDmHelper == null || mCurrentSendLvIdTable == null) {
                    return null;
                }
                // Keeps gauge entries whose key is among the ids Add gathered (AllDmIDValues), in
                // the order of ValuesForGaugeDictionary's keys.
                currentLvDatasForGauge.Clear();
                var keys = mDmHelper.ValuesForGaugeDictionary.Keys;
                foreach (var key in keys) {
                    if (AllDmIDValues.ContainsValue(key)) {
                        currentLvDatasForGauge.Add(mDmHelper.ValuesForGaugeDictionary[key]);
                    }
                }
                return currentLvDatasForGauge;
            }
        }
        #endregion
    }
}
