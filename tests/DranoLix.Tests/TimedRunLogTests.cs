/*
 * Runs the 0-100 and 0-400 timed runs, the replay chart and the Log page against the demo device.
 * The checks cover screen text and the dongle requests logged in the output. A step whose until is
 * the tap's own echo, such as tapped btn0_100, waits only for that echo, not for any page state.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace DranoLix.Tests
{
    /// <summary> The 0-100 / 0-400 timed runs, their replay chart and the Log page, from the start with their tabs shown. </summary>
    public class TimedRunLogTests
    {
        [Fact]
        public void A0To100RunShowsItsTimeAndItsChartPlaysEveryPointOfTheRunLog()
        {
            string screen = HostRun.Run(HostRun.DemoDevice, HostRun.Connected,
                ("show btn0_100", "shown btn0_100"),
                ("tap btn0_100", "tapped btn0_100"),
                ("tap btnStart", "f500 <- 00-03"),
                ("screen", "#textViewTime \"04.52\""),
                ("tap btnDisplayChart", "tapped btnDisplayChart"),
                ("tap btnRunChart", "| TPS: 0,0 2000,77.78 4520,100\""));

            Assert.Contains("#textViewTime \"04.52\"", screen);
            // Assert.Single needs exactly one match in the whole run. The trailing space keeps a
            // longer payload such as 00-00-01 from matching.
            Assert.Single(Regex.Matches(screen, "f500 <- 00-00 "));
            // Each series lists time,value points. The last time, 4520, is the same run as the
            // 04.52 shown in textViewTime.
            Assert.Contains("TChart \"0 - 100 LOG | RPM: 0,0 2000,80 4520,100 | VSS: 0,0 2000,60 4520,100 | TPS: 0,0 2000,77.78 4520,100\"", screen);
        }

        [Fact]
        public void TheFinishOfA0To400RunStopsThe0To400Mode()
        {
            string screen = HostRun.Run(HostRun.DemoDevice, HostRun.Connected,
                ("show btn0_400", "shown btn0_400"),
                ("tap btn0_400", "tapped btn0_400"),
                ("tap btnStart", "f300 <- 30-20-02-00 -> 01"));

            Assert.Contains("f300 <- 30-20-02-00 -> 01", screen);
            Assert.DoesNotContain("f300 <- 30-20-01-00", screen);
        }

        [Fact]
        public void LogShowsTheDonglesAverageFuelAndItsClearButtonClearsIt()
        {
            string screen = HostRun.Run(HostRun.DemoDevice, HostRun.Connected,
                ("show btnLog", "shown btnLog"),
                ("tap btnLog", "#tvAVG \"12.5\""),
                ("tap btnClearAVG", "f600 <- 3B-CD-00-00-00-00 -> 7B"),
                ("screen", "#tvAVG \"0.0\""));

            Assert.Contains("#tvAVG \"12.5\"", screen);
            // Both values are searched across the whole output, so the page must have shown the
            // dongle's 12.5 and, after the clear request, 0.0.
            Assert.Contains("#tvAVG \"0.0\"", screen);
        }

        [Fact]
        public void LogOpenedBeforeTheVehicleIsReadShowsItsVinOnceRead()
        {
            // Starting from the device list row lets the Log tab open before the vehicle is read.
            // The last step then waits for the VIN to fill in on that page.
            string screen = HostRun.Run(HostRun.DemoDevice, "[row 0] V.Dialogue_BLE_",
                ("show btnLog", "shown btnLog"),
                ("tap btnLog", "#tvVIN \"1HGCM82633A004352\""));

            Assert.Contains("#tvVIN \"1HGCM82633A004352\"", screen);
        }
    }
}
