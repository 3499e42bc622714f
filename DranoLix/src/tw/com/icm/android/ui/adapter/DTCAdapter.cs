/*
 * Supplies the rows of a DTC list, one TextView per entry showing the display code and name.
 * Count, GetItem and GetView all read the caller's list by position.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using CaldaRel.Data;

namespace tw.com.icm.android.ui.adapter
{
    /// <summary>
    /// Rows of the DTC list: display code and name. The list is the caller's, read on each bind.
    /// </summary>
    public class DTCAdapter : BaseAdapter
    {
        private Context mContext;
        private IList<DtcData> mList;

        public DTCAdapter(Context context, IList<DtcData> list)
        {
            mContext = context;
            mList = list;
        }

        public override int Count
        {
            // A null list counts as empty, but GetItem and GetView index the list without a null
            // check, so they rely on no row being asked for while Count is 0.
            get { return mList == null ? 0 : mList.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // The item is the display code only, without the name that the row shows.
            return mList[position].DtcCodeForDisplay;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused only if it is a TextView. Size and colour are set once,
            // when the row is created, and a reused row only gets new text.
            TextView tv = convertView as TextView;
            if (tv == null)
            {
                tv = new TextView(mContext);
                tv.TextSize = 18;
                tv.SetTextColor(Color.White);
            }
            tv.Text = mList[position].DtcCodeForDisplay + "  " + mList[position].DtcName;
            return tv;
        }
    }
}
