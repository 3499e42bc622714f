using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Apache.NMS;
using CaldaRel.Data;
using DranoLix;
using DranoLix.SRC;
using TheUI;
using tw.com.kc.amq;
using tw.com.kc.data.cmd;
using tw.icm.com.AndroidOS.UI;
using UI.Adapters;

namespace Icm.AndroidOS.UI.Fragments
{
    /// <summary>
    /// Shows the live-data items chosen on the cloud page and joins the ActiveMQ control channel:
    /// frames go to DataModel.CtrlCmdSendDestStr and are read from DataModel.CtrlCmdRecvDestStr.
    /// After the user confirms the upload, live data and DTCs are sent to the data topic.
    /// </summary>
    public class DataMonitorFragment : Fragment
    {
        public delegate void UIUpdateHandler();
        public UIUpdateHandler UpdateTimerValue;

        /// <summary>
        /// True while live data is uploaded to the data topic.
        /// </summary>
        public static bool IsStartAqmCommunication = false;

        public bool IsInited = false;
        public bool IsAmqCtrlChRecordSucceeded;
        public bool IsAmqCtrlChLvSendSucceeded;
        public bool IsAmqCtrlChPermissionEnable;

        private Activity mActivity;
        private RecyclerView mRecyclerView;
        private DataMonitorAdapter mAdapter;
        private AutoFitButton btnAmqSend;
        private Dictionary<int, DmData> values = new Dictionary<int, DmData>();
        private AMQManager amqManager;
        private IMessageProducer ctrlProducer;
        private IMessageConsumer ctrlConsumer;
        private IMessageProducer dataProducer;
        private Thread ctrlRecvThread;
        private CtrlCmdManager ctrlCmdManager = new CtrlCmdManager();

        public static DataMonitorFragment NewInstance()
        {
            return new DataMonitorFragment();
        }

        /// <summary>
        /// The shown items, keyed by live-data id; UIModel writes the current values into them.
        /// </summary>
        public Dictionary<int, DmData> Values
        {
            get { return values; }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mActivity = Activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_data_monitor, container, false);
            mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.rvDataMonitor);
            mRecyclerView.SetLayoutManager(new LinearLayoutManager(mActivity, LinearLayoutManager.Vertical, false));
            btnAmqSend = view.FindViewById<AutoFitButton>(Resource.Id.btnAmqSend);
            btnAmqSend.Click += (s, e) => { StateMachine.UIModel.ShowAmqWifiConsumeDialog(); };
            LoadItems();
            IsInited = true;
            return view;
        }

        public override void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);
            if (!hidden && IsInited)
            {
                LoadItems();
            }
        }

        /// <summary>
        /// Takes the items last sent from the cloud page and opens the control channel.
        /// </summary>
        private void LoadItems()
        {
            var dmDatas = StateMachine.DataModel.DmIcmDBHelper.DmValues;
            values = new Dictionary<int, DmData>();
            foreach (int lvId in StateMachine.UIModel.lvCloudFragment.CurrentSendLvItemsForLvCloud)
            {
                if (dmDatas.ContainsKey(lvId) && !values.ContainsKey(lvId))
                {
                    values.Add(lvId, dmDatas[lvId].Clone() as DmData);
                }
            }
            mAdapter = new DataMonitorAdapter(values.Values.ToList(), mActivity);
            mRecyclerView.SetAdapter(mAdapter);
            StartAmqCtrlCh();
        }

        public void Refresh(List<DmData> datas)
        {
            if (mAdapter == null) return;
            mActivity.RunOnUiThread(() => { mAdapter.Refresh(datas); });
        }

        private void StartAmqCtrlCh()
        {
            if (amqManager != null && amqManager.Enabled) return;
            try
            {
                amqManager = new AMQManager(TestFuncFragment.AmqUrl);
                if (!amqManager.Connect()) return;
                ctrlProducer = amqManager.CreateProducer(DataModel.CtrlCmdSendDestStr);
                ctrlConsumer = amqManager.CreateConsumer(DataModel.CtrlCmdRecvDestStr);
                ctrlRecvThread = new Thread(RecvCtrlCmdLoop);
                ctrlRecvThread.Start();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Answers the frames of the remote side: a permission request shows the permission
        /// dialog, a live-data request starts the upload of the chosen items' live data (the
        /// state machine acknowledges it), a record-mode request switches the dongle to record
        /// mode, an exit request leaves professional mode.
        /// </summary>
        private void RecvCtrlCmdLoop()
        {
            AMQManager manager = amqManager;
            while (manager == amqManager && manager.Enabled)
            {
                CtrlCmd cmd = null;
                try
                {
                    cmd = ctrlCmdManager.Unpack(manager.RecvBytesMessage(ctrlConsumer, 500));
                }
                catch (Exception)
                {
                    break;
                }
                if (cmd == null) continue;
                switch (cmd.Function)
                {
                    case CtrlCmdFunction.ProfessionalPermission:
                        StateMachine.UIModel.ShowProfessionalPermissionRequestAlertDialog();
                        break;
                    case CtrlCmdFunction.RemoteSelectedLvItemsActiveMode:
                        SendLvByAmqAfterClickButton();
                        break;
                    case CtrlCmdFunction.RecordActiveMode:
                        IsAmqCtrlChRecordSucceeded = false;
                        StateMachine.Instance.SendMessage(StateMachineStatus.Communication_Set_Record_Mode_Time);
                        break;
                    case CtrlCmdFunction.ExitProfessionalMode:
                        StateMachine.UIModel.ExitProfessionalModeProcess();
                        break;
                }
            }
        }

        /// <summary>
        /// Sends one control frame (003 CtrlCmd) to the remote side; false when the channel is
        /// not open or the send fails.
        /// </summary>
        public bool SendCmdToAmqCtrlCh<T>(CtrlCmdFunction function, T value, int status) where T : struct
        {
            if (amqManager == null || !amqManager.Enabled) return false;
            try
            {
                return amqManager.SendMessage(ctrlProducer, ctrlCmdManager.Create<T>(function, value, status));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Called once the user accepts the data use: opens the data topic and restarts live
        /// data so the uploads begin.
        /// </summary>
        public void SendLvByAmqAfterClickButton()
        {
            StartAmqCtrlCh();
            if (amqManager == null || !amqManager.Enabled) return;
            dataProducer = amqManager.CreateProducer(TestFuncFragment.AmqDestination);
            IsStartAqmCommunication = true;
            StateMachine.Instance.SendMessage(StateMachineStatus.StopLiveData);
            StateMachine.Instance.SendMessage(StateMachineStatus.StartLiveData);
        }

        public void StopAmqCommunication()
        {
            IsStartAqmCommunication = false;
            IsAmqCtrlChRecordSucceeded = false;
            IsAmqCtrlChLvSendSucceeded = false;
            IsAmqCtrlChPermissionEnable = false;
            if (amqManager != null)
            {
                amqManager.Close();
                amqManager = null;
            }
        }

        public void SendLVDataByAMQ(ConcurrentDictionary<int, float> lvValues)
        {
            if (!IsStartAqmCommunication || amqManager == null || lvValues == null || lvValues.Count == 0) return;
            amqManager.SendMessage(dataProducer, LVDataCondense.ToBytes(lvValues));
        }

        public void SendDtcByAMQ()
        {
            List<DtcData> dtcList = StateMachine.DataModel.CurrentDtcCodesList;
            if (!IsStartAqmCommunication || amqManager == null || dtcList == null) return;
            List<int> codes = dtcList.Where(x => x != DataModel.NoDtcData).Select(x => x.DtcHexNumber).ToList();
            amqManager.SendMessage(dataProducer, DTCDataCondense.ToBytes(codes));
        }
    }
}
