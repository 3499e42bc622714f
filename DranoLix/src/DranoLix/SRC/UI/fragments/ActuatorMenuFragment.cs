/*
 * Lists actuator test names under the ECU group buttons inherited from
 * EcuGroupSingleChoiceBaseFragment. A tap on any row opens the wheel actuator page in full screen.
 * Selecting a group replaces the list with a fixed set of fifteen names, whatever the group and
 * its ECU ids. RefreshListView also covers being called before InitUI has built the adapter.
 */
using System.Collections.Generic;

using Android.OS;
using Android.Views;
using Android.Widget;


namespace DranoLix.SRC.UI.fragments
{
    /// <summary>
    /// Actuator 功能的頁面。
    /// </summary>
    public class ActuatorMenuFragment : EcuGroupSingleChoiceBaseFragment
    {
        protected ListView listView;
        protected List<string> mList = new List<string>();

        MyArrayAdapter<string> adapter;

        public ActuatorMenuFragment() : base(Resource.Layout.fragment_act_menu)
        {

        }

        public ActuatorMenuFragment(int layoutResourceId) : base(layoutResourceId)
        {

        }

        protected override void InitUI(View v)
        {
            // view is the base's inflated layout, the same object InitView passes in as v.
            this.listView = (ListView)view.FindViewById(Resource.Id.lvActFunction);
            // mList is the adapter's backing list, so any names seeded into it before this point
            // appear at once.
            adapter = new MyArrayAdapter<string>(mContext, Resource.Layout.list_item, mList);

            this.listView.Adapter = adapter;
            adapter.NotifyDataSetChanged();
        }

        protected override void InitUiEvent()
        {
            // Every row leads to the same page; the clicked position is not read.
            listView.ItemClick += ListView_ItemClick;
        }

        protected override void OnEcuGroupSelected(RadioButton buttonView, List<uint> systemEcuIdList, int checkedId)
        {
            List<string> itemNames = new List<string>() {
                "VSS TEST",
                "RPM TEST",
                "FUEL INJECTION TEST",
                "VSS TEST 2",
                "RPM TEST 2",
                "FUEL INJECTION TEST 2",
                "VSS TEST 3",
                "RPM TEST 3",
                "FUEL INJECTION TEST 3",
                "VSS TEST 4",
                "RPM TEST 4",
                "FUEL INJECTION TEST 4",
                "VSS TEST 5",
                "RPM TEST 5",
                "FUEL INJECTION TEST 5"
            };

            // The base checks a default group before InitUI runs, so this first call can reach
            // RefreshListView while adapter is still null.
            RefreshListView(itemNames);
        }

        protected void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            JumpToActiveTestPage();
        }

        protected void JumpToActiveTestPage()
        {
            var fragment = UIModel.Instance.ActuatorWheelFragment;
            // Full-screen mode and the current page are set before the switch so they are already
            // in place when ActuatorWheelFragment is shown.
            UIModel.Instance.SetFullScreen(true);
            UIModel.Instance.CurrentPage = Page.ACT_ITEM;
            UIModel.Instance.SwitchFragment(fragment, "ActuatorWheelFragment");
        }

        public void RefreshListView(List<string> itemNames = null)
        {
            // Before the adapter exists, the passed names are discarded and three default names
            // are appended to mList instead. InitUI then shows them.
            if (adapter == null)
            {
                itemNames = new List<string>() { "ENGINE TEST", "RPM TEST", "FUEL INJECTION TEST" };
                this.mList.AddRange(itemNames);
                return;
            }

            // A null itemNames keeps the current rows and only triggers a redraw.
            if (itemNames != null)
            {
                this.adapter.Clear();
                this.adapter.AddAll(itemNames);
            }
            // Clear and AddAll run on the caller's thread; only the change notification is posted
            // to the UI thread.
            mActivity.RunOnUiThread(() =>
            {
                adapter.NotifyDataSetChanged();
            });
        }
    }
}
