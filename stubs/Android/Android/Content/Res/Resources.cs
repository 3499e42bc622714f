// Stand-in for Android.Content.Res (Mono.Android): Resources (strings from the app's Resources/values/strings.xml,
// blank drawables, colours, ids by name), AssetManager over the app's Assets/ folder, ColorStateList.
using System;
using System.IO;
using System.Linq;
using Android.Graphics.Drawables;

namespace Android.Content.Res
{
    public partial class Resources : Java.Lang.Object
    {
        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }

        public static Resources System { get; } = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        private static string Name(int id, string kind)
        {
            var r = ResourceTable.Lookup(id);
            if (r.kind != kind) throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            return r.name;
        }

        public string GetString(int id)
        {
            string name = Name(id, "string");
            return ResourceTable.GetString(name) ?? name;
        }

        /// <summary>
        /// Formats with .NET placeholders such as {0}, whereas Android applies Java format
        /// specifiers such as %1$s.
        /// </summary>
        public string GetString(int id, params object[] args) => string.Format(GetString(id), args);

        /// <summary> Art is not shipped: a blank drawable that knows its resource name. </summary>
        public Drawable GetDrawable(int id) => new BitmapDrawable { ResourceName = Name(id, "drawable") };

        public ColorStateList GetColorStateList(int id) => ColorStateList.ValueOf(new Android.Graphics.Color(GetColor(id)));

        public int GetColor(int id)
        {
            string name = Name(id, "color");
            string file = ResourceTable.ResourcePath("values", "colors.xml");
            if (File.Exists(file))
            {
                var e = global::System.Xml.Linq.XDocument.Load(file).Root.Elements("color").FirstOrDefault(c => (string)c.Attribute("name") == name);
                if (e != null) return Android.Graphics.Color.ParseColor(e.Value.Trim()).ToArgb();
            }
            throw new NotFoundException("color " + name);
        }

        /// <summary>
        /// defPackage is ignored and name must be a bare name here, whereas Android also accepts a
        /// full package:type/name; an unknown name gives 0 in both.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => ResourceTable.IdOf(defType, name);
    }

    public class ColorStateList : Java.Lang.Object
    {
        public int[][] States { get; }

        public int[] Colors { get; }

        public ColorStateList(int[][] states, int[] colors) { States = states; Colors = colors; }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });
    }

    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(ResourceTable.AssetsPath(fileName));

        public string[] List(string path)
        {
            string dir = ResourceTable.AssetsPath(path);
            if (!Directory.Exists(dir)) return new string[0];
            return Directory.GetFileSystemEntries(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }
    }
}
