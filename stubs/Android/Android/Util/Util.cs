// Stand-in for Android.Util (Mono.Android): DisplayMetrics (a medium-density screen), IAttributeSet,
// SparseBooleanArray.
using System.Collections.Generic;
using System.Linq;

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// A new instance here already holds a screen; on Android its fields stay zero until
        /// filled, such as by Display.GetMetrics.
        /// </summary>
        public float Density = 1f;
        public DisplayMetricsDensity DensityDpi = DisplayMetricsDensity.Medium;
        public int WidthPixels = 1080;
        public int HeightPixels = 1920;
        public float Xdpi = 160f;
        public float Ydpi = 160f;
    }

    public enum DisplayMetricsDensity { Medium = 160 }

    public interface IAttributeSet { }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }

    public class SparseBooleanArray : Java.Lang.Object
    {
        private readonly SortedDictionary<int, bool> map = new SortedDictionary<int, bool>();

        public bool Get(int key) => map.TryGetValue(key, out bool v) && v;

        public void Put(int key, bool value) { map[key] = value; }

        public int Size() => map.Count;

        public bool ValueAt(int index) => map.Values.ElementAt(index);

        public void Clear() { map.Clear(); }
    }
}
