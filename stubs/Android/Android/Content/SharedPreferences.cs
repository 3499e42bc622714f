// Stand-in for Android.Content.ISharedPreferences (Mono.Android): named preferences kept in a file
// <data dir>/shared_prefs/<name>.txt, one "type<TAB>key<TAB>value" line each. The data dir is
// $ANDROID_DATA_DIR, else a "data" folder beside the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Android.Content
{
    public interface ISharedPreferences
    {
        bool Contains(string key);

        string GetString(string key, string defValue);

        int GetInt(string key, int defValue);

        long GetLong(string key, long defValue);

        float GetFloat(string key, float defValue);

        bool GetBoolean(string key, bool defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutLong(string key, long value);

        ISharedPreferencesEditor PutFloat(string key, float value);

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor Remove(string key);

        ISharedPreferencesEditor Clear();

        bool Commit();

        void Apply();
    }

    internal class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
        private readonly string file;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static SharedPreferences Open(string name)
        {
            lock (open)
            {
                if (!open.TryGetValue(name, out var p)) open[name] = p = new SharedPreferences(name);
                return p;
            }
        }

        private SharedPreferences(string name)
        {
            string dir = System.Environment.GetEnvironmentVariable("ANDROID_DATA_DIR") ?? Path.Combine(AppContext.BaseDirectory, "data");
            file = Path.Combine(dir, "shared_prefs", name + ".txt");
            if (!File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                values[p[1]] = p[0] switch
                {
                    "int" => int.Parse(p[2], CultureInfo.InvariantCulture),
                    "long" => long.Parse(p[2], CultureInfo.InvariantCulture),
                    "float" => float.Parse(p[2], CultureInfo.InvariantCulture),
                    "boolean" => bool.Parse(p[2]),
                    _ => (object)Uri.UnescapeDataString(p[2]),
                };
            }
        }

        private T Get<T>(string key, T defValue)
        {
            // A stored value of another type gives defValue here, where Android throws
            // ClassCastException.
            lock (values) { return values.TryGetValue(key, out object v) && v is T t ? t : defValue; }
        }

        public bool Contains(string key) { lock (values) { return values.ContainsKey(key); } }

        public string GetString(string key, string defValue) => Get(key, defValue);

        public int GetInt(string key, int defValue) => Get(key, defValue);

        public long GetLong(string key, long defValue) => Get(key, defValue);

        public float GetFloat(string key, float defValue) => Get(key, defValue);

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            lock (values)
            {
                File.WriteAllLines(file, values.Select(kv => kv.Value switch
                {
                    int i => "int\t" + kv.Key + "\t" + i.ToString(CultureInfo.InvariantCulture),
                    long l => "long\t" + kv.Key + "\t" + l.ToString(CultureInfo.InvariantCulture),
                    float f => "float\t" + kv.Key + "\t" + f.ToString("R", CultureInfo.InvariantCulture),
                    bool b => "boolean\t" + kv.Key + "\t" + b,
                    _ => "string\t" + kv.Key + "\t" + Uri.EscapeDataString(kv.Value.ToString()),
                }));
            }
        }

        private class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences prefs;
            private readonly List<Action<Dictionary<string, object>>> edits = new List<Action<Dictionary<string, object>>>();

            public Editor(SharedPreferences prefs) { this.prefs = prefs; }

            private ISharedPreferencesEditor Put(string key, object value)
            {
                edits.Add(v => { if (value == null) v.Remove(key); else v[key] = value; });
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);

            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);

            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            public ISharedPreferencesEditor Clear() { edits.Add(v => v.Clear()); return this; }

            public bool Commit()
            {
                // Edits run in call order, so a Clear after a Put also removes that Put; Android
                // applies Clear first, whatever the order of calls.
                lock (prefs.values) { foreach (var e in edits) e(prefs.values); }
                edits.Clear();
                prefs.Save();
                return true;
            }

            /// <summary>
            /// Writes the file before returning, where Android's Apply writes to disk in the
            /// background.
            /// </summary>
            public void Apply() { Commit(); }
        }
    }
}
