// Stand-in for Com.Aigestudio.Wheelpicker.WheelPicker (Xamarin binding of AigeStudio/WheelPicker), which no
// registry serves: a list of items with a selected position; selecting raises ItemSelected.
using System;
using System.Collections;
using Android.Content;

namespace Com.Aigestudio.Wheelpicker
{
    public class WheelPicker : global::Android.Views.View
    {
        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(WheelPicker p0, Java.Lang.Object p1, int p2) { P0 = p0; P1 = p1; P2 = p2; }

            /// <summary> The picker. </summary>
            public WheelPicker P0 { get; }

            /// <summary> The selected item. </summary>
            public Java.Lang.Object P1 { get; }

            /// <summary> Its position in Data. </summary>
            public int P2 { get; }
        }

        public WheelPicker(Context context) : base(context) { }

        public WheelPicker(Context context, global::Android.Util.IAttributeSet attrs) : base(context) { }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public IList Data { get; set; }

        public int SelectedItemPosition { get; private set; }

        public int ItemTextSize { get; set; }

        public int ItemTextColor { get; set; }

        public int SelectedItemTextColor { get; set; }

        public int IndicatorColor { get; set; }

        public int IndicatorSize { get; set; }

        public int CurtainColor { get; set; }

        public int VisibleItemCount { get; set; }

        public bool Curved { get; set; }

        /// <summary> A user's scroll to item `position` (what the host does): it is selected and ItemSelected raised. </summary>
        public void Scroll(int position)
        {
            SelectedItemPosition = position;
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, Data[position] as Java.Lang.Object ?? Data[position]?.ToString(), position));
        }

        public void SetIndicator(bool hasIndicator) { }

        public void SetAtmospheric(bool hasAtmospheric) { }

        public void SetCurtain(bool hasCurtain) { }
    }
}
