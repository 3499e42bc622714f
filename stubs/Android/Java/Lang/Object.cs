// Stand-in for Java.Lang (Mono.Android): the base object, runnables and threads.
using System;

namespace Java.Lang
{
    public partial class Object : IDisposable
    {
        public IntPtr Handle => IntPtr.Zero;

        public virtual void Dispose() { }
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        private readonly Action action;

        public Runnable(Action action) { this.action = action; }

        public void Run() { action?.Invoke(); }
    }

    public partial class Thread : Object
    {
        private readonly System.Threading.Thread thread;

        /// <summary>
        /// Runs as a background thread, so it does not keep the process alive, unlike a Java
        /// thread.
        /// </summary>
        public Thread(Action action) { thread = new System.Threading.Thread(() => action()) { IsBackground = true }; }

        public Thread(IRunnable runnable) : this(runnable.Run) { }

        public void Start() { thread.Start(); Started(thread); }

        partial void Started(System.Threading.Thread t);

        public static void Sleep(long millis) { System.Threading.Thread.Sleep((int)millis); }
    }
}
