/*
 * Drives the app in the host against a device file while an Expert object acts as the PC on the
 * ActiveMQ broker. The Expert reads the data and reply topics on background threads and sends on
 * the command topic. Each test starts an Expert and runs a script of host steps with expected
 * output through HostRun.Run, passing a callback that either waits for a data frame or sends the
 * expert's command. It then checks the printed output and the messages the Expert collected. Those
 * lists fill from listener threads, so tests read them only through Copy, as BitConverter hex text
 * such as "F3-01-00".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Apache.NMS;
using tw.com.kc.amq;
using tw.com.kc.data.cmd;
using Xunit;

namespace DranoLix.Tests
{
    /// <summary>
    /// The ActiveMQ pages (LV Cloud, Data monitor, Professional mode, TestFunc, Remote diagnosis), run by the host
    /// against the README's device file while the test plays the expert's PC on the broker (bash .ci/broker.sh start).
    /// The app's topics are fixed, so these tests share AmqTests' collection.
    /// </summary>
    [Collection("Amq")]
    public class AmqPagesTests
    {
        /// <summary>
        /// EngineSpeed is the first seven bytes of EngineSpeedAndBattery, so a frame carrying only
        /// it is told apart from the longer one by exact equality, never by prefix.
        /// </summary>
        const string EngineSpeedAndBattery = "00-00-04-45-3B-80-00-39-00-01-41-5C-CC-CD";
        const string EngineSpeed = "00-00-04-45-3B-80-00";

        /// <summary> The expert's PC: reads the data topic and the app's control topic, sends on the topic the app reads. </summary>
        sealed class Expert : IDisposable
        {
            readonly AMQManager amq = new AMQManager("tcp://127.0.0.1:61613");
            readonly IMessageProducer commands;
            /// <summary>
            /// Listener threads append to these lists while the test thread reads them, so every
            /// access takes a lock on the list itself.
            /// </summary>
            public readonly List<string> Data = new List<string>(), Replies = new List<string>();

            public Expert()
            {
                Assert.True(amq.Connect());
                Listen(amq.CreateConsumer("topic://VTMS_Data"), Data);
                Listen(amq.CreateConsumer("topic://RecvCh"), Replies);
                commands = amq.CreateProducer("topic://SendCh");
            }

            /// <summary>
            /// Each consumer gets its own background thread, so the process can end while it still
            /// waits on the broker. Bytes become hex text such as "F3-01-00" before they are
            /// stored, and any exception ends the thread without a trace.
            /// </summary>
            void Listen(IMessageConsumer consumer, List<string> into)
            {
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            byte[] bytes = amq.RecvBytesMessage(consumer, 200);
                            if (bytes != null) { lock (into) { into.Add(BitConverter.ToString(bytes)); } }
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Taken under the list's lock, so callers can enumerate the snapshot while the
            /// listeners keep appending.
            /// </summary>
            public List<string> Copy(List<string> list) { lock (list) { return list.ToList(); } }

            /// <summary> Waits up to 30 s until a message of the list matches. </summary>
            public void Await(List<string> list, Func<string, bool> match)
            {
                // 300 rounds of 100 ms give the 30 s. A timeout returns quietly and leaves any
                // failure to later assertions or expected output.
                for (int i = 0; i < 300 && !Copy(list).Any(match); i++) { Thread.Sleep(100); }
            }

            /// <summary> "F0" sends that control frame (status 1, value 1); hex bytes are sent as they are and the reply awaited. </summary>
            public void Act(string command)
            {
                byte[] bytes = command.Split(' ').Select(b => Convert.ToByte(b, 16)).ToArray();
                if (bytes.Length == 1)
                {
                    amq.SendMessage(commands, new CtrlCmdManager().Create<ushort>((CtrlCmdFunction)bytes[0], 1, 1));
                    return;
                }
                // The count is taken before sending, so only a message that arrives after this
                // send ends the wait. With 4 replies already stored, the wait ends when a fifth
                // arrives or after 30 s.
                int count = Copy(Replies).Count;
                amq.SendMessage(commands, bytes);
                Await(Replies, r => Copy(Replies).Count > count);
            }

            public void Dispose() { amq.Close(); }
        }

        static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        [Fact]
        public void LvCloudsChosenItemsReachTheBrokerUnderTheirIdsAndAReSendUploadsOnlyItsItems()
        {
            using var expert = new Expert();
            // The callback blocks until the expert has received a data frame equal to the text it
            // is given, so the script goes on only after that upload arrived.
            string output = HostRun.Run(HostRun.DemoDevice, HostRun.Connected, command => expert.Await(expert.Data, m => m == command),
                ("tap btnLvCloud", "OrderToggleButton \"ABS\""),
                ("tap ABS", "TextView \"Battery voltage\""),
                ("row lvItems 0", "tapped row 0 of lvItems"),
                ("row lvItems 3", "tapped row 3 of lvItems"),
                ("tap btnSendLv", "#tvDMValue \"13.8\""),
                ("tap btnAmqSend", "[dialog] Exit: Remote functions send data over the network. Continue?"),
                ("press positive", "pressed positive"),
                ("!" + EngineSpeedAndBattery, ""),
                ("tap btnLvCloud", "#btnSendLv"),
                ("row lvItems 3", "tapped row 3 of lvItems"),
                ("tap btnSendLv", "f100 <- 00-02 -> "),
                ("!" + EngineSpeed, ""));

            Assert.Contains("TextView #tvDMItem \"RPM\"\n    TextView #tvDMValue \"3000\"", output);
            Assert.Contains("TextView #tvDMItem \"VB\"\n    TextView #tvDMValue \"13.8\"", output);
            List<string> data = expert.Copy(expert.Data);
            Assert.Contains(EngineSpeedAndBattery, data);
            // IndexOf finds only the first exact match. If the re-send never arrives it gives -1,
            // which is below any found index, so the check fails and lists the received frames.
            int resent = data.IndexOf(EngineSpeed);
            Assert.True(resent > data.IndexOf(EngineSpeedAndBattery), string.Join("\n", data));
            // From the re-send on, the frame that also carries the battery value must not recur,
            // so the second send uploaded only EngineSpeed.
            Assert.DoesNotContain(EngineSpeedAndBattery, data.Skip(resent));
        }

        [Fact]
        public void TheExpertsCommandsEnterProfessionalModeAndBackLeavesIt()
        {
            using var expert = new Expert();
            string output = HostRun.Run(HostRun.DemoDevice, HostRun.Connected, expert.Act,
                ("tap btnLvCloud", "#btnSendLv"),
                ("row lvItems 0", "tapped row 0 of lvItems"),
                ("tap btnSendLv", "#tvDMValue \"3000\""),
                ("!F0", "[dialog] Professional mode: Waiting for permission to edit"),
                ("press positive", "#tvStatus \"Edit permission granted.\""),
                ("!F3", "#tvStatus \"Record mode on.\""),
                ("!F2", "#tvStatus \"Live data upload started.\""),
                ("back", "[dialog] Exit: Leave professional mode?"),
                ("press positive", "#btnSendLv"));

            Assert.Contains("#tvStatus \"Edit permission granted.\"", output);
            Assert.Contains("#tvStatus \"Live data upload started.\"", output);
            Assert.Contains("[dialog] Exit: Leave professional mode?", output);
            // Searching only after the last "pressed positive" checks the page shown once
            // professional mode was left, not the earlier one.
            Assert.Contains("AutoFitButton #btnSendLv \"SEND\"", output.Substring(output.LastIndexOf("pressed positive")));
            // Record mode is asked once (again only if a reply comes late), not over and over.
            Assert.InRange(Count(output, "f300 <- 10-12-52-53 -> 01"), 1, 3);
            List<string> replies = expert.Copy(expert.Replies);
            Assert.Contains(replies, r => r.StartsWith("F3-01-00-02-00-01"));
            Assert.Contains(replies, r => r.StartsWith("F2-01-00-02-00-01"));
            Assert.Contains(EngineSpeed, expert.Copy(expert.Data));
        }

        [Fact]
        public void TestFuncWithAmqOnUploadsLiveDataAndTheDonglesDtcs()
        {
            using var expert = new Expert();
            // A data message of 23 characters is eight bytes in hex text (8 × 2 digits + 7
            // dashes), which is what this callback awaits.
            HostRun.Run(HostRun.DemoDevice, HostRun.Connected, command => expert.Await(expert.Data, m => m.Length == 23),
                ("show btnTestFunc", "shown btnTestFunc"),
                ("tap btnTestFunc", "#btnAmqStart"),
                ("tap btnAmqStart", "#tvAmqStatus \"tcp://127.0.0.1:61613"),
                ("tap btnHome", "tapped btnHome"),
                ("tap btnTestFunc", "f400 <- 01 -> "),
                ("!dtc", ""));

            List<string> data = expert.Copy(expert.Data);
            Assert.Contains("00-00-04-45-3B-80-00-03-00-04-3F-80-00-00-38-00-80-41-48-00-00-39-00-01-41-5C-CC-CD", data);
            string dtcs = data.FirstOrDefault(m => m.Length == 23);
            // The two four-byte groups are accepted in either order. If no such message arrived,
            // dtcs is null and the failure message lists all received data.
            Assert.True(dtcs == "00-00-01-01-00-00-03-35" || dtcs == "00-00-03-35-00-00-01-01", string.Join("\n", data));
        }

        [Fact]
        public void RemoteDiagnosisRelaysTheExpertsCommandsAndRepliesAndStopSendsTheExitOnce()
        {
            using var expert = new Expert();
            // The "wait" step only sleeps 3 s after the stop tap, before the screen is printed.
            // Every other command goes to the expert.
            string output = HostRun.Run(HostRun.DemoDevice, HostRun.Connected, command => { if (command == "wait") Thread.Sleep(3000); else expert.Act(command); },
                ("show btnRemoteDiag", "shown btnRemoteDiag"),
                ("tap btnRemoteDiag", "#btnRemoteDiagStart"),
                ("tap btnRemoteDiagStart", "tapped btnRemoteDiagStart"),
                ("!F0 0F 3F", ""),
                ("!F0 99 99", ""),
                ("!F0 0F 44", ""),
                ("tap btnRemoteDiagStart", "f300 <- 90-82"),
                ("!wait", ""),
                ("screen", "#tvRemoteSend"));

            List<string> replies = expert.Copy(expert.Replies);
            int vin = replies.IndexOf("00-31-48-47-43-4D-38-32-36-33-33-41-30-30-34-33-35-32"), ee = replies.IndexOf("EE"), ecus = replies.IndexOf("00-00-01-00-02");
            // All three replies must be present (vin >= 0 ensures the first) and stand in this
            // order in the list.
            Assert.True(vin >= 0 && vin < ee && ee < ecus, string.Join("\n", replies));
            // Stop sends the exit (again only if its reply comes late) and not the last command again.
            string afterStop = output.Substring(output.LastIndexOf("tapped btnRemoteDiagStart"));
            Assert.InRange(Count(afterStop, "f300 <- 90-82 -> 01"), 1, 2);
            Assert.DoesNotContain("fa00 <- 01-F0-0F-44", afterStop);
        }

        [Fact]
        public void RemoteDiagnosisSendsACommandOfTwoPacketsAndReadsAReplyOfSixBlocksWhole()
        {
            // 20 command bytes go in two DataLink packets; the 100 reply bytes come in six blocks, read in two rounds (5 + 1).
            string command = "F0 0F 40 " + string.Join(" ", Enumerable.Repeat("11", 17));
            // Reply bytes 00 through 63 hex, joined with dashes as the Expert's entries are. They
            // are written with spaces in the device-file line added below.
            string reply = string.Join("-", Enumerable.Range(0, 100).Select(i => i.ToString("X2")));
            using var expert = new Expert();
            // The extra device-file line maps this exact 20-byte command to the 100-byte reply.
            // expert.Act sends the command and waits for any new reply.
            HostRun.Run(HostRun.DemoDevice + "\nfa00 " + command + " -> " + reply.Replace('-', ' ') + "\n", HostRun.Connected, expert.Act,
                ("show btnRemoteDiag", "shown btnRemoteDiag"),
                ("tap btnRemoteDiag", "#btnRemoteDiagStart"),
                ("tap btnRemoteDiagStart", "tapped btnRemoteDiagStart"),
                ("!" + command, ""),
                ("tap btnRemoteDiagStart", "tapped btnRemoteDiagStart"));

            // The reply must arrive as one message holding all 100 bytes, not as separate blocks.
            Assert.Contains(reply, expert.Copy(expert.Replies));
        }
    }
}
