using System;
using System.Collections.Generic;
using tw.com.kc.data.cmd;

namespace tw.com.kc.data {
    [Serializable]
    /// <summary>
    /// 處方下載之 payload
    /// </summary>
    public class DmItemsPayload {
        /// <summary>
        /// 資料格式為：
        /// Dictionary
        ///   Key: lv DID
        ///   Value: List<lv item DIDs>
        /// </summary>
        protected Dictionary<uint, List<uint>> values;
        public Dictionary<uint, List<uint>> Values { get { return values; } set { values = value; } }
    }
}
