/*
 * Feeds a list of LogObj records into an Android list view, building one row per record from the
 * MonitorValueCell layout. Rows are recycled. The first time a row view is made, its child views
 * are looked up once and cached in a MyViewHolder stored as the view's tag, and later calls reuse
 * that holder. Every bind then reapplies the shaders and the digital font and copies the record's
 * title, unit, value and value unit, showing empty text for null fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using DranoLix;

namespace TheUI
{
    /// <summary>
    /// 動作紀錄
    /// </summary>
    public class LogAdapter : BaseAdapter
    {
        private IList<LogObj> mList = null;
        private Context mContext = null;
        private Typeface typeDigital7;

        public LogAdapter(Context context, IList<LogObj> list)
        {
            mList = list;
            mContext = context;
            // The font is loaded from assets once per adapter and shared by every row it builds.
            typeDigital7 = Typeface.CreateFromAsset(mContext.Assets, "fonts/digital_7.ttf");
        }

        public override int Count
        {
            get
            {
                // A null list is shown as an empty list rather than failing.
                if (mList != null)
                    return mList.Count();
                return 0;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // ElementAt indexes an IList directly; the record is handed to the list view as a Java
            // object.
            return mList.ElementAt(position);
        }

        public override long GetItemId(int position)
        {
            // The position doubles as the row ID, so IDs follow list order.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MyViewHolder holder = null;
            if (convertView == null)
            {
                convertView = LayoutInflater.From(mContext).Inflate(Resource.Layout.MonitorValueCell, null);
                holder = new MyViewHolder();
                holder.title = convertView.FindViewById<TextView>(Resource.Id.title);
                holder.unit = convertView.FindViewById<TextView>(Resource.Id.unit);
                holder.value = convertView.FindViewById<TextView>(Resource.Id.value);
                holder.valUnit = convertView.FindViewById<TextView>(Resource.Id.valUnit);
                holder.line = convertView.FindViewById<ImageView>(Resource.Id.line);
                // The holder goes in the untyped Tag, and each text view is also stored under its
                // own resource ID as a key.
                convertView.Tag = holder;
                convertView.SetTag(Resource.Id.title, holder.title);
                convertView.SetTag(Resource.Id.unit, holder.unit);
                convertView.SetTag(Resource.Id.value, holder.value);
                convertView.SetTag(Resource.Id.valUnit, holder.valUnit);
            }
            else
            {
                holder = (MyViewHolder)convertView.Tag;
            }

            // Styling is applied on every bind, so new and recycled rows look the same.
            holder.title.Paint.SetShader(ShaderShader.TITLE_SILVER);
            holder.unit.Paint.SetShader(ShaderShader.TITLE_SILVER);
            holder.value.Typeface = typeDigital7;
            holder.value.Paint.SetShader(ShaderShader.VALUE_YELLOW);
            holder.title.Text = mList.ElementAt(position).Title == null ? "" : mList.ElementAt(position).Title;
            // Each view's Tag records the row position it currently shows.
            holder.title.Tag = position;
            holder.unit.Text = mList.ElementAt(position).Unit == null ? "" : mList.ElementAt(position).Unit;
            holder.unit.Tag = position;
            holder.value.Text = mList.ElementAt(position).Value == null ? "" : mList.ElementAt(position).Value;
            holder.value.Tag = position;
            holder.valUnit.Text = mList.ElementAt(position).ValUnit == null ? "" : mList.ElementAt(position).ValUnit;
            holder.valUnit.Paint.SetShader(ShaderShader.TITLE_SILVER);
            holder.valUnit.Tag = position;
            return convertView;
        }

        public class MyViewHolder : Java.Lang.Object
        {
            public TextView title;
            public TextView unit;
            public TextView value;
            public TextView valUnit;
            public ImageView line;
        }
    }
}
