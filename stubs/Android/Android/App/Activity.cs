// Stand-in for Android.App.Activity (Mono.Android): lifecycle methods the host calls, and the UI thread.
using System;
using Android.OS;

namespace Android.App
{
    public partial class Activity : Android.Content.ContextWrapper
    {
        public bool IsFinishing { get; private set; }

        public bool IsDestroyed { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnStart() { }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        protected virtual void OnStop() { }

        protected virtual void OnDestroy() { IsDestroyed = true; }

        public virtual void Finish() { IsFinishing = true; }

        /// <summary> What the back key does: finishes the activity unless it is overridden. </summary>
        public virtual void OnBackPressed() { Finish(); }

        /// <summary> Runs the action now on the main thread, else queues it there. </summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) { action(); }
            else { new Handler(Looper.MainLooper).Post(action); }
        }

        public void RunOnUiThread(Java.Lang.IRunnable runnable) => RunOnUiThread(runnable.Run);
    }
}
