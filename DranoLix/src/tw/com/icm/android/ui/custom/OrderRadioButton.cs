using Android.Content;
using Android.Widget;

namespace tw.com.icm.android.ui.custom
{
    /// <summary>
    /// RadioButton carrying the position it takes when a group of buttons is sorted.
    /// </summary>
    public class OrderRadioButton : RadioButton
    {
        public uint DisplayOrder { get; set; }

        public OrderRadioButton(Context context) : base(context)
        {
        }
    }
}
