using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using CaldaRel.Data;

namespace DranoLix
{
    /// <summary>
    /// Dialog listing every live-data item of the connected ECUs. Picking one puts it in the slot
    /// that was tapped (the tag: leftTop, rightTop, leftBottom or rightBottom) and restarts live
    /// data with the new ids.
    /// </summary>
    public class DialogLiveDataFragment : DialogFragment
    {
        public interface LdDidalogCallBack
        {
            void StoreSelectedCheckBox(Int32?[] position);
            void DisplayLiveDataByLocation(String location);
        }

        private static readonly string[] locations = { "leftTop", "rightTop", "leftBottom", "rightBottom" };
        private DialogLiveDataAdapter adapter;
        private ListView listView;
        private Int32?[] selectedPosition = new int?[4];
        private string location;

        /// <summary>
        /// storedSelected holds the four slots' positions as text (null entries allowed), or is
        /// null when nothing was stored yet.
        /// </summary>
        public static DialogLiveDataFragment NewInstance(string[] storedSelected, string tag)
        {
            DialogLiveDataFragment fragment = new DialogLiveDataFragment();
            Bundle bundle = new Bundle();
            bundle.PutStringArray("storedSelected", storedSelected);
            bundle.PutString("location", tag);
            fragment.Arguments = bundle;
            return fragment;
        }

        public DialogLiveDataAdapter Adapter
        {
            get { return adapter; }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            location = Arguments.GetString("location");
            string[] storedSelected = Arguments.GetStringArray("storedSelected");
            IList<int> positions = LiveDataFragment.ChoicedPositions;
            for (int i = 0; i < selectedPosition.Length; i++)
            {
                if (storedSelected != null && storedSelected[i] != null)
                    selectedPosition[i] = int.Parse(storedSelected[i]);
                else if (positions.Count > i)
                    selectedPosition[i] = positions[i];
            }

            // Names follow AllEcuLvIds, so a row's position is the position the slots store.
            List<string> names = new List<string>();
            var dmDatas = StateMachine.DataModel.DmIcmDBHelper.DmValues;
            foreach (int lvId in StateMachine.DataModel.AllEcuLvIds)
            {
                names.Add(dmDatas.ContainsKey(lvId) ? dmDatas[lvId].Name : lvId.ToString());
            }
            adapter = new DialogLiveDataAdapter(Activity, names, selectedPosition);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            var view = inflater.Inflate(Resource.Layout.dialog_live_data, container, false);
            listView = view.FindViewById<ListView>(Resource.Id.lvLiveDataItems);
            listView.Adapter = adapter;
            listView.ItemClick += ListView_ItemClick;
            return view;
        }

        private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            int slot = Array.IndexOf(locations, location);
            if (slot >= 0)
            {
                selectedPosition[slot] = e.Position;
            }
            LiveDataFragment.ResetChoicedPositions(location, e.Position);

            LdDidalogCallBack callBack = TargetFragment as LdDidalogCallBack;
            if (callBack != null)
            {
                callBack.StoreSelectedCheckBox(selectedPosition);
                callBack.DisplayLiveDataByLocation(location);
            }
            StartLvCommuncation();
            Dismiss();
        }

        /// <summary>
        /// Restarts live data so the state machine requests the ids of the current slots.
        /// </summary>
        public void StartLvCommuncation()
        {
            StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV_STOP);
            StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV);
        }
    }
}
