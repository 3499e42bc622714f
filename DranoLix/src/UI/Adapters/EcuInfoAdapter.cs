/*
 * Binds a list of EcuInfoData items to RecyclerView rows, showing each item's Name and
 * DisplayValue in two text views. Refresh replaces the list and asks the RecyclerView to redraw
 * every row.
 */
using System;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Android.Content;
using CommonLib.CaldaRel.Data;
using static StateMachine;

namespace UI.Adapters
{
    public class EcuInfoAdapter : RecyclerView.Adapter
    {
        public List<EcuInfoData> mData;
        Context context;
        int row_Height;

        public EcuInfoAdapter(List<EcuInfoData> data, Context context) : base()
        {
            mData = data;
            this.context = context;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(context).Inflate(Resource.Layout.layout_item_lst_ecu, parent, false);

            var height = itemView.MeasuredHeight;
            ViewHolder holder = new ViewHolder(itemView);

            if (row_Height == 0)
            {
                row_Height = parent.Height / mData.Count;
            }

            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var myHolder = holder as ViewHolder;
            myHolder.tvItem.Text = mData[position].Name;
            myHolder.tvValue.Text = mData[position].DisplayValue;
        }

        /// <summary>
        /// Keeps the caller's list itself rather than a copy; NotifyDataSetChanged rebinds all
        /// visible rows from it.
        /// </summary>
        public void Refresh(List<EcuInfoData> datas)
        {
            if (mData != null)
            {
                mData = null;
            }
            mData = datas;
            NotifyDataSetChanged();
        }
        public override int ItemCount
        {
            get { return mData.Count; }
        }

        /// <summary>
        /// Each position becomes its own view type, so RecyclerView reuses a holder only for the
        /// row it was created for.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return position;
        }

        public class ViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
        {
            public TextView tvItem;
            public TextView tvValue;
            public ViewHolder(View v) : base(v)
            {
                tvItem = (TextView)v.FindViewById(Resource.Id.tvEcuItem);
                tvValue = (TextView)v.FindViewById(Resource.Id.tvEcuValue);
                v.SetOnClickListener(this);
            }
            /// <summary>
            /// Only logs the tapped position.
            /// </summary>
            public void OnClick(View v)
            {
                int pos = base.Position;
                System.Console.WriteLine("Current Pos : {0} be Clicked.", pos);
            }
        }
    }
}
