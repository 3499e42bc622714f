/*
 * Looks up the four slot containers and their title, value and unit text views once from an
 * inflated view, so other code can write to them through fields instead of calling FindViewById
 * again. Each container also gets a string tag naming its position, which code that receives the
 * container can read back to know which slot was touched.
 */
using Android.Content;
using Android.Views;
using Android.Widget;

namespace DranoLix
{
    /// <summary>
    /// The four value slots of the live data screen. Each slot's tag names its location, which
    /// LiveDataFragment passes to the selection dialog.
    /// </summary>
    public class LiveDataObj
    {
        public RelativeLayout RlLeftTop, RlRightTop, RlLeftBottom, RlRightBottom;
        public TextView TvLeftTopTitle, TvLeftTopValue, TvLeftTopUnit;
        public TextView TvRightTopTitle, TvRightTopValue, TvRightTopUnit;
        public TextView TvLeftBottomTitle, TvLeftBottomValue, TvLeftBottomUnit;
        public TextView TvRightBottomTitle, TvRightBottomValue, TvRightBottomUnit;

        /// <summary>
        /// The view must contain every id looked up below. FindViewById returns null for a missing
        /// id, and the Tag assignments that follow would then throw a NullReferenceException.
        /// </summary>
        public LiveDataObj(View view, Context context)
        {
            RlLeftTop = view.FindViewById<RelativeLayout>(Resource.Id.rlLeftTop);
            RlRightTop = view.FindViewById<RelativeLayout>(Resource.Id.rlRightTop);
            RlLeftBottom = view.FindViewById<RelativeLayout>(Resource.Id.rlLeftBottom);
            RlRightBottom = view.FindViewById<RelativeLayout>(Resource.Id.rlRightBottom);
            // The tags are the exact strings leftTop, rightTop, leftBottom and rightBottom, so any
            // code comparing a tag must use this spelling.
            RlLeftTop.Tag = "leftTop";
            RlRightTop.Tag = "rightTop";
            RlLeftBottom.Tag = "leftBottom";
            RlRightBottom.Tag = "rightBottom";

            // Each slot has three text views found by matching ids, which keeps each slot's title,
            // value and unit together.
            TvLeftTopTitle = view.FindViewById<TextView>(Resource.Id.tvLeftTopTitle);
            TvLeftTopValue = view.FindViewById<TextView>(Resource.Id.tvLeftTopValue);
            TvLeftTopUnit = view.FindViewById<TextView>(Resource.Id.tvLeftTopUnit);
            TvRightTopTitle = view.FindViewById<TextView>(Resource.Id.tvRightTopTitle);
            TvRightTopValue = view.FindViewById<TextView>(Resource.Id.tvRightTopValue);
            TvRightTopUnit = view.FindViewById<TextView>(Resource.Id.tvRightTopUnit);
            TvLeftBottomTitle = view.FindViewById<TextView>(Resource.Id.tvLeftBottomTitle);
            TvLeftBottomValue = view.FindViewById<TextView>(Resource.Id.tvLeftBottomValue);
            TvLeftBottomUnit = view.FindViewById<TextView>(Resource.Id.tvLeftBottomUnit);
            TvRightBottomTitle = view.FindViewById<TextView>(Resource.Id.tvRightBottomTitle);
            TvRightBottomValue = view.FindViewById<TextView>(Resource.Id.tvRightBottomValue);
            TvRightBottomUnit = view.FindViewById<TextView>(Resource.Id.tvRightBottomUnit);
        }
    }
}
