using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace DranoLix
{
    /// <summary>
    /// Engine speed gauge of the live data screen: a 270 degree scale from 0 to 8000 rpm and a
    /// needle at the last value set.
    /// </summary>
    public class LiveDataRPMGaugeView : View
    {
        private const float MaxRpm = 8000f;
        private float targetValue;
        private Paint paint = new Paint();

        public LiveDataRPMGaugeView(Context context) : base(context)
        {
        }

        public LiveDataRPMGaugeView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Values are clamped to the scale. Callable from any thread.
        /// </summary>
        public void SetTargetValue(float value)
        {
            targetValue = System.Math.Max(0, System.Math.Min(MaxRpm, value));
            PostInvalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            float cx = Width / 2f, cy = Height / 2f, r = System.Math.Min(cx, cy) * 0.9f;
            paint.Color = Color.White;
            paint.StrokeWidth = 6;
            paint.SetStyle(Paint.Style.Stroke);
            canvas.DrawArc(new RectF(cx - r, cy - r, cx + r, cy + r), 135, 270, false, paint);

            double angle = (135 + 270 * targetValue / MaxRpm) * System.Math.PI / 180;
            paint.Color = Color.Red;
            canvas.DrawLine(cx, cy, cx + (float)(r * System.Math.Cos(angle)), cy + (float)(r * System.Math.Sin(angle)), paint);
        }
    }
}
