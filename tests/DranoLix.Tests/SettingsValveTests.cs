/*
 * Checks the Settings tab's fields filled from dongle memory and the write a moved seek bar sends.
 * It also checks the Valve tab's mode as read and the command a mode tap sends. The dongle
 * requests asserted here appear because ANDROID_LOG puts them among the output.
 */
using Xunit;

namespace DranoLix.Tests
{
    /// <summary> The Settings tab (device memory) and the Valve tab, through the start against the README's device file. </summary>
    public class SettingsValveTests
    {
        [Fact]
        public void SettingsShowsTheDongleMemoryAndWritesTheMovedSunBar()
        {
            string screen = HostRun.Run(HostRun.DemoDevice, HostRun.Connected,
                ("tap btnSettings", "#etAutoMode3DelayTime \"200\""),
                ("seek sbSunBrightness 80", "f600 <- 3B-C8-42-A0-00-00 -> 7B"));

            Assert.Contains("SeekBar #sbSunBrightness [70/100]", screen);
            Assert.Contains("ToggleButton #tbValveNormalClose [CLOSE]", screen);
            Assert.Contains("EditText #etAutoMode1Tps \"20\"", screen);
            Assert.Contains("f600 <- 3B-C8-42-A0-00-00 -> 7B", screen);
        }

        [Fact]
        public void TheValveTabShowsTheDongleModeAndAModeTapSendsItsCommand()
        {
            string screen = HostRun.Run(HostRun.DemoDevice, HostRun.Connected,
                ("show btnValve", "shown btnValve"),
                ("tap btnValve", "RadioButton #rbValveMODE2 \"MODE 2\" [checked]"),
                ("tap rbValveMODE1", "[toast] Demo 1 Mode Actuator Succeeded."));

            // The whole output is searched, so requests made while the tab opens count as well as
            // those sent by the tap.
            Assert.Contains("f100 <- 00-1E -> 00-00-00-01-40-80-00-00", screen);
            Assert.Contains("RadioButton #rbValveMODE2 \"MODE 2\" [checked]", screen);
            Assert.Contains("f300 <- 30-10-03 -> 01", screen);
        }
    }
}
