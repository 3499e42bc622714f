// Stand-in for Android.Graphics (Mono.Android): Color, Bitmap/BitmapFactory (reads an image's size from
// its PNG/GIF/JPEG header; no pixels are decoded), Typeface, Paint and gradient shaders (kept, not drawn).
using System;
using System.IO;

namespace Android.Graphics
{
    public struct Color
    {
        public byte A, R, G, B;

        public Color(int r, int g, int b) : this(r, g, b, 255) { }

        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }

        public Color(int argb) { A = (byte)(argb >> 24); R = (byte)(argb >> 16); G = (byte)(argb >> 8); B = (byte)argb; }

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public static implicit operator int(Color c) => c.ToArgb();

        public static Color White => new Color(255, 255, 255);
        public static Color Red => new Color(255, 0, 0);
        public static Color Black => new Color(0, 0, 0);
        public static Color Yellow => new Color(255, 255, 0);
        public static Color Green => new Color(0, 128, 0);
        public static Color Silver => new Color(192, 192, 192);
        public static Color PaleTurquoise => new Color(175, 238, 238);

        /// <summary> "#RRGGBB" or "#AARRGGBB". </summary>
        public static Color ParseColor(string s)
        {
            // Only the hex forms are parsed; Android's ParseColor also takes colour names such as
            // "red" or "gray", which throw here.
            if (s == null || s[0] != '#' || (s.Length != 7 && s.Length != 9)) throw new ArgumentException("Unknown color " + s);
            uint v = Convert.ToUInt32(s.Substring(1), 16);
            return new Color((int)(s.Length == 7 ? v | 0xFF000000 : v));
        }

        public override string ToString() => "#" + ToArgb().ToString("X8");
    }

    public class Bitmap : Java.Lang.Object
    {
        public enum Config { Alpha8, Rgb565, Argb4444, Argb8888 }

        public Bitmap(int width, int height, string source) { Width = width; Height = height; Source = source; }

        public int Width { get; }

        public int Height { get; }

        /// <summary> The file it was read from. </summary>
        public string Source { get; }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds;
            public int InSampleSize = 1;
            public Bitmap.Config InPreferredConfig = Bitmap.Config.Argb8888;
            public int OutWidth;
            public int OutHeight;
        }

        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

        /// <summary> Null when the file is missing or not an image, as on Android. </summary>
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            try
            {
                using (Stream s = File.OpenRead(pathName)) { return Decode(s, opts, pathName); }
            }
            catch (IOException) { return null; }
            catch (UnauthorizedAccessException) { return null; }
        }

        /// <summary> The app's art is not shipped: a blank 1x1 bitmap named after the resource. </summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            var r = Android.Content.Res.ResourceTable.Lookup(id);
            return r.kind == "drawable" ? new Bitmap(1, 1, r.name) : null;
        }

        public static Bitmap DecodeStream(Stream stream) => Decode(stream, null, null);

        private static Bitmap Decode(Stream s, Options opts, string source)
        {
            if (!Size(new BinaryReader(s), out int w, out int h)) return null;
            // InSampleSize divides the size as given (3 turns a width of 300 into 100), where
            // Android first rounds it down to a power of two (2, giving 150).
            int sample = Math.Max(1, opts?.InSampleSize ?? 1);
            if (opts != null) { opts.OutWidth = w / sample; opts.OutHeight = h / sample; }
            return opts != null && opts.InJustDecodeBounds ? null : new Bitmap(w / sample, h / sample, source);
        }

        private static int Be(BinaryReader r, int bytes)
        {
            int v = 0;
            for (int i = 0; i < bytes; i++) v = (v << 8) | r.ReadByte();
            return v;
        }

        /// <summary>
        /// Only PNG, GIF and JPEG headers are read, so other formats Android decodes, such as WebP
        /// or BMP, give null here.
        /// </summary>
        private static bool Size(BinaryReader r, out int w, out int h)
        {
            w = h = 0;
            try
            {
                byte[] head = r.ReadBytes(4);
                if (head.Length < 4) return false;
                if (head[0] == 0x89 && head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
                {
                    r.ReadBytes(12);
                    w = Be(r, 4); h = Be(r, 4);
                    return true;
                }
                if (head[0] == 'G' && head[1] == 'I' && head[2] == 'F')
                {
                    r.ReadBytes(2);
                    w = r.ReadUInt16(); h = r.ReadUInt16();
                    return true;
                }
                if (head[0] == 0xFF && head[1] == 0xD8)
                {
                    int marker = head[3], len = Be(r, 2);
                    while (true)
                    {
                        if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                        {
                            r.ReadByte();
                            h = Be(r, 2); w = Be(r, 2);
                            return true;
                        }
                        r.ReadBytes(len - 2);
                        if (r.ReadByte() != 0xFF) return false;
                        marker = r.ReadByte();
                        len = Be(r, 2);
                    }
                }
            }
            catch (EndOfStreamException) { }
            return false;
        }
    }

    public class Typeface : Java.Lang.Object
    {
        public string Source { get; private set; }

        /// <summary> Checks the font asset exists, as Android does. </summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
        {
            using (mgr.Open(path)) { }
            return new Typeface { Source = path };
        }
    }

    public class Shader : Java.Lang.Object
    {
        public enum TileMode { Clamp, Repeat, Mirror }
    }

    public class LinearGradient : Shader
    {
        public LinearGradient(float x0, float y0, float x1, float y1, int[] colors, float[] positions, TileMode tile) { }
    }

    public class Paint : Java.Lang.Object
    {
        public enum Style { Fill, Stroke, FillAndStroke }

        public Shader Shader { get; private set; }

        public Color Color { get; set; }

        public float StrokeWidth { get; set; }

        public float TextSize { get; set; }

        /// <summary>
        /// The style is dropped here, where Android's Paint keeps it.
        /// </summary>
        public void SetStyle(Style style) { }

        /// <summary> Nothing is rendered: a character is taken as half the text size wide. </summary>
        public float MeasureText(string text) => (text ?? "").Length * TextSize / 2;

        public Shader SetShader(Shader shader) { Shader = shader; return shader; }
    }

    public class RectF : Java.Lang.Object
    {
        public float Left, Top, Right, Bottom;

        public RectF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    /// <summary> Nothing is drawn on this host. </summary>
    public class Canvas : Java.Lang.Object
    {
        public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint) { }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) { }
    }
}
