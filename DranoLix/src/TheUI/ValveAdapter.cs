/*
 * Backs an expandable list of valve actions: group headers come from a string list, and each
 * group's children come from a dictionary keyed by the header text. Tapping a child marks it as
 * the single selected entry and redraws the list, so it turns orange while the others turn pale
 * turquoise. The tap also converts the child's position into a ValveMode on StateMachine.DataModel
 * and calls ShowDoActAlertDialog. Selection lives in childStatesStorage, keyed by child position
 * alone, so the same position in different groups shares one state. The previous selection is held
 * in a static field shared by every adapter instance. SendCmdMessage is a separate path that sets
 * a mode by index and starts the valve action thread.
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

namespace TheUI
{
    public class ValveAdapter : BaseExpandableListAdapter
    {
        private Context mContext = null;
        private IList<string> mListHeader = null;
        private Dictionary<string, IList<string>> mChild = null;
        /// <summary>
        /// A value of -1 means nothing is selected yet, so the next tap has no earlier child to
        /// clear.
        /// </summary>
        private static int lastChildPosition = -1;
        private Dictionary<int?, bool> childStatesStorage = new Dictionary<int?, bool>();

        public ValveAdapter(Context context, IList<string> list, Dictionary<string, IList<string>> child)
        {
            mContext = context;
            mListHeader = list;
            mChild = child;

            // Seeds positions 0 to 2 as unselected; ResetChildStateStorage clears exactly these
            // three.
            for (int i = 0; i < 3; i++)
            {
                if (!childStatesStorage.ContainsKey(i))
                    childStatesStorage.Add(i, false);
                else
                    childStatesStorage[i] = false;
            }
        }
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            // Children are found by their group's header text, so every header needs a matching
            // key in the dictionary.
            IList<string> child_items = mChild[mListHeader.ElementAt(groupPosition)];

            if (child_items.ElementAt(childPosition) != null)
                return child_items.ElementAt(childPosition);
            return 0;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return mChild[mListHeader.ElementAt(groupPosition)].Count;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            MyChildViewHolder holder;
            if (convertView == null)
            {
                convertView = LayoutInflater.From(mContext).Inflate(Resource.Layout.ValveActListChildCell, null);
                holder = new MyChildViewHolder();
                holder.tvTitle = (TextView)convertView.FindViewById(Resource.Id.tvTitle);
                // The handler is attached once per inflated view and reads the position from the
                // view's Tag at click time. GetChildView rebinds that Tag on each use, so a
                // recycled row reports the child it currently shows.
                holder.tvTitle.Click += delegate(object sender, EventArgs e)
                {
                    TextView tv = (TextView)sender;
                    int position = (int)tv.Tag;
                    // The previously selected child is cleared only when a different child is
                    // tapped; tapping the same child keeps it selected.
                    if (lastChildPosition != -1 && lastChildPosition != position)
                    {
                        if (!childStatesStorage.ContainsKey(lastChildPosition))
                            childStatesStorage.Add(lastChildPosition, false);
                        else
                            childStatesStorage[lastChildPosition] = false;
                    }

                    if (!childStatesStorage.ContainsKey(position))
                        childStatesStorage.Add(position, true);
                    else
                        childStatesStorage[position] = true;
                    lastChildPosition = position;
                    // Redraws the visible rows so the colour change from the updated states
                    // appears.
                    base.NotifyDataSetChanged();
                    // Child position p becomes mode value p + 3, so child 0 maps to 3; a result
                    // outside the enum's smallest and largest values falls back to 0.
                    position += 2;  // Convert to ValveMode
                    position++;
                    var min = Enum.GetValues(typeof(ValveMode)).Cast<int>().Min();
                    var max = Enum.GetValues(typeof(ValveMode)).Cast<int>().Max();
                    if (position < min || position > max)
                        position = 0;
                    StateMachine.DataModel.ValveMode = (ValveMode)position;
                    StateMachine.UIModel.ShowDoActAlertDialog();
                };
                convertView.Tag = holder;
                convertView.SetTag(Resource.Id.tvTitle, holder.tvTitle);
            }
            else
            {
                holder = (MyChildViewHolder)convertView.Tag;
            }
            var childText = (string)GetChild(groupPosition, childPosition);
            holder.tvTitle.Text = childText == null ? "" : childText;
            bool state;
            // A position that was never stored reads as false and draws as unselected.
            childStatesStorage.TryGetValue(childPosition, out state);
            if (state)
            {
                holder.tvTitle.Selected = true;
                holder.tvTitle.SetTextColor(mContext.Resources.GetColorStateList(Resource.Color.orange));
            }
            else
            {
                holder.tvTitle.Selected = false;
                holder.tvTitle.SetTextColor(mContext.Resources.GetColorStateList(Resource.Color.PaleTurquoise));
            }
            // Stores the child position for the click handler above.
            holder.tvTitle.Tag = childPosition;
            return convertView;
        }

        public void SendCmdMessage(int position)
        {
            // Indexes 0 to 4 each pick one test mode; any other index leaves the current mode
            // unchanged.
            switch (position)
            {
                case 0:
                    StateMachine.DataModel.ValveMode = ValveMode.IcmCmdTestValveOpen2InSec;
                    break;
                case 1:
                    StateMachine.DataModel.ValveMode = ValveMode.IcmCmdTestValveClose8InSec;
                    break;
                case 2:
                    StateMachine.DataModel.ValveMode = ValveMode.IcmCmdTestValveInitOpen2Sec;
                    break;
                case 3:
                    StateMachine.DataModel.ValveMode = ValveMode.IcmCmdTestValveInitClose8Sec;
                    break;
                case 4:
                    StateMachine.DataModel.ValveMode = ValveMode.IcmCmdTestValveCalDegree;
                    break;
                default:
                    break;
            }
            var min = Enum.GetValues(typeof(ValveMode)).Cast<int>().Min();
            var max = Enum.GetValues(typeof(ValveMode)).Cast<int>().Max(); 
            // The range test compares the index itself against the enum's numeric span, and only
            // then asks the state machine to start the valve action thread.
            if (position >= min && position <= max)
                StateMachine.Instance.SendMessage(StateMachineStatus.StartSendValveActionThread);
        }

        public void ResetLastChildPosition()
        {
            // Forgets the last selection, so the next tap clears nothing before marking its child.
            lastChildPosition = -1;
        }

        public void ResetChildStateStorage()
        {
            // Only keys 0 to 2 are reset; states stored for other positions keep their values.
            childStatesStorage[0] = false;
            childStatesStorage[1] = false;
            childStatesStorage[2] = false;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return mListHeader.ElementAt(groupPosition);
        }

        public override int GroupCount
        {
            get { return mListHeader.Count; }
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            MyGroupViewHolder holder;
            if (convertView == null)
            {
                convertView = LayoutInflater.From(mContext).Inflate(Resource.Layout.ValveActListParentCell, null);
                holder = new MyGroupViewHolder();
                holder.tvTitle = (TextView)convertView.FindViewById(Resource.Id.tvTitle);
                convertView.Tag = holder;
                convertView.SetTag(Resource.Id.tvTitle, holder.tvTitle);
            }
            else
            {
                holder = (MyGroupViewHolder)convertView.Tag;
            }
            var groupText = (string)GetGroup(groupPosition);
            if (groupText != null)
                holder.tvTitle.Text = groupText == null ? "" : groupText;
            // Expanded groups are drawn orange and collapsed ones pale turquoise.
            if (isExpanded)
                holder.tvTitle.SetTextColor(mContext.Resources.GetColorStateList(Resource.Color.orange));
            else
                holder.tvTitle.SetTextColor(mContext.Resources.GetColorStateList(Resource.Color.PaleTurquoise));
            holder.tvTitle.Tag = groupPosition;
            return convertView;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            // Children are not selectable at the list level; taps are handled by the text view's
            // Click handler instead.
            return false;
        }

        public override bool HasStableIds
        {
            // IDs are plain positions, so they are reported as not stable across data changes.
            get { return false; }
        }

        public class MyGroupViewHolder : Java.Lang.Object
        {
            public TextView tvTitle;
        }

        public class MyChildViewHolder : Java.Lang.Object
        {
            public TextView tvTitle;
        }
    }
}
