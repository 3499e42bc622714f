// Stand-in for Android.Graphics.Drawables (Mono.Android): drawables hold what they were made from
// (a resource name, a bitmap, a colour); nothing is drawn. The app's art is not shipped: a drawable
// resource is a blank BitmapDrawable with its name.
using System;

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        /// <summary> Name of the drawable resource it came from, if any. </summary>
        public string ResourceName { get; internal set; }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable() { }

        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }

        public Bitmap Bitmap { get; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }

        public Color Color { get; }
    }

    public class GradientDrawable : Drawable
    {
        public enum Orientation { TopBottom, TrBl, RightLeft, BrTl, BottomTop, BlTr, LeftRight, TlBr }

        public GradientDrawable(Orientation orientation, int[] colors) { }
    }
}
