using Android.Content;
using Android.Util;
using Android.Widget;

namespace tw.icm.com.AndroidOS.UI
{
    /// <summary>
    /// TextView that shrinks its text size until the text fits its width.
    /// </summary>
    public class AutoResizeTextView : TextView
    {
        private const float MinTextSizePx = 8;

        public AutoResizeTextView(Context context) : base(context)
        {
        }

        public AutoResizeTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            FitText(this, w);
        }

        /// <summary>
        /// Lowers the size one pixel at a time; a view with no width yet is left alone.
        /// </summary>
        internal static void FitText(TextView view, int width)
        {
            float available = width - view.PaddingLeft - view.PaddingRight;
            if (available <= 0 || view.Text == null) return;
            float size = view.TextSize;
            while (size > MinTextSizePx && view.Paint.MeasureText(view.Text) > available)
            {
                size -= 1;
                view.SetTextSize(ComplexUnitType.Px, size);
            }
        }
    }
}
