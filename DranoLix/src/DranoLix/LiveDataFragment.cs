/*
 * Drives the live data screen: an RPM gauge view, four tappable tiles whose chosen items are
 * tracked in static position fields, and four status icons for fuel system status, fuel trim and
 * oxygen sensors. Each incoming value goes through IsDataChanged, so an icon is swapped only when
 * its value changes, and the swap is posted to the UI thread. Tapping a tile opens
 * DialogLiveDataFragment seeded with the stored selection. LiveDataGaugesFragment calls
 * ChangeGaugeByChoice to replace the chart gauge series. Static members (Instance, the positions
 * and the gauge view) are shared with other classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using CaldaRel.Data;
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Styles;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Content;

namespace DranoLix
{
    public class LiveDataFragment : Fragment, View.IOnClickListener, DialogLiveDataFragment.LdDidalogCallBack, LiveDataGaugesFragment.OkButtonClickCallBack
    {
        public static LiveDataFragment Instance;
        public UIUpdateHandler UpdateTimerValue;
        private LiveDataObj liveDataObj;
        private DialogLiveDataFragment ldDialogFragment;
        /// <summary>
        /// One nullable slot per tile. OnClick passes the slots to the dialog only when slot 0 is
        /// set.
        /// </summary>
        private Int32?[] selectedPosition = new int?[4];

        /// <summary>
        /// Gauge scaling data. OnCreate sets ID 2, MultipleRate 1000 and MaxValue 8, which
        /// FixGaugeValue uses.
        /// </summary>
        public CaldaRel.Data.DmData dmData = new CaldaRel.Data.DmData();
        /// <summary>
        /// -1 until a gauge is chosen. LiveDataGaugesFragment compares against it to skip
        /// reselecting the same item.
        /// </summary>
        public int indexOfGauge=-1;

        private static List<int> mLiveDataPosition = new List<int>(); //儲存目前live data 被選取的位置的list
        private static List<int> mLiveDataIDs = new List<int>(); //目前live data 被選取的list

        public static List<int> LiveDataPositions
        {
            get { return mLiveDataPosition; }
        }

        private static int leftTop;
        public static int LetfTopPos { get { return leftTop; } }

        private static int rightTop;
        public static int RightTopPos { get { return rightTop; } }

        private static int leftBottom;
        public static int LeftBottomPos { get { return leftBottom; } }

        private static int rightBottom;
        public static int RightBottomPos { get { return rightBottom; } }

        /// <summary>
        /// Rebuilds the list in the fixed order leftTop, rightTop, leftBottom, rightBottom, so a
        /// list index identifies a tile. The list is cleared first, so it always holds exactly four
        /// entries. The parameters shadow the static fields, which is why the class name qualifies
        /// them.
        /// </summary>
        public void SettingLvDataPos(int leftTop, int rightTop, int leftBottom, int rightBottom)
        {
            mLiveDataPosition.Clear();

            LiveDataFragment.leftTop = leftTop;
            LiveDataFragment.rightTop = rightTop;
            LiveDataFragment.leftBottom = leftBottom;
            LiveDataFragment.rightBottom = rightBottom;

            mLiveDataPosition.Add(leftTop);
            mLiveDataPosition.Add(rightTop);
            mLiveDataPosition.Add(leftBottom);
            mLiveDataPosition.Add(rightBottom);
        }

        /// <summary>
        /// A null property is ignored and the previous choice is kept. Otherwise the old gauge
        /// series is removed and NewGauge's result is added. An exception from the add is written
        /// to the console instead of being thrown.
        /// </summary>
        public void ChangeGaugeByChoice(DmData property, int indexOfGauge)
        {
            if (property != null)
            {
                this.dmData = property;
                this.indexOfGauge = indexOfGauge;
            }
            else
                return;

            Console.WriteLine("移除gauge");
            tChart.Series.Remove(gauge);

            Console.WriteLine("加入新gauge");
            try
            {
                tChart.Series.Add(NewGauge(property));
            }
            catch (Exception ex)
            {
                Console.WriteLine("erroee"+ex.StackTrace);
            }
        }

        Steema.TeeChart.Styles.CircularGauge gauge;
        Steema.TeeChart.TChart tChart;
        private TextView tvUnit;

        /// <summary>
        /// Reuses the existing gauge object rather than creating one. It clears the gauge, then
        /// sets the header, the unit label, the range and the axis increment. A missing minimum or
        /// maximum becomes 0. It returns null while no gauge exists, and it writes to tvUnit, which
        /// UnitView creates.
        /// </summary>
        private CircularGauge NewGauge(DmData property)
        {
            if (gauge != null)
            {
                tChart.Header.Text = property.Name;
                tvUnit.Text = property.ChartDisplayText;
                gauge.Clear();

                if (property.MinValue.HasValue)
                    gauge.Minimum = (double)property.MinValue;
                else
                    gauge.Minimum =0;

                if (property.MaxValue.HasValue)
                    gauge.Maximum = (double)property.MaxValue;
                else
                    gauge.Maximum = 0;

                gauge.Axis.Increment = property.ScaleInterval;
            }
            else
                return null;
            return gauge;
        }

        /// <summary>
        /// Starts with tiles 0, 1, 2 and 3, then tells the state machine to resend the live data
        /// command. The dmData defaults set here drive FixGaugeValue.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mActivity = Activity;
            mContext = Activity;
            Instance = this;

            var mLvDataIds = StateMachine.DataModel.AllEcuLvIds;

            SettingLvDataPos(0, 1, 2, 3);

            StateMachine.Instance.SendMessage(StateMachineStatus.Resend_LvCmd_Ack);
            dmData.ID = 2;
            dmData.MultipleRate = 1000;
            dmData.MaxValue = 8;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            InitView(inflater, container);
            return view;
        }

        /// <summary>
        /// The null check is needed because the gauge view is static and exists only after
        /// InitView.
        /// </summary>
        public void SetGaugeValue(float value)
        {
            if (mRpmGaugeView != null)
                mRpmGaugeView.SetTargetValue(value);
        }


        /// <summary>
        /// Divides by MultipleRate, then caps the result at MaxValue. Example with the OnCreate
        /// defaults: raw 3500 becomes 3.5, and raw 9500 becomes 9.5, capped to 8. If MaxValue is
        /// null, the lifted comparison is false and no cap applies.
        /// </summary>
        float FixGaugeValue(float value)
        {
            value = value / (float)dmData.MultipleRate;

            if (value > dmData.MaxValue)
                value = (float)dmData.MaxValue;
            return value;
        }

        /// <summary>
        /// Static, so the view from the most recent InitView is the one SetGaugeValue drives.
        /// </summary>
        private static LiveDataRPMGaugeView mRpmGaugeView;
        View view;
        Context mContext;
        Activity mActivity;

        ImageView imgFuelStatus1, imgFuelStatus2, imgShortTermFuelTrimBank1, imgShortTermFuelTrimBank2;

        /// <summary>
        /// Drawables are loaded before any icon can be set. Click listeners are attached only in
        /// communication mode, so the tiles do not respond otherwise.
        /// </summary>
        private void InitView(LayoutInflater inflater, ViewGroup container)
        {
            InitDrawable();

            view = inflater.Inflate(Resource.Layout.fg_live_data, container, false);

            mRpmGaugeView = view.FindViewById<LiveDataRPMGaugeView>(Resource.Id.livedata_gauge);
            mRpmGaugeView.SetTargetValue(0);

            liveDataObj = new LiveDataObj(view, mContext);

            if (StateMachine.Instance.IsUseCommunicationMode)
            {
                liveDataObj.RlLeftTop.SetOnClickListener(this);
                liveDataObj.RlRightTop.SetOnClickListener(this);
                liveDataObj.RlLeftBottom.SetOnClickListener(this);
                liveDataObj.RlRightBottom.SetOnClickListener(this);
            }

            imgFuelStatus1 = view.FindViewById<ImageView>(Resource.Id.img_fuel_status_1);
            imgFuelStatus2 = view.FindViewById<ImageView>(Resource.Id.img_fuel_status_2);
            imgShortTermFuelTrimBank1 = view.FindViewById<ImageView>(Resource.Id.img_short_term_fuel_trim_bank_1);
            imgShortTermFuelTrimBank2 = view.FindViewById<ImageView>(Resource.Id.img_short_term_fuel_trim_bank_2);
        }


        /// <summary>
        /// Builds the "x1000" unit label at a 100 by 100 margin. It also stores the label in
        /// tvUnit, which NewGauge later rewrites.
        /// </summary>
        private TextView UnitView()
        {
            tvUnit = new TextView(mContext);
            tvUnit.Text = "x1000";
            tvUnit.SetTextColor(Color.White);
            tvUnit.TextSize = 12;

            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            layoutParams.LeftMargin = 100;
            layoutParams.TopMargin = 100;
            tvUnit.LayoutParameters = layoutParams;

            return tvUnit;
        }

        Drawable drNone, drClFaultRed, drClGreen, drOlDriveOrange, drOlFaultRed, drOlOrange, drLeanBlue, drLeanGray, drRichRed;
        private void InitDrawable()
        {
            drNone = Resources.GetDrawable(Resource.Drawable.ic_none);
            drClFaultRed = Resources.GetDrawable(Resource.Drawable.ic_cl_fault_red);
            drClGreen = Resources.GetDrawable(Resource.Drawable.ic_cl_green);
            drOlDriveOrange = Resources.GetDrawable(Resource.Drawable.ic_ol_drive_orange);
            drOlFaultRed = Resources.GetDrawable(Resource.Drawable.ic_ol_fault_red);
            drOlOrange = Resources.GetDrawable(Resource.Drawable.ic_ol_orange);
            drLeanBlue = Resources.GetDrawable(Resource.Drawable.ic_lean_blue);
            drLeanGray = Resources.GetDrawable(Resource.Drawable.ic_lean_gray);
            drRichRed = Resources.GetDrawable(Resource.Drawable.ic_rich_red);
        }

        /// <summary>
        /// The trim and oxygen previous values start at -9999, so their first reading always counts
        /// as a change. The fuel status previous values start at 0, so a first status of 0 counts
        /// as unchanged and the icon keeps its layout image.
        /// </summary>
        float fuel1StatusPrevValue;
        float fuel1StatusCurrentValue;
        float fuel2StatusPrevValue;
        float fuel2StatusCurrentValue;
        float fuelTrimBank1PrevValue = -9999.0f;
        float fuelTrimBank1CurrentValue;
        float fuelTrimBank2PrevValue = -9999.0f;
        float fuelTrimBank2CurrentValue;
        float oxygenBank1PrevValue = -9999.0f;
        float oxygenBank1CurrentValue;
        float oxygenBank2PrevValue = -9999.0f;
        float oxygenBank2CurrentValue;

        /// <summary>
        /// Always stores newValue in currentValue, but updates prevValue only when the value
        /// differs. Example: prev 2 and new 2 returns false; new 4 sets prev to 4 and returns true.
        /// float.Equals treats NaN as equal to NaN, so repeated NaN counts as unchanged.
        /// </summary>
        public bool IsDataChanged(ref float prevValue, ref float currentValue, float newValue)
        {
            currentValue = newValue;
            if (currentValue.Equals(prevValue))
            {
                return false;
            }
            prevValue = currentValue;
            return true;
        }

        /// <summary>
        /// Maps the first fuel system status code to its icon.
        /// </summary>
        public void SetFuel1StatusImage(float value)
        {
            if (!IsDataChanged(ref fuel1StatusPrevValue, ref fuel1StatusCurrentValue, value))
            {
                return;
            }
            Drawable dr = null;
            // The value is truncated to int. Codes outside 0, 1, 2, 4, 8 and 16 leave the icon
            // unchanged, although they are still recorded as the previous value.
            switch ((int)value)
            {
                case 0:
                    dr = drNone;
                    break;
                case 1:
                    dr = drOlOrange;
                    break;
                case 2:
                    dr = drClGreen;
                    break;
                case 4:
                    dr = drOlDriveOrange;
                    break;
                case 8:
                    dr = drOlFaultRed;
                    break;
                case 16:
                    dr = drClFaultRed;
                    break;
            }
            if (dr != null)
            {
                SetDrawableImage(imgFuelStatus1, dr);
            }
        }

        /// <summary>
        /// Uses the same code-to-icon mapping as SetFuel1StatusImage, applied to the second status
        /// icon.
        /// </summary>
        public void SetFuel2StatusImage(float value)
        {
            if (!IsDataChanged(ref fuel2StatusPrevValue, ref fuel2StatusCurrentValue, value))
            {
                return;
            }
            Drawable dr = null;
            switch ((int)value)
            {
                case 0:
                    dr = drNone;
                    break;
                case 1:
                    dr = drOlOrange;
                    break;
                case 2:
                    dr = drClGreen;
                    break;
                case 4:
                    dr = drOlDriveOrange;
                    break;
                case 8:
                    dr = drOlFaultRed;
                    break;
                case 16:
                    dr = drClFaultRed;
                    break;
            }
            if (dr != null)
            {
                SetDrawableImage(imgFuelStatus2, dr);
            }
        }

        /// <summary>
        /// The sign of the trim picks the icon: 0 shows gray, positive shows rich red and negative
        /// shows lean blue. For example, 3.1 gives rich red. Every branch assigns a drawable, so
        /// the null check always passes.
        /// </summary>
        public void SetFuelTrimBank1Image(float value)
        {
            if (!IsDataChanged(ref fuelTrimBank1PrevValue, ref fuelTrimBank1CurrentValue, value))
            {
                return;
            }
            Drawable dr = null;
            if (value == 0)
            {
                dr = drLeanGray;
            }
            else if (value > 0)
            {
                dr = drRichRed;
            }
            else
            {
                dr = drLeanBlue;
            }
            if (dr != null)
            {
                SetDrawableImage(imgShortTermFuelTrimBank1, dr);
            }
        }

        /// <summary>
        /// Same sign rule as bank 1, applied to the bank 2 trim icon.
        /// </summary>
        public void SetFuelTrimBank2Image(float value)
        {
            if (!IsDataChanged(ref fuelTrimBank2PrevValue, ref fuelTrimBank2CurrentValue, value))
            {
                return;
            }
            Drawable dr = null;
            if (value == 0)
            {
                dr = drLeanGray;
            }
            else if (value > 0)
            {
                dr = drRichRed;
            }
            else
            {
                dr = drLeanBlue;
            }
            if (dr != null)
            {
                SetDrawableImage(imgShortTermFuelTrimBank2, dr);
            }
        }

        /// <summary>
        /// Draws into the same view as SetFuelTrimBank1Image, so whichever call runs last is shown.
        /// For id 0x90, values above 0.45 are rich; for id 0xC6, values below 1 are rich. Example:
        /// 0.6 with 0x90 gives rich red, and 0.8 with 0xC6 gives rich red. Any other id leaves the
        /// icon unchanged, but the value is still recorded.
        /// </summary>
        public void SetOxygenBank1Image(int lvId, float value)
        {
            if (!IsDataChanged(ref oxygenBank1PrevValue, ref oxygenBank1CurrentValue, value))
            {
                return;
            }

            Drawable dr = null;
            switch (lvId)
            {
                case 0x90:
                    if (value > 0.45f)
                    {
                        dr = drRichRed;
                    }
                    else
                    {
                        dr = drLeanBlue;
                    }
                    break;
                case 0xC6:
                    if (value < 1)
                    {
                        dr = drRichRed;
                    }
                    else
                    {
                        dr = drLeanBlue;
                    }
                    break;
            }
            if (dr != null)
            {
                SetDrawableImage(imgShortTermFuelTrimBank1, dr);
            }
        }

        /// <summary>
        /// Same rule as bank 1 using ids 0x98 and 0xCE, drawn into the bank 2 trim view.
        /// </summary>
        public void SetOxygenBank2Image(int lvId, float value)
        {
            if (!IsDataChanged(ref oxygenBank2PrevValue, ref oxygenBank2CurrentValue, value))
            {
                return;
            }

            Drawable dr = null;
            switch (lvId)
            {
                case 0x98:
                    if (value > 0.45f)
                    {
                        dr = drRichRed;
                    }
                    else
                    {
                        dr = drLeanBlue;
                    }
                    break;
                case 0xCE:
                    if (value < 1)
                    {
                        dr = drRichRed;
                    }
                    else
                    {
                        dr = drLeanBlue;
                    }
                    break;
            }
            if (dr != null)
            {
                SetDrawableImage(imgShortTermFuelTrimBank2, dr);
            }
        }

        /// <summary>
        /// Ignores a null view, for example before InitView, or a null drawable. The change is
        /// posted to the UI thread so any thread may call this.
        /// </summary>
        private void SetDrawableImage(ImageView imgView, Drawable drImage)
        {
            if (imgView == null || drImage == null)
            {
                return;
            }
            mActivity.RunOnUiThread(() => {
                imgView.SetImageDrawable(drImage);
            });
        }

        /// <summary>
        /// The clicked tile's Tag is passed as a string, and a null tag becomes an empty string.
        /// Stored slots are converted to strings only when slot 0 is set, and null slots stay null.
        /// This fragment is registered as the dialog's target before the dialog is shown.
        /// </summary>
        public void OnClick(View v)
        {
            string[] storedSelected = null;
            string tag = v.Tag + "";

            if (selectedPosition[0] != null)
            {
                storedSelected = new string[selectedPosition.Length];
                for (int i = 0; i < selectedPosition.Count(); i++)
                {
                    if (selectedPosition[i] != null)
                    {
                        storedSelected[i] = selectedPosition[i].ToString();
                    }
                }
            }
            else
            {
                storedSelected = null;
            }

            ldDialogFragment = DialogLiveDataFragment.NewInstance(storedSelected, tag);
            ldDialogFragment.SetTargetFragment(this, 0);
            ldDialogFragment.Show(FragmentManager, "liveDataDialogFragment");
        }

        public void StoreSelectedCheckBox(Int32?[] position)
        {
            selectedPosition = position;
        }

        // 自動把 LiveDataPosition 的值轉移到 selectedPosition
        public void StoreSelectedCheckBox()
        {
            // ToArray makes a new array, so later changes to the position list do not alter the
            // stored selection.
            selectedPosition = LiveDataFragment.mLiveDataPosition.Cast<Int32?>().ToArray();
        }

        public void DisplayLiveDataByLocation(String location)
        {
        }

        public static IList<int> ChoicedPositions
        {
            get { return mLiveDataPosition; }
        }

        /// <summary>
        /// An unknown location changes no field, but the list is still rebuilt in tile order.
        /// </summary>
        public static void ResetChoicedPositions(String location, int position) 
        {
            switch (location)
            {
                case "leftTop": leftTop = position; break;
                case "rightTop": rightTop = position; break;
                case "leftBottom": leftBottom = position; break;
                case "rightBottom": rightBottom = position; break;
            }

            mLiveDataPosition.Clear();

            mLiveDataPosition.Add(leftTop);
            mLiveDataPosition.Add(rightTop);
            mLiveDataPosition.Add(leftBottom);
            mLiveDataPosition.Add(rightBottom);
        }

        /// <summary>
        /// Null until a tile has been tapped and the dialog created.
        /// </summary>
        public DialogLiveDataAdapter Adapter
        {
            get
            {
                if (ldDialogFragment == null)
                    return null;

                return ldDialogFragment.Adapter;
            }
        }

        public LiveDataObj LiveDataObject
        {
            get { return liveDataObj; }
        }

        /// <summary>
        /// Forwards only after the dialog has been opened at least once.
        /// </summary>
        public void StartLvCommunication()
        {
            if (ldDialogFragment != null)
            {
                ldDialogFragment.StartLvCommuncation();
            }
        }

        public override void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);
        }

        public delegate void UIUpdateHandler();
    }
}
