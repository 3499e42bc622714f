/*
 * Captures device log output into a text file on external storage. Go starts a Java thread that
 * runs LogCatProcess forever. That thread names a file by the current time under a Log folder and
 * opens a writer. It then repeatedly clears the log buffer, runs logcat filtered to the
 * StateMachine tag and the constructor's tag, and appends each line it reads. The writer and file
 * fields are static, so all instances share them; each thread assigns its own writer, the latest
 * assignment wins, and the finalizer closes whichever writer is current.
 */
using System;
using System.Linq;
using Android.Media;
using Android.App;
using Java.IO;
using Java.Lang;
using Android.OS;
using Java.Text;

namespace DranoLix
{
    public class LogCat2File
    {
        /// <summary>
        /// 是否存到SD卡
        /// </summary>
        private bool Enable = false;

        /// <summary>
        /// 檔案名稱
        /// </summary>
        private string FileName;

        private string tag;

        private static FileWriter logfw = null;

        /// <summary>
        /// 文件
        /// </summary>
        private static Java.IO.File logFile;

        /// <summary>
        /// 建立 logcat 記錄器, 將 StateMachine 與指定 tag 的 log 寫入 /sdcard/Log/ 之下以時間命名的 logcat 檔
        /// </summary>
        /// <param name="tag"></param>
        public LogCat2File(string tag)
        {
            this.tag = tag;
        }

        /// <summary>
        /// Closes the shared static writer, which another instance's thread may still be writing
        /// to.
        /// </summary>
        ~LogCat2File()
        {
            if (logfw != null)
            {
                logfw.Close();
            }
        }

        /// <summary>
        /// Start a new thread for LogCat daemon
        /// </summary>
        public void Go()
        {
            new Java.Lang.Thread(() => LogCatProcess()).Start();
        }

        /// <summary>
        /// The routine to find the log type
        /// </summary>
        private void LogCatProcess()
        {
            Java.Util.Date date = new Java.Util.Date();
            Java.Text.SimpleDateFormat df = new Java.Text.SimpleDateFormat("yyyy.MM.dd.hh.mm.ss");

            Java.IO.File logDirectory = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory + "/Log");

            logFile = new Java.IO.File(logDirectory, "logcat" + df.Format(date) + ".txt");


            if (!logDirectory.Exists())
            {
                logDirectory.Mkdir();
            }

            // The -s option silences every other tag, so only StateMachine and this instance's tag
            // pass, each at debug level or higher.
            string[] cmd = { "logcat", "-s", "StateMachine:D", tag + ":D" };

            try
            {
                logFile.CreateNewFile();
                //允許mediascan掃瞄到log檔
                MediaScannerConnection.ScanFile(global::Android.App.Application.Context, new string[] { logFile.AbsolutePath },
                null, null);

                logfw = new FileWriter(logFile);

                if (logfw == null)
                {
                    return;
                }
            }
            catch (IOException ex)
            {
                // If setup fails, the writer may stay null; the loop below still runs but drops
                // every line, because each append is guarded by the null check.
                ex.PrintStackTrace();
            }

            while (true)
            {
                Java.Lang.Process process;
                try
                {
                    // Clearing first means each pass records only entries logged after the clear,
                    // so restarting logcat does not write earlier lines a second time.
                    process = Runtime.GetRuntime().Exec("logcat -c");
                    process.WaitFor();
                    Thread.Sleep(1000);

                    BufferedReader bufferedReader = null;
                    process = Runtime.GetRuntime().Exec(cmd);
                    bufferedReader = new BufferedReader(new InputStreamReader(process.InputStream), 1024);

                    string str = null;
                    // ReadLine returns null only when the logcat process ends its output; the
                    // outer loop then clears the buffer and starts logcat again.
                    while ((str = bufferedReader.ReadLine()) != null)
                    {
                        if (logfw != null)
                        {
                            logfw.Append(str);
                            logfw.Append("\n");
                            // Flushing after each line keeps the file on disk up to date with the
                            // last line read.
                            logfw.Flush();
                        }
                    }
                }
                catch (IOException ex)
                {
                    ex.PrintStackTrace();
                }
                catch (InterruptedException ex)
                {
                    ex.PrintStackTrace();
                }
            }
        }
    }
}
