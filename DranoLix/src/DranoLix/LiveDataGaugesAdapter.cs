/*
 * Turns a list of DmData items into one-line text rows for a list widget, each row showing the
 * item's name followed by its unit in parentheses.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using CaldaRel.Data;

namespace DranoLix
{
    /// <summary>
    /// Rows of the gauge choice dialog: the name and unit of each live data item.
    /// </summary>
    public class LiveDataGaugesAdapter : BaseAdapter
    {
        private Context mContext;
        private IList<DmData> mList;

        public LiveDataGaugesAdapter(Context context, IList<DmData> list)
        {
            mContext = context;
            mList = list;
        }

        public override int Count
        {
            // A null list gives zero rows rather than an exception.
            get { return mList == null ? 0 : mList.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return mList[position].Name;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            TextView tv = convertView as TextView;
            // Text size and white colour are set only on new views; recycled views keep the
            // settings they already have.
            if (tv == null)
            {
                tv = new TextView(mContext);
                tv.TextSize = 18;
                tv.SetTextColor(Color.White);
            }
            // For example, Name "RPM" with Unit "rpm" shows as "RPM (rpm)".
            tv.Text = mList[position].Name + " (" + mList[position].Unit + ")";
            return tv;
        }
    }
}
