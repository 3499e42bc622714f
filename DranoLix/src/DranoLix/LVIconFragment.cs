/*
 * Builds the live-data icon list from the vehicle database's icon table and keeps it in static
 * lists that a ListView adapter renders. LoadIconItems runs when the view is created, and again
 * when the page is shown while the list is empty, so a database that loads later still fills the
 * page. Both lists are cleared and refilled together, so after each load entry i of mList and
 * entry i of mListShows refer to the same id. Display updates go through LVIconAdapter.Refresh,
 * which posts to the UI thread.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using CaldaRel.Data;
using DranoLix.SRC;

namespace DranoLix
{
    /// <summary>
    /// Live-data icon page: one line per icon group of the DM icon table (speed, RPM, oil
    /// temperature, ...), showing the group's first live-data id. mList holds those ids for the
    /// live-data request; UIModel writes each value into mListShows and calls display.Refresh().
    /// </summary>
    public class LVIconFragment : Fragment
    {
        public delegate void UIUpdateHandler();
        public UIUpdateHandler UpdateTimerValue;

        public static List<int> mList = new List<int>();
        public static List<LVDataIconItem> mListShows = new List<LVDataIconItem>();
        public static LVIconAdapter display;

        private View view;
        private ListView listView;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The adapter is created here, before OnCreateView, because OnCreateView binds it to
            // the list view and LoadIconItems calls display.Refresh.
            display = new LVIconAdapter(Activity);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.fragment_lv_icon, container, false);
            listView = view.FindViewById<ListView>(Resource.Id.lvIconList);
            listView.Adapter = display;
            LoadIconItems();
            return view;
        }

        public override void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);
            // The icon table is loaded with the vehicle database, which may come after OnCreateView.
            if (!hidden && mListShows.Count == 0)
            {
                LoadIconItems();
            }
        }

        private void LoadIconItems()
        {
            // With no data model or no icon table, nothing is loaded and both lists keep their
            // previous contents.
            if (StateMachine.DataModel == null || StateMachine.DataModel.DmIconDBHelper == null)
            {
                return;
            }

            // Display names come from this map only when DmIcmDBHelper is set. Otherwise dmValues
            // is null and every line keeps its enum name.
            Dictionary<int, DmData> dmValues = StateMachine.DataModel.DmIcmDBHelper != null ? StateMachine.Instance.GetDmValues() : null;
            mList.Clear();
            mListShows.Clear();
            // The enum's order sets the line order. A group with no ids in the table gets no line.
            foreach (LiveDataIconItemNames name in Enum.GetValues(typeof(LiveDataIconItemNames)))
            {
                List<uint> ids = StateMachine.DataModel.DmIconDBHelper.GetLvIconIdList(name);
                if (ids == null || ids.Count == 0)
                {
                    continue;
                }

                // Only a group's first id is used; for example, ids [301, 302] give a single line
                // for 301.
                int id = (int)ids[0];
                // info starts empty, so until a value is written the line shows only the name
                // followed by two spaces.
                LVDataIconItem item = new LVDataIconItem() { LVDataID = id, ShortName = name.ToString(), info = "" };
                if (dmValues != null && dmValues.ContainsKey(id))
                {
                    item.ShortName = dmValues[id].ShortName;
                }
                mList.Add(id);
                mListShows.Add(item);
            }
            display.Refresh();
        }

        /// <summary>
        /// Lists mListShows as "short name  value" lines.
        /// </summary>
        public class LVIconAdapter : BaseAdapter
        {
            private Activity mActivity;

            public LVIconAdapter(Activity activity)
            {
                mActivity = activity;
            }

            public override int Count
            {
                // Count reads the static list, so the adapter shows whatever LoadIconItems or the
                // UI model last put there once a refresh runs.
                get { return mListShows.Count; }
            }

            public override Java.Lang.Object GetItem(int position)
            {
                return null;
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // A recycled TextView is reused when one is given; otherwise a plain one is built
                // with default styling.
                TextView textView = convertView as TextView ?? new TextView(mActivity);
                LVDataIconItem item = mListShows[position];
                textView.Text = item.ShortName + "  " + item.info;
                return textView;
            }

            /// <summary>
            /// Safe to call from the UI model's loop thread.
            /// </summary>
            public void Refresh()
            {
                // NotifyDataSetChanged must run on the UI thread, so it is posted there.
                mActivity.RunOnUiThread(() => NotifyDataSetChanged());
            }
        }
    }
}
