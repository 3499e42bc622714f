// Stand-in for Android.Views IWindowManager and Display (Mono.Android): the host's screen is the one
// DisplayMetrics describes (1080x1920, medium density).
namespace Android.Views
{
    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        private static readonly Android.Util.DisplayMetrics screen = new Android.Util.DisplayMetrics();

        public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
        {
            outMetrics.Density = screen.Density;
            outMetrics.DensityDpi = screen.DensityDpi;
            outMetrics.WidthPixels = screen.WidthPixels;
            outMetrics.HeightPixels = screen.HeightPixels;
            outMetrics.Xdpi = screen.Xdpi;
            outMetrics.Ydpi = screen.Ydpi;
        }

        public void GetRealSize(Android.Graphics.Point outSize) { outSize.X = screen.WidthPixels; outSize.Y = screen.HeightPixels; }

        public void GetSize(Android.Graphics.Point outSize) { GetRealSize(outSize); }
    }

    internal class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }
}

namespace Android.Graphics
{
    public class Point : Java.Lang.Object
    {
        public int X;
        public int Y;
    }
}

namespace Android.Runtime
{
    public static class Extensions
    {
        /// <summary> The object as the interface it implements (no Java peer to convert here). </summary>
        public static TResult JavaCast<TResult>(this object instance) where TResult : class => (TResult)instance;
    }
}
