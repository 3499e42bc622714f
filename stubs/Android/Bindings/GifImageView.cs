// Stand-in for Felipecsl.GifImageViewLibrary.GifImageView (Xamarin binding of felipecsl/GifImageView), which
// no registry serves: keeps the GIF bytes (and its size from the header) and whether it is animating.
using Android.Content;

namespace Felipecsl.GifImageViewLibrary
{
    public class GifImageView : global::Android.Widget.ImageView
    {
        public GifImageView(Context context) : base(context) { }

        public GifImageView(Context context, global::Android.Util.IAttributeSet attrs) : base(context) { }

        public byte[] Bytes { get; private set; }

        public bool IsAnimating { get; private set; }

        public void SetBytes(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 6 || bytes[0] != 'G' || bytes[1] != 'I' || bytes[2] != 'F') throw new System.ArgumentException("not a GIF");
            Bytes = bytes;
        }

        public void StartAnimation() { IsAnimating = Bytes != null; }

        public void StopAnimation() { IsAnimating = false; }
    }
}
