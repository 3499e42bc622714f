using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Apache.NMS;
using CaldaRel.Data;
using DranoLix.SRC;
using TheUI;
using tw.com.kc.amq;

namespace DranoLix
{
    /// <summary>
    /// Test page for the ActiveMQ upload: the toggle connects to the broker's data topic, after
    /// which every live-data packet and every DTC read on this page is sent there.
    /// </summary>
    public class TestFuncFragment : Fragment
    {
        public delegate void UIUpdateHandler();
        public UIUpdateHandler UpdateTimerValue;

        /// <summary>
        /// True while the broker connection is open; the state machine and the communication
        /// model only upload when it is set.
        /// </summary>
        public static bool IsStartAqmCommunication = false;

        private Activity mActivity;
        private ToggleButton btnAmqStart;
        private TextView tvAmqStatus;
        private AMQManager amqManager;
        private IMessageProducer dataProducer;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mActivity = Activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_test_func, container, false);
            btnAmqStart = view.FindViewById<ToggleButton>(Resource.Id.btnAmqStart);
            tvAmqStatus = view.FindViewById<TextView>(Resource.Id.tvAmqStatus);
            btnAmqStart.Click += BtnAmqStart_Click;
            return view;
        }

        private void BtnAmqStart_Click(object sender, EventArgs e)
        {
            if (btnAmqStart.Checked)
            {
                StartAmqCommunication();
            }
            else
            {
                StopAmqCommunication();
            }
        }

        /// <summary>
        /// The broker and topic come from config.ini when it sets them, else from the customer's
        /// defaults. A failed connection unchecks the toggle again.
        /// </summary>
        private void StartAmqCommunication()
        {
            try
            {
                amqManager = new AMQManager(AmqUrl);
                if (amqManager.Connect())
                {
                    dataProducer = amqManager.CreateProducer(AmqDestination);
                    IsStartAqmCommunication = true;
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV_STOP);
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            if (!IsStartAqmCommunication)
            {
                StopAmqCommunication();
            }
            SetStatusText(IsStartAqmCommunication ? AmqUrl + "\n" + AmqDestination : "AMQ OFF");
        }

        private void StopAmqCommunication()
        {
            IsStartAqmCommunication = false;
            if (amqManager != null)
            {
                amqManager.Close();
                amqManager = null;
            }
            dataProducer = null;
            mActivity.RunOnUiThread(() => { btnAmqStart.Checked = false; });
            SetStatusText("AMQ OFF");
        }

        public static string AmqUrl
        {
            get
            {
                if (DataModel.ExternalAmqUrl != null) return DataModel.ExternalAmqUrl;
                return DataModel.CustomerManager == null ? null : DataModel.CustomerManager.AmqHostUrl;
            }
        }

        public static string AmqDestination
        {
            get
            {
                if (DataModel.ExternalAmqDestination != null) return DataModel.ExternalAmqDestination;
                return DataModel.CustomerManager == null ? null : DataModel.CustomerManager.AmqDestination;
            }
        }

        /// <summary>
        /// Sends the current live values, packed by LVDataCondense. Called on its own thread for
        /// each live-data packet.
        /// </summary>
        public void SendLVDataByAMQ()
        {
            var values = StateMachine.DataModel.LvValues;
            if (!IsStartAqmCommunication || amqManager == null || values == null || values.Count == 0)
            {
                return;
            }
            amqManager.SendMessage(dataProducer, LVDataCondense.ToBytes(values));
        }

        /// <summary>
        /// Sends the codes of the last DTC read, four bytes each; the "no DTC" entry is left out.
        /// </summary>
        public void SendDtcByAMQ()
        {
            List<DtcData> dtcList = StateMachine.DataModel.CurrentDtcCodesList;
            if (!IsStartAqmCommunication || amqManager == null || dtcList == null)
            {
                return;
            }
            List<int> codes = dtcList.Where(x => x != DataModel.NoDtcData).Select(x => x.DtcHexNumber).ToList();
            amqManager.SendMessage(dataProducer, DTCDataCondense.ToBytes(codes));
        }

        private void SetStatusText(string text)
        {
            if (tvAmqStatus == null) return;
            mActivity.RunOnUiThread(() => { tvAmqStatus.Text = text; });
        }
    }
}
