/*
 * Binds a list of DmData items to RecyclerView rows showing a name, a formatted value and a unit.
 * Each row is coloured green, or red when the item is marked out of its standard range. During
 * binding, a standard range found in DataModel.IcmDbStandardValuesDict, keyed by item ID and
 * vehicle id, overwrites the item's MinValue and MaxValue. Refresh swaps in a new list and redraws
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
using CaldaRel.Data;
using CommonLib.CaldaRel.Data;
using static StateMachine;

namespace UI.Adapters
{
    public class DataMonitorAdapter : RecyclerView.Adapter
    {
        public List<DmData> mData;
        Context context;
        int row_Height;

        public DataMonitorAdapter(List<DmData> data, Context context) : base()
        {
            mData = data;
            this.context = context;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(context).Inflate(Resource.Layout.layout_item_lst_datamonitor_data, parent, false);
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

            string item = "";

            // Prefers the short name and falls back to the full name only when ShortName is the
            // empty string.
            if (!mData[position].ShortName.Equals(""))
            {
                item = mData[position].ShortName;
            }
            else
            {
                item = mData[position].Name;
            }

            myHolder.tvItem.Text = item;

            // 現在數值, GetDisplayValueString() for PC.Display
            float? value = mData[position].CurrentValue;
            // A missing current value is shown as 0.
            if (value == null)
                value = 0;

            PatternDisplayCollection displayType = mData[position].PatternDisplayCollection;
            string strValue = "";
            if (displayType == null || displayType.Count == 0)
            {
                // With no display patterns the number is formatted with the item's decimal count.
                strValue = StrConverter.ConvertToFloatString(value, mData[position].NumberOfDecimals);
            }
            else
            {
                // With display patterns the value is truncated to an int first (3.7 becomes 3) and
                // mapped to its text. If that text parses as a number, value takes it.
                strValue = displayType.GetDisplayValueString((decimal)(int)value, mData[position].NumberOfDecimals);
                float floatStrValue = 0;
                if (float.TryParse(strValue, out floatStrValue))
                {
                    value = floatStrValue;
                }
            }

            myHolder.tvValue.Text = strValue;

            // 單位
            string unit = mData[position].Unit;
            myHolder.tvUnit.Text = unit;

            // 上下標準値
            float? minValue = mData[position].MinValue;
            float? maxValue = mData[position].MaxValue;

            // The key is the ID text, "_", then the vehicle id, e.g. ID 12 with vehicle "A1"
            // gives "12_A1".
            string bretITSDBIDAndVehicleID = (mData[position].ID).ToString() + "_" + DataModel.VehicleIdValue;
            Dictionary<string, StandardValueData> bretIcmDbStandardValuesDict = DataModel.IcmDbStandardValuesDict;
            // When a standard entry exists for this ID and vehicle, its range replaces the item's
            // own and is stored back into the item, so the DmData carries that range afterwards.
            if (bretIcmDbStandardValuesDict.ContainsKey(bretITSDBIDAndVehicleID) == true)
            {
                StandardValueData bretStandardValueData = bretIcmDbStandardValuesDict[bretITSDBIDAndVehicleID];
                minValue = bretStandardValueData.MinValue;
                maxValue = bretStandardValueData.MaxValue;
                mData[position].MinValue = minValue;
                mData[position].MaxValue = maxValue;
            }

            // 顏色
            Android.Graphics.Color color = Android.Graphics.Color.Green;
            // Red only when the flag is explicitly false; both null and true leave the row green.
            if (mData[position].IsInStandardValueRange != null && (bool)mData[position].IsInStandardValueRange == false)
            {
                color = Android.Graphics.Color.Red;
            }

            myHolder.tvValue.SetTextColor(color);
            myHolder.tvUnit.SetTextColor(color);
        }
        /// <summary>
        /// Keeps the caller's list itself rather than a copy, so later changes to it appear after
        /// the next notify.
        /// </summary>
        public void Refresh(List<DmData> datas)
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
        /// Returning the position gives every row its own view type, so a holder is only ever
        /// reused for the same position.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return position;
        }

        public class ViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
        {
            public TextView tvItem;
            public TextView tvValue;
            public TextView tvUnit;
            public ViewHolder(View v) : base(v)
            {
                tvItem = (TextView)v.FindViewById(Resource.Id.tvDMItem);
                tvValue = (TextView)v.FindViewById(Resource.Id.tvDMValue);
                tvUnit = (TextView)v.FindViewById(Resource.Id.tvDMUnit);

                v.SetOnClickListener(this);
            }
            public void OnClick(View v)
            {
                // Only logs which adapter position was tapped.
                int pos = base.Position;
                System.Console.WriteLine("Current Pos : {0} be Clicked.", pos);
            }
        }
    }
}
