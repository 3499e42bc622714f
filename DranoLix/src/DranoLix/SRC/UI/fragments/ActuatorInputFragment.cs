/*
 * Gives an input-type actuator screen: an EditText for the value and an execute button. InitUI
 * finds both views, hooks a focus logger and applies the input settings for icmActInputType
 * through ChangeActInputUiControl. InitUiEvent wires the button, whose click shows a short toast
 * and then hides the soft keyboard through CloseKeyboard. mContext and mActivity come from the
 * base fragment.
 */
using System;

using Android.Content;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using ZalteVio.Services;

using tw.com.icm.android.ui.custom;

namespace DranoLix.SRC.UI.fragments
{
    /// <summary>
    /// Actuator 各測試項目，此 Fragment 是輸入型 act 的操作介面。
    /// </summary>
    public class ActuatorInputFragment : ActuatorBaseFragment
    {
        protected Button btnAct;
        protected EditText etActInput;

        /// <summary>
        /// Starts in hex mode, so InitUI applies the hex filter and flags unless a subclass changes
        /// this field first.
        /// </summary>
        protected IcmActInputType icmActInputType = IcmActInputType.Hex;
        protected HexInputFilter hexInputFilter = new HexInputFilter();

        public ActuatorInputFragment() : base(Resource.Layout.fragment_act_input)
        {

        }

        public ActuatorInputFragment(int layoutResourceId) : base(layoutResourceId)
        {

        }

        /// <summary>
        /// Only the Hex case changes the EditText; every other mode leaves the layout's own input
        /// settings as they are. InitUI applies the mode once, so call this again after changing
        /// icmActInputType.
        /// </summary>
        protected void ChangeActInputUiControl()
        {
            switch (icmActInputType)
            {
                case IcmActInputType.None:
                    break;
                case IcmActInputType.Number:
                    break;
                case IcmActInputType.NumberWithFloating:
                    break;
                case IcmActInputType.Hex:
                    // SetFilters replaces the whole filter array, so any filters set in the layout
                    // are dropped.
                    this.etActInput.SetFilters(new IInputFilter[] { hexInputFilter });
                    this.etActInput.InputType = InputTypes.TextFlagCapCharacters | InputTypes.TextFlagNoSuggestions;
                    break;
                case IcmActInputType.Text:
                    break;
                case IcmActInputType.TextOnlyCap:
                    break;
                default:
                    return;
            }
        }

        protected override void InitUI(View v)
        {
            // Both views must exist in the inflated layout, because etActInput is used without a
            // null check.
            if (v == null) { return; }

            btnAct = v.FindViewById<Button>(Resource.Id.btnAct);
            etActInput = v.FindViewById<EditText>(Resource.Id.etActInput);
            etActInput.FocusChange += EtActInput_FocusChange;

            ChangeActInputUiControl();
        }

        void EtActInput_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            bool hasFocus = e.HasFocus;

            // The focus handler only logs the new focus state.
            Console.WriteLine("Act EditText is Focus : {0}", hasFocus);
        }

        protected override void InitUiEvent()
        {
            if (btnAct != null)
            {
                btnAct.Click += BtnAct_Click;
            }
        }

        void BtnAct_Click(object sender, EventArgs e)
        {
            Toast.MakeText(mContext, "ACT EXECUTED !", ToastLength.Short).Show();

            // The keyboard is hidden after the toast is queued, whichever view holds focus.
            CloseKeyboard();
        }

        /// <summary>
        /// 關閉所有可能在開啟的 Input 軟體鍵盤。
        /// </summary>
        protected void CloseKeyboard()
        {
            InputMethodManager imm = (InputMethodManager)mContext.GetSystemService(Context.InputMethodService);
            // CurrentFocus is null when no view has focus; then there is no window token to use.
            View focusedView = mActivity.CurrentFocus;
            if (focusedView == null) { return; }
            // Flags of 0 hide the keyboard without special conditions, using the focused view's
            // window token.
            imm.HideSoftInputFromWindow(focusedView.WindowToken, 0);
        }
    }
}
