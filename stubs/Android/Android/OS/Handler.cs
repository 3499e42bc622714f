// Stand-in for Android.OS Looper, Handler and Message (Mono.Android): a message queue per looper thread.
// The host (stubs/Host, or a test) runs the main looper with Looper.PrepareMainLooper() and Looper.Loop().
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public class Looper : Java.Lang.Object
    {
        [ThreadStatic] private static Looper current;
        private static Looper main;
        private readonly List<(long due, long seq, Action action)> queue = new List<(long, long, Action)>();
        private long seq;
        private bool quit;

        public Thread Thread { get; private set; }

        public static Looper MainLooper
        {
            get { lock (typeof(Looper)) { return main ??= new Looper { Thread = null }; } }
        }

        public static Looper MyLooper() => current;

        public static void Prepare()
        {
            // A second call on the same thread does nothing here, where Android throws because
            // only one Looper may be made per thread.
            current ??= new Looper { Thread = Thread.CurrentThread };
        }

        /// <summary> Makes the calling thread the main (UI) thread. </summary>
        public static void PrepareMainLooper()
        {
            Looper looper = MainLooper;
            looper.Thread = Thread.CurrentThread;
            current = looper;
        }

        public bool IsCurrentThread => Thread == Thread.CurrentThread;

        /// <summary> Runs queued work on this thread until Quit. </summary>
        public static void Loop()
        {
            Looper looper = current ?? throw new InvalidOperationException("No Looper; Looper.Prepare() wasn't called on this thread.");
            looper.Thread = Thread.CurrentThread;
            while (true)
            {
                Action next = null;
                lock (looper.queue)
                {
                    while (next == null)
                    {
                        if (looper.quit) return;
                        long now = SystemClock.UptimeMillis();
                        if (looper.queue.Count > 0 && looper.queue[0].due <= now)
                        {
                            next = looper.queue[0].action;
                            looper.queue.RemoveAt(0);
                        }
                        else
                        {
                            Monitor.Wait(looper.queue, looper.queue.Count > 0 ? (int)Math.Max(1, looper.queue[0].due - now) : Timeout.Infinite);
                        }
                    }
                }
                next();
            }
        }

        public void Quit()
        {
            lock (queue) { quit = true; Monitor.PulseAll(queue); }
        }

        internal void Enqueue(Action action, long delayMillis)
        {
            lock (queue)
            {
                var item = (SystemClock.UptimeMillis() + Math.Max(0, delayMillis), seq++, action);
                int i = queue.FindIndex(q => q.due > item.Item1);
                queue.Insert(i < 0 ? queue.Count : i, item);
                Monitor.PulseAll(queue);
            }
        }
    }

    public class Message : Java.Lang.Object
    {
        public int What;
        public Java.Lang.Object Obj;
        public Handler Target;
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper looper;

        /// <summary>
        /// A thread without a looper falls back to the main looper here, where Android's Handler()
        /// throws.
        /// </summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }

        public Handler(Looper looper) { this.looper = looper; }

        public Looper Looper => looper;

        public virtual void HandleMessage(Message msg) { }

        /// <summary>
        /// Always returns true and queues the action, even after Quit; Android returns false once
        /// the looper is exiting.
        /// </summary>
        public bool Post(Action action) { looper.Enqueue(action, 0); return true; }

        public bool Post(Java.Lang.IRunnable runnable) => Post(runnable.Run);

        public bool PostDelayed(Action action, long delayMillis) { looper.Enqueue(action, delayMillis); return true; }

        public bool PostDelayed(Java.Lang.IRunnable runnable, long delayMillis) => PostDelayed(runnable.Run, delayMillis);

        public Message ObtainMessage() => new Message { Target = this };

        public Message ObtainMessage(int what) => new Message { Target = this, What = what };

        public bool SendMessage(Message msg) { msg.Target = this; looper.Enqueue(() => HandleMessage(msg), 0); return true; }
    }

    public static class SystemClock
    {
        private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        public static long UptimeMillis() => clock.ElapsedMilliseconds;

        /// <summary>
        /// Uptime and elapsed time are one clock here; on Android elapsed realtime also counts deep
        /// sleep and uptime does not.
        /// </summary>
        public static long ElapsedRealtime() => clock.ElapsedMilliseconds;

        public static void Sleep(long ms) { Thread.Sleep((int)ms); }
    }
}
