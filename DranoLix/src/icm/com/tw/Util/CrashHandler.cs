/*
 * A single shared instance installs itself as the JVM default uncaught-exception handler and keeps
 * the previous handler. On a crash it writes the stack trace and message to a file named with the
 * current Unix time in milliseconds, under an IPE_LOG folder on external storage. The write runs
 * on a separate thread. If there was a previous handler, it waits up to 3 seconds for the file and
 * then passes the crash on; otherwise it sleeps 3 seconds and kills the process. Init must run
 * before a crash for any of this to happen.
 */
using System;
using Android.Content;
using Android.OS;
using Java.Lang;
using Thread = Java.Lang.Thread;
using System.IO;

namespace icm.com.tw.Util
{
    public class CrashHandler :Java.Lang.Object, Thread.IUncaughtExceptionHandler
    {
        public static readonly bool DEBUG = true;
        private static readonly DateTime Jan1st1970 = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        Thread.IUncaughtExceptionHandler mDefaultHandler;
        readonly System.Threading.ManualResetEvent mLogWritten = new System.Threading.ManualResetEvent (false);
        static CrashHandler INSTANCE;
        CrashHandler() { }
        public static CrashHandler Instance {
            get {
                if (INSTANCE == null)
                    INSTANCE = new CrashHandler ();
                return INSTANCE;
            }
        }
        public void Init(Context ctx) {
            mDefaultHandler = Thread.DefaultUncaughtExceptionHandler;
            Thread.DefaultUncaughtExceptionHandler = this;
        }
        public void UncaughtException(Thread thread, Throwable ex) {
            // handleException always returns false, so the first branch runs whenever a previous
            // handler exists. For a null exception no file is written and the wait runs its full 3
            // seconds.
            if (!handleException(ex) && mDefaultHandler != null) {
                mLogWritten.WaitOne (3000);
                mDefaultHandler.UncaughtException (thread, ex);
            } else {
                try {
                    Thread.Sleep (3000);
                } catch (InterruptedException) {
                }
                Android.OS.Process.KillProcess (Android.OS.Process.MyPid ());
                JavaSystem.Exit (10);

            }
        }
        public static long CurrentTimeMillis ()
        {
            // Using DateTime.UtcNow to get the current UTC date time.
            // Then calculate the total milliseconds to the Unix epoch.
            return (long)(DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
        }

        bool handleException(Throwable ex) {
            if (ex == null) {
                return false;
            }
            string stack = ex.StackTrace;
            string message = ex.Message;  
            new System.Threading.Thread (delegate() {
                // Prepare gives this thread a message loop; Loop then runs it and does not return,
                // so the thread stays alive after the file is written.
                Looper.Prepare();
                string fileName = "ipe_crash-"+CurrentTimeMillis()+".log"; 
                string root = Android.OS.Environment.ExternalStorageDirectory.ToString();
                string folder = "IPE_LOG"; 
                root = root+"/"+folder;
                // File.Exists is false for a directory path, so CreateDirectory is called each
                // time; it does nothing when the folder already exists.
                if (!System.IO.File.Exists (root)) {
                    System.IO.Directory.CreateDirectory (root);
                }
                using (StreamWriter outputFile = new StreamWriter(root+"/"+fileName))
                {
                    outputFile.WriteLine(stack);
                    outputFile.WriteLine(message);
                }
                mLogWritten.Set ();
                Looper.Loop();
            }).Start ();
            return false;
        }
    }
}
