/*
 * Tests that start the host as a separate dotnet process with a text device file, drive it through
 * standard input, and assert on the screen text it prints. Run writes the file to a new temp
 * directory, waits for a marker on screen, and optionally types one more command and waits again.
 * The tests check the home screen, the DTC list, and the failure dialog shown when one device line
 * is removed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace DranoLix.Tests
{
    /// <summary> The app's start, run by the host program (a process of its own) against a device file of the test's. </summary>
    public class StartTests
    {
        /// <summary>
        /// After the name, address and four-hex-digit value lines, each "service bytes -&gt; bytes"
        /// line is a request and the reply it gets; the failure test deletes the f300 line.
        /// </summary>
        const string Dongle = @"
name V.Dialogue_BLE_0007
address 00:80:E1:26:00:07
2A25 VD0000007
2A26 C21
2A28 1.05,2
f300 10 01 AA 55 -> 01
f000 00 -> 01
f000 01 -> 00 02 03 87
fa00 F0 0F 44 -> 00 00 01
fa00 F0 0F 45 -> 00 00 00 01 2C
fa00 F0 0F 3F -> 00 4C 41 42 43 44 31 32 33 34 35 36 37 38 39 30 31 32
fa00 F1 00 00 -> 00 00
fa00 F1 00 01 -> 00 00 01 01 03 35
";

        /// <summary>
        /// Runs the host, picks the dongle when the device list shows, and polls the screen until it contains `until`;
        /// then, if given, types `command` and polls until the screen contains `thenUntil`.
        /// </summary>
        static string Run(string deviceFile, string until, string command = null, string thenUntil = null)
        {
            // A fresh directory per run, so runs share no device file or data directory.
            string dir = Path.Combine(Path.GetTempPath(), "dranolix-start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "dongle.txt");
            File.WriteAllText(file, deviceFile);
            var psi = new ProcessStartInfo("dotnet", "Host.dll \"" + file + "\" \"" + dir + "\"")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            psi.Environment["ANDROID_DATA_DIR"] = dir;
            var output = new StringBuilder();
            using var host = Process.Start(psi);
            // The handler runs on another thread while the loop reads the builder, hence the
            // shared lock.
            host.OutputDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
            host.BeginOutputReadLine();
            string text = "";
            bool picked = false;
            var watch = Stopwatch.StartNew();
            // Polls once a second for at most 90 seconds and returns whatever was seen, so a
            // missing marker shows up as a failed Assert.
            while (watch.ElapsedMilliseconds < 90000 && !text.Contains(until))
            {
                Thread.Sleep(1000);
                lock (output) { text = output.ToString(); }
                // The pick is sent once, only after the dongle row appears.
                if (!picked && text.Contains("[row 0] V.Dialogue_BLE_0007")) { host.StandardInput.WriteLine("pick 0"); picked = true; }
                // Once the first marker is seen, the command is typed and the loop then waits for
                // thenUntil instead.
                if (command != null && text.Contains(until)) { host.StandardInput.WriteLine(command); until = thenUntil; command = null; }
                // Asking for the screen each pass makes the host print it, which is what fills the
                // output.
                host.StandardInput.WriteLine("screen");
            }
            host.StandardInput.WriteLine("quit");
            host.WaitForExit(10000);
            return text;
        }

        [Fact]
        public void StartConnectsToTheDongleAndShowsTheVehicleOnHome()
        {
            string screen = Run(Dongle, "#tv_vin \"LABCD123456789012\"");

            Assert.Contains("#tv_brand \"PELVETRO\"", screen);
            Assert.Contains("#tv_vehicle_name \"GR 125\"", screen);
            Assert.Contains("#tv_vin \"LABCD123456789012\"", screen);
        }

        [Fact]
        public void TheDtcTabShowsTheCodesTheDongleReportsWithTheirNames()
        {
            string screen = Run(Dongle, "#tv_vin \"LABCD123456789012\"", "tap btnDTC", "Crankshaft position sensor circuit");

            Assert.Contains("TextView \"P0101  Mass air flow circuit range\"", screen);
            Assert.Contains("TextView \"P0335  Crankshaft position sensor circuit\"", screen);
        }

        [Fact]
        public void AHandshakeTheDongleDoesNotAnswerEndsInTheReadFailedDialog()
        {
            string screen = Run(Dongle.Replace("f300 10 01 AA 55 -> 01", ""), "Reading the device failed.");

            Assert.Contains("[dialog] Exchanging data: Reading the device failed.", screen);
            Assert.Contains("#tv_brand \"EMPTY\"", screen);
        }
    }
}
