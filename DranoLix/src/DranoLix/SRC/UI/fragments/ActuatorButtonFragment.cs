/*
 * Actuator screen with a single action button. The layout ID goes to ActuatorBaseFragment, InitUI
 * looks up the button, and InitUiEvent attaches a handler that shows a short toast. InitUiEvent
 * does nothing unless InitUI has already found the button, so InitUI must run first.
 */
namespace DranoLix.SRC.UI.fragments {
    using Android.Content;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using System;

    public class ActuatorButtonFragment : ActuatorBaseFragment {
        protected Button btnAct;

        public ActuatorButtonFragment() : base(Resource.Layout.ActuatorButtonLayout) { }

        public ActuatorButtonFragment(int layoutResourceId) : base(layoutResourceId) { }

        protected override void InitUI(View v) {
            if (v == null)
                return;
            btnAct = v.FindViewById<Button>(Resource.Id.btnAct);
        }

        protected override void InitUiEvent() {
            if(btnAct != null) {
                btnAct.Click += BtnAct_Click;
            }
        }

        private void BtnAct_Click(object sender, EventArgs e) {
            Toast.MakeText(mContext, "ACT EXECUTED !", ToastLength.Short).Show();
        }
    }
}
