/*
 * Gives a choice-type actuator screen: a wheel picker filled with ON, OFF and NONE. The last item
 * the user selects is kept in selectedData and selectedPos. Until the user selects something they
 * stay at "" and -1.
 */
using System.Collections.Generic;

using Android.Views;
using Com.Aigestudio.Wheelpicker;

using ZalteVio.Services;

namespace DranoLix.SRC.UI.fragments
{
    /// <summary>
    /// Actuator 各測試項目，此 Fragment 是選擇型 act 的操作介面。
    /// </summary>
    public class ActuatorWheelFragment : ActuatorBaseFragment
    {
        protected WheelPicker wheelPicker;
        protected List<string> currentDatas = new List<string>() { "ON", "OFF", "NONE" };

        protected string selectedData = "";
        protected int selectedPos = -1;

        public ActuatorWheelFragment() : base(Resource.Layout.fragment_act_wheel)
        {

        }

        public ActuatorWheelFragment(int layoutResourceId) : base(layoutResourceId)
        {

        }

        protected override void InitUI(View v)
        {
            if (v == null) { return; }

            wheelPicker = v.FindViewById<WheelPicker>(Resource.Id.wheelPicker1);
            // The picker gets the currentDatas list itself, so subclasses must set their options
            // before InitUI runs.
            wheelPicker.Data = currentDatas;
        }

        protected override void InitUiEvent()
        {
            wheelPicker.ItemSelected += WheelPicker_ItemSelected;
        }

        void WheelPicker_ItemSelected(object sender, WheelPicker.ItemSelectedEventArgs e)
        {
            // P1 is the selected item and P2 its position in currentDatas.
            var data = (string)e.P1;
            var i = e.P2;

            selectedData = data;
            selectedPos = i;
        }
    }
}
