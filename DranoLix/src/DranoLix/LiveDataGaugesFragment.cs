/*
 * Dialog that lists gauge-capable live data items from DataModel.CurrentLvDatasForGauge. The
 * starting selection comes from the NewInstance argument, and tapping a row only changes the
 * selected index. On OK, the same index as LiveDataFragment's current gauge just closes the
 * dialog. A different index ends parameter setting, asks for the live data command to be resent,
 * and hands the chosen item to LiveDataFragment.ChangeGaugeByChoice.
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
using CaldaRel.Data;

namespace DranoLix
{
    public class LiveDataGaugesFragment : DialogFragment
    {
        LiveDataGaugesAdapter adapter;
        ListView listView;
        Button btnOK;
        String gaugeName = "Engine revolution speed";
        public interface OkButtonClickCallBack
        {
            void ChangeGaugeByChoice(DmData gaugeProperty, int indexOfGauge);
        }
        IList<DmData> datas;
        Context context;
        MainActivity activity;
        int indexOfGauge ;
        bool isChangeGauged;
        /// <summary>
        /// Despite the parameter name, the value is stored under "indexOfGauge", and OnCreate reads
        /// it back as the starting selection.
        /// </summary>
        public static LiveDataGaugesFragment NewInstance(int isChangeGauged) 
        {
            LiveDataGaugesFragment liveDataGaugesFragment = new LiveDataGaugesFragment();
            Bundle bundle = new Bundle();
            bundle.PutInt("indexOfGauge", isChangeGauged);

            liveDataGaugesFragment.Arguments = bundle;
            return liveDataGaugesFragment;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            context = Activity;
            activity = (MainActivity)Activity;
            datas = new List<DmData>();
            datas = StateMachine.DataModel.CurrentLvDatasForGauge;
            // The adapter is created only when items exist; otherwise the list view gets a null
            // adapter and shows nothing.
            if(datas!=null&&datas.Count>0)
            {
                adapter = new LiveDataGaugesAdapter(context, datas);
            }
            isChangeGauged = false;
            
                Bundle bundle = Arguments;
                indexOfGauge = bundle.GetInt("indexOfGauge");
           
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            var view = inflater.Inflate(Resource.Layout.layout_live_data_gauges, container, false);
            btnOK = view.FindViewById<Button>(Resource.Id.btnOK);
            listView = view.FindViewById<ListView>(Resource.Id.listview_gauges);
            listView.Adapter = adapter;
            // Only records the tapped row; nothing changes until OK is pressed.
            listView.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e)
            {
            indexOfGauge = e.Position;
            };
            // Both state machine messages are sent before the gauge is swapped, and the dialog is
            // dismissed on every path.
            btnOK.Click += delegate (object sender, EventArgs e)
            {
                if (LiveDataFragment.Instance.indexOfGauge == indexOfGauge)
                    Dismiss();
                else
                {
                    StateMachine.Instance.SendMessage(StateMachineStatus.End_Parameter_Setting);
                    StateMachine.Instance.SendMessage(StateMachineStatus.Resend_LvCmd_Ack);
                    LiveDataFragment.Instance.ChangeGaugeByChoice(datas.ElementAt(indexOfGauge),indexOfGauge);
                }
                Console.WriteLine("ppp" + indexOfGauge);
                Dismiss();
            };


            return view;
        }
    }
}
