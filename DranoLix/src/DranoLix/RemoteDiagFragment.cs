using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Apache.NMS;
using DranoLix.SRC;
using tw.com.kc.amq;

namespace DranoLix
{
    /// <summary>
    /// Remote diagnosis page: while started, commands received from the broker are passed to the
    /// dongle and the dongle's replies are sent back (StateMachine, remote diagnostic states). The
    /// two text views show the last bytes each way.
    /// </summary>
    public class RemoteDiagFragment : Fragment
    {
        public delegate void UIUpdateHandler();
        public UIUpdateHandler UpdateTimerValue;

        public static AMQManager amqManager;
        public IMessageProducer messageProducer;
        public IMessageConsumer messageConsumer;

        private Activity mActivity;
        private ToggleButton btnRemoteDiagStart;
        private TextView tvRemoteRecv;
        private TextView tvRemoteSend;
        private bool isRemoteDiagnosticStart;

        /// <summary>
        /// Cleared by the stop button; the state machine's remote loops then send the exit
        /// command to the dongle.
        /// </summary>
        public bool IsRemoteDiagnosticStart
        {
            get { return isRemoteDiagnosticStart; }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mActivity = Activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_remote_diag, container, false);
            btnRemoteDiagStart = view.FindViewById<ToggleButton>(Resource.Id.btnRemoteDiagStart);
            tvRemoteRecv = view.FindViewById<TextView>(Resource.Id.tvRemoteRecv);
            tvRemoteSend = view.FindViewById<TextView>(Resource.Id.tvRemoteSend);
            btnRemoteDiagStart.Click += BtnRemoteDiagStart_Click;
            return view;
        }

        private void BtnRemoteDiagStart_Click(object sender, EventArgs e)
        {
            if (btnRemoteDiagStart.Checked)
            {
                StartRemoteDiagnostic();
            }
            else
            {
                StopRemoteDiagnostic();
            }
        }

        /// <summary>
        /// Replies go to the control channel's send topic and commands are read from its receive
        /// topic. The first step waits for a command from the broker.
        /// </summary>
        private void StartRemoteDiagnostic()
        {
            try
            {
                amqManager = new AMQManager(TestFuncFragment.AmqUrl);
                if (amqManager.Connect())
                {
                    messageProducer = amqManager.CreateProducer(DataModel.CtrlCmdSendDestStr);
                    messageConsumer = amqManager.CreateConsumer(DataModel.CtrlCmdRecvDestStr);
                    isRemoteDiagnosticStart = true;
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_Remote_Diagnostic_Write);
                    return;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            StopRemoteDiagnostic();
            btnRemoteDiagStart.Checked = false;
        }

        private void StopRemoteDiagnostic()
        {
            isRemoteDiagnosticStart = false;
            if (amqManager != null)
            {
                amqManager.Close();
            }
            messageProducer = null;
            messageConsumer = null;
        }

        /// <summary>
        /// Shows the dongle reply that was sent to the broker. Callable from any thread.
        /// </summary>
        public void SetRemoteRecvTextViewCotent(string text)
        {
            if (tvRemoteRecv == null) return;
            mActivity.RunOnUiThread(() => { tvRemoteRecv.Text = text; });
        }

        /// <summary>
        /// Shows the broker command that was passed to the dongle. Callable from any thread.
        /// </summary>
        public void SetRemoteSendTextViewCotent(string text)
        {
            if (tvRemoteSend == null) return;
            mActivity.RunOnUiThread(() => { tvRemoteSend.Text = text; });
        }
    }
}
