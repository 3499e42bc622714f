using System.Threading;
using Android.App;

namespace DranoLix.SRC
{
    /// <summary>
    /// Base of the models driven by their own loop (StateMachine, UIModel). Start runs
    /// SettingPreCondition once on a background thread, then calls DoSomething over and over on
    /// that thread; the thread is a background one, so it ends with the app.
    /// </summary>
    public abstract class MonitorModel
    {
        private const int LoopSleepMillisec = 10;
        private Thread monitorThread;

        public MonitorModel(Activity activity)
        {
        }

        /// <summary>
        /// True for the model that drives the screens (UIModel).
        /// </summary>
        public bool IsUIMode { get; set; }

        /// <summary>
        /// Work done once before the loop starts; it may block, since it runs on the loop thread.
        /// </summary>
        public virtual void SettingPreCondition()
        {
        }

        /// <summary>
        /// One pass of the loop.
        /// </summary>
        public abstract void DoSomething();

        /// <summary>
        /// Starts the loop once; later calls do nothing.
        /// </summary>
        public void Start()
        {
            if (monitorThread != null)
            {
                return;
            }

            monitorThread = new Thread(() =>
            {
                SettingPreCondition();
                while (true)
                {
                    DoSomething();
                    Thread.Sleep(LoopSleepMillisec);
                }
            });
            monitorThread.IsBackground = true;
            monitorThread.Start();
        }
    }
}
