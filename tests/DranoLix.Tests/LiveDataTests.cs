/*
 * Shows the hidden Live data and LV icon tabs and checks the titles, values and units drawn in
 * their slots and rows against the device file's replies. Every Live data assertion goes through
 * LastScreen, so it sees the state after the last step and not an earlier print of the same
 * activity.
 */
using Xunit;

namespace DranoLix.Tests
{
    /// <summary> The Live data and LV icon tabs (hidden as shipped, shown through UIModel), run by the host against the README's device file. </summary>
    public class LiveDataTests
    {
        /// <summary>
        /// If no main activity screen was printed, LastIndexOf gives -1 and Substring throws, so
        /// the test fails there.
        /// </summary>
        static string LastScreen(string output) => output.Substring(output.LastIndexOf("== DranoLix.MainActivity"));

        [Fact]
        public void ASlotShowsTheValueOfTheItemChosenForItInTheDialog()
        {
            // The row step waits for the dongle exchange logged after the item is chosen. The
            // extra screen step waits for one more id in a fresh print, so the redrawn slots are
            // on screen before the asserts.
            string output = HostRun.Run(HostRun.DemoDevice, HostRun.Connected,
                ("show btnLiveData", "shown btnLiveData"),
                ("tap btnLiveData", "#tvRightBottomValue \"13.8\""),
                ("tap rlLeftTop", "Battery voltage"),
                ("row lvLiveDataItems 3", "f100 <- 03-90-03-87-00-32-00-02"),
                ("screen", "#img_short_term_fuel_trim_bank_2"));

            string screen = LastScreen(output);
            // The expected text includes the newline and indentation between title, value and
            // unit, which ties the three TextViews to one slot as adjacent lines.
            Assert.Contains("#tvLeftTopTitle \"VB\"\n    TextView #tvLeftTopValue \"13.8\"\n    TextView #tvLeftTopUnit \"V\"\n", screen);
            Assert.Contains("#tvRightTopTitle \"TPS\"\n    TextView #tvRightTopValue \"12.5\"\n", screen);
            Assert.Contains("#tvLeftBottomTitle \"FAN\"\n    TextView #tvLeftBottomValue \"ON\"\n", screen);
        }

        [Fact]
        public void APatternItemShowsItsText()
        {
            string output = HostRun.Run(HostRun.DemoDevice, HostRun.Connected,
                ("show btnLiveData", "shown btnLiveData"),
                ("tap btnLiveData", "#tvRightBottomValue \"13.8\""));

            Assert.Contains("#tvLeftBottomTitle \"FAN\"\n    TextView #tvLeftBottomValue \"ON\"\n", LastScreen(output));
        }

        [Fact]
        public void WithTwoItemsTheirSlotsAreShown()
        {
            // Cutting this reply to its first four bytes gives the run the two-item variant the
            // test name refers to.
            string twoItems = HostRun.DemoDevice.Replace("f000 01 -> 00 02 03 87 00 32 03 90", "f000 01 -> 00 02 03 87");
            string output = HostRun.Run(twoItems, HostRun.Connected,
                ("show btnLiveData", "shown btnLiveData"),
                ("tap btnLiveData", "#tvRightTopValue \"12.5\""));

            Assert.Contains("#tvLeftTopTitle \"RPM\"\n    TextView #tvLeftTopValue \"3000\"\n", LastScreen(output));
        }

        [Fact]
        public void TheLvIconTabShowsItsItemsValues()
        {
            string output = HostRun.Run(HostRun.DemoDevice, HostRun.Connected,
                ("show btnLVIcon", "shown btnLVIcon"),
                ("tap btnLVIcon", "TextView \"TPS  12.5\""));

            string screen = LastScreen(output);
            // Each row reads as the item's title, two spaces, then its value.
            Assert.Contains("TextView \"RPM  3000\"", screen);
            Assert.Contains("TextView \"VB  13.8\"", screen);
            Assert.Contains("TextView \"TPS  12.5\"", screen);
        }
    }
}
