// Stand-in for the Android resource system (aapt's R table, Resources, AssetManager): resource ids are the
// app's own `Resource` class (found by reflection), values are read from the app's Resources/ and Assets/
// folders beside the program (copied there by the app's build).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    public static class ResourceTable
    {
        private static Dictionary<int, (string kind, string name)> byId;
        private static Dictionary<string, string> strings;

        /// <summary> Folder holding Resources/ and Assets/; the program's folder unless set. </summary>
        public static string BaseDirectory { get; set; } = AppContext.BaseDirectory;

        private static int scannedAssemblies;

        /// <summary> The ids of every loaded assembly's top-level `Resource` class (rescanned when more are loaded). </summary>
        private static Dictionary<int, (string, string)> Ids()
        {
            Assembly[] loaded = AppDomain.CurrentDomain.GetAssemblies();
            if (byId != null && loaded.Length == scannedAssemblies) return byId;
            scannedAssemblies = loaded.Length;
            var map = new Dictionary<int, (string, string)>();
            foreach (Assembly asm in loaded)
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type res in types.Where(t => t.Name == "Resource" && t.Namespace != "Android" && !t.IsNested))
                {
                    foreach (Type kind in res.GetNestedTypes())
                    {
                        foreach (FieldInfo f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        {
                            map[(int)f.GetValue(null)] = (kind.Name.ToLowerInvariant(), f.Name);
                        }
                    }
                }
            }
            return byId = map;
        }

        /// <summary> The (kind, name) of a resource id, e.g. ("layout", "fg_home"). </summary>
        public static (string kind, string name) Lookup(int id)
        {
            return Ids().TryGetValue(id, out var r) ? r : (null, null);
        }

        /// <summary> The id of a named resource of a kind ("id", "layout", "string", ...), 0 if none. </summary>
        public static int IdOf(string kind, string name)
        {
            foreach (var pair in Ids())
            {
                if (pair.Value.Item1 == kind && pair.Value.Item2 == name) return pair.Key;
            }
            return 0;
        }

        public static string ResourcePath(params string[] parts) => Path.Combine(new[] { BaseDirectory, "Resources" }.Concat(parts).ToArray());

        public static string AssetsPath(string name) => Path.Combine(BaseDirectory, "Assets", name ?? "");

        public static string GetString(string name)
        {
            if (strings == null)
            {
                var map = new Dictionary<string, string>();
                string file = ResourcePath("values", "strings.xml");
                if (File.Exists(file))
                {
                    foreach (XElement e in XDocument.Load(file).Root.Elements("string"))
                    {
                        map[(string)e.Attribute("name")] = e.Value.Replace("\\n", "\n").Replace("\\'", "'");
                    }
                }
                strings = map;
            }
            return name != null && strings.TryGetValue(name, out string s) ? s : null;
        }

        /// <summary> Resolves "@string/x" to its text; other values are returned as written. </summary>
        public static string Text(string value)
        {
            if (value != null && value.StartsWith("@string/")) return GetString(value.Substring(8)) ?? value.Substring(8);
            return value;
        }
    }
}
