using Android.Content;
using Android.Widget;

namespace tw.com.icm.android.ui.custom
{
    /// <summary>
    /// ToggleButton carrying the position it takes when a row of buttons is sorted.
    /// </summary>
    public class OrderToggleButton : ToggleButton
    {
        public uint DisplayOrder { get; set; }

        public OrderToggleButton(Context context) : base(context)
        {
        }
    }
}
