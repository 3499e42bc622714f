using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace DranoLix.Tests
{
    /// <summary> Runs the host program (a process of its own) against a device file, as a user drives it. </summary>
    internal static class HostRun
    {
        /// <summary> The device file of the README's start command. </summary>
        public static readonly string DemoDevice = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/devices/vdi-demo.txt"));

        /// <summary> What the screen shows once the demo device file's vehicle is read. </summary>
        public const string Connected = "#tv_vin \"1HGCM82633A004352\"";

        /// <summary>
        /// Runs the host, picks the dongle when the device list shows, and polls the screen until it contains `until`;
        /// then, for each step, types its command and polls until what was printed after it contains the step's `until`.
        /// Returns everything printed, the app's log and the dongle's requests (ANDROID_LOG) among it.
        /// </summary>
        public static string Run(string deviceFile, string until, params (string command, string until)[] steps)
        {
            return Run(deviceFile, until, null, steps);
        }

        /// <summary>
        /// As above, but a step whose command starts with '!' is not typed: `act` gets the rest of it and returns when done
        /// (e.g. the test, as the remote side, sends a message between two steps).
        /// </summary>
        public static string Run(string deviceFile, string until, Action<string> act, params (string command, string until)[] steps)
        {
            string dir = Path.Combine(Path.GetTempPath(), "dranolix-start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The run's sd card holds the app's own settings of the README start (the broker on this machine).
            Directory.CreateDirectory(Path.Combine(dir, "IcmDB"));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/sdcard/IcmDB/config.ini"), Path.Combine(dir, "IcmDB", "config.ini"));
            string file = Path.Combine(dir, "dongle.txt");
            File.WriteAllText(file, deviceFile);
            var psi = new ProcessStartInfo("dotnet", "Host.dll \"" + file + "\" \"" + dir + "\"")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            psi.Environment["ANDROID_DATA_DIR"] = dir;
            psi.Environment["ANDROID_LOG"] = "1";
            var output = new StringBuilder();
            using var host = Process.Start(psi);
            host.OutputDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
            host.ErrorDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
            host.BeginOutputReadLine();
            host.BeginErrorReadLine();
            string text = "";
            bool picked = false;
            int from = 0, step = 0;
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 90000 + 30000 * steps.Length)
            {
                Thread.Sleep(1000);
                lock (output) { text = output.ToString(); }
                if (!picked && text.Contains("[row 0] V.Dialogue_BLE_")) { host.StandardInput.WriteLine("pick 0"); picked = true; }
                if (text.IndexOf(until, from, StringComparison.Ordinal) >= 0)
                {
                    if (step == steps.Length) break;
                    from = text.Length;
                    if (steps[step].command.StartsWith("!")) act(steps[step].command.Substring(1));
                    else host.StandardInput.WriteLine(steps[step].command);
                    until = steps[step++].until;
                    continue;
                }
                host.StandardInput.WriteLine("screen");
            }
            host.StandardInput.WriteLine("quit");
            host.WaitForExit(10000);
            return text;
        }
    }
}
