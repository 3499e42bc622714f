// Stand-in for Android.OS.Bundle (Mono.Android): a key/value map.
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>
    /// Values of every type share one dictionary, so a later Put replaces the key's earlier value;
    /// a getter finding a missing or differently typed value gives null, or 0 for ints.
    /// </summary>
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void PutString(string key, string value) { values[key] = value; }

        public string GetString(string key) => values.TryGetValue(key, out object v) ? v as string : null;

        public void PutStringArray(string key, string[] value) { values[key] = value; }

        public string[] GetStringArray(string key) => values.TryGetValue(key, out object v) ? v as string[] : null;

        public void PutInt(string key, int value) { values[key] = value; }

        public int GetInt(string key) => values.TryGetValue(key, out object v) && v is int i ? i : 0;
    }
}
