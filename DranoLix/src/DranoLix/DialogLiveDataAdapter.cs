/*
 * Adapts a list of live-data item names to plain TextViews. Each row is yellow when its position
 * appears in the selected-position array and white otherwise.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace DranoLix
{
    /// <summary>
    /// Rows of the live data selection dialog: one item name per row, the items already shown in
    /// a slot in yellow.
    /// </summary>
    public class DialogLiveDataAdapter : BaseAdapter
    {
        private Context mContext;
        private IList<string> mList;
        /// <summary>
        /// DialogLiveDataFragment passes its own array, so slot changes it makes show up on the
        /// next GetView. Null entries mark empty slots and match no row.
        /// </summary>
        private Int32?[] mSelectedPosition;

        public DialogLiveDataAdapter(Context context, IList<string> list, Int32?[] selectedPosition)
        {
            mContext = context;
            mList = list;
            mSelectedPosition = selectedPosition;
        }

        public override int Count
        {
            get { return mList == null ? 0 : mList.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return mList[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Reuses the recycled view when it is a TextView, so text and color are set again on
            // every call.
            TextView tv = convertView as TextView;
            if (tv == null)
            {
                tv = new TextView(mContext);
                tv.TextSize = 18;
            }
            tv.Text = mList[position];
            tv.SetTextColor(Array.IndexOf(mSelectedPosition, position) >= 0 ? Color.Yellow : Color.White);
            return tv;
        }
    }
}
