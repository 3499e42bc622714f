using Android.Content;
using Android.Util;
using Android.Widget;

namespace tw.icm.com.AndroidOS.UI
{
    /// <summary>
    /// Button whose label shrinks until it fits the button's width.
    /// </summary>
    public class AutoFitButton : Button
    {
        public AutoFitButton(Context context) : base(context)
        {
        }

        public AutoFitButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            AutoResizeTextView.FitText(this, w);
        }
    }
}
