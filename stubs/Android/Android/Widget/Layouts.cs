// Stand-in for Android.Widget layouts and simple views (Mono.Android): LinearLayout, RelativeLayout,
// FrameLayout, the scroll views, ImageView/ImageButton, ProgressBar/SeekBar and VideoView.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class LinearLayout : ViewGroup
    {
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public float Weight;

            public LayoutParams(int width, int height) : base(width, height) { }

            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
        }

        public LinearLayout(Context context) : base(context) { }

        public Orientation Orientation { get; set; }
    }

    public class RelativeLayout : ViewGroup
    {
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }

        public RelativeLayout(Context context) : base(context) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }

        /// <summary> Nothing is measured: the content has two positions, start and end. </summary>
        public bool AtEnd { get; private set; }

        /// <summary> Scrolls a step toward the direction; false when already at that side. </summary>
        public bool ArrowScroll(FocusSearchDirection direction)
        {
            bool toEnd = direction == FocusSearchDirection.Right;
            if (AtEnd == toEnd) return false;
            AtEnd = toEnd;
            return true;
        }
    }

    public enum FocusSearchDirection { Left = 17, Right = 66 }

    public class ImageView : View
    {
        public enum ScaleType { Center, CenterCrop, CenterInside, FitCenter, FitEnd, FitStart, FitXy, Matrix }

        public ImageView(Context context) : base(context) { }

        /// <summary>
        /// The attribute set is ignored in this stub, whereas Android's ImageView reads attributes
        /// such as its source image and scale type from it.
        /// </summary>
        public ImageView(Context context, Android.Util.IAttributeSet attrs) : base(context) { }

        public Drawable Drawable { get; private set; }

        public void SetImageResource(int resId) { Drawable = Context.Resources.GetDrawable(resId); }

        public void SetImageDrawable(Drawable drawable) { Drawable = drawable; }

        public void SetImageBitmap(Bitmap bm) { Drawable = new BitmapDrawable(bm); }

        /// <summary>
        /// The scale type is not kept in this stub; Android stores it and uses it when drawing the
        /// image.
        /// </summary>
        public void SetScaleType(ScaleType scaleType) { }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
    }

    public class ProgressBar : View
    {
        private int progress;

        public ProgressBar(Context context) : base(context) { }

        /// <summary>
        /// Lowering Max here leaves a larger Progress unchanged, whereas Android's setMax also
        /// clamps the current progress down to the new maximum.
        /// </summary>
        public int Max { get; set; } = 100;

        public virtual int Progress
        {
            get => progress;
            set { progress = Math.Max(0, Math.Min(Max, value)); }
        }
    }

    public class SeekBar : ProgressBar
    {
        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar; Progress = progress; FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }

            public int Progress { get; }

            public bool FromUser { get; }
        }

        public SeekBar(Context context) : base(context) { }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }

            public SeekBar SeekBar { get; }
        }

        /// <summary> Raised when the user lets go of the bar. </summary>
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        public override int Progress
        {
            get => base.Progress;
            set { SetProgress(value, false); }
        }

        private void SetProgress(int value, bool fromUser)
        {
            int old = base.Progress;
            base.Progress = value;
            if (old != base.Progress) ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, base.Progress, fromUser));
        }

        /// <summary> A user's drag to `progress` (what the host does): progress changed from the user, then let go. </summary>
        public void Drag(int progress)
        {
            // Unlike Android, no start-of-touch notification comes before the change, since this
            // stub has no StartTrackingTouch event.
            SetProgress(progress, true);
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
        }
    }

    /// <summary> Nothing is played: it remembers the video and whether it was started. </summary>
    public class VideoView : View
    {
        public VideoView(Context context) : base(context) { }

        public Android.Net.Uri VideoUri { get; private set; }

        public bool IsPlaying { get; private set; }

        public void SetVideoURI(Android.Net.Uri uri) { VideoUri = uri; }

        public void Start() { IsPlaying = true; }
    }
}
