using System.Linq;
using Xunit;

namespace DranoLix.Tests
{
    /// <summary> The DTC tab's ECU groups and the ECU info tab, run through the start against the demo device file. </summary>
    public class DtcEcuInfoTests
    {
        /// <summary> The screens printed (each from its "== " line), in order. </summary>
        static string[] Screens(string text) =>
            text.Split("== DranoLix.MainActivity").Skip(1).ToArray();

        [Fact]
        public void AnEcuWithoutCodesShowsNoDtcAndAbsShowsItsOwnCodes()
        {
            // Engine's current DTCs answered with no codes (not the F1 00 form); the read at connection still lists them.
            string device = HostRun.DemoDevice.Replace("fa00 F1 00 01 -> 00 00 01 01 03 35", "fa00 F1 00 01 -> 00 00");

            string text = HostRun.Run(device, "fa00 <- 01-F1-00-00",
                ("tap btnDTC", "\"-  No DTC\""), ("tap ABS", "\"C0031  Rear left wheel speed sensor\""));

            string[] screens = Screens(text);
            Assert.Contains(screens, s => s.Contains("\"Engine\" [checked]") && s.Contains("TextView \"-  No DTC\"") && !s.Contains("P0101"));
            string abs = screens.Last();
            Assert.Contains("\"ABS\" [checked]", abs);
            Assert.Contains("TextView \"C0021  Front right wheel speed sensor\"", abs);
            Assert.Contains("TextView \"C0031  Rear left wheel speed sensor\"", abs);
            Assert.DoesNotContain("No DTC", abs);
        }

        [Fact]
        public void TheEcuInfoTabClosesItsProgressAndShowsEachEcusValues()
        {
            string text = HostRun.Run(HostRun.DemoDevice, HostRun.Connected,
                ("tap btnEcuInfo", "#tvEcuValue \"Active\""), ("tap ABS", "#tvEcuValue \"HW2.0\""));

            string last = Screens(text).Last();
            Assert.Contains("#tvEcuValue \"SW1.23\"", last);
            Assert.Contains("#tvEcuValue \"12.6 V\"", last);
            Assert.Contains("#tvEcuValue \"Active\"", last);
            Assert.Contains("#tvEcuValue \"HW2.0\"", last);
            Assert.DoesNotContain("[dialog]", last);
        }
    }
}
