/*
 * Drives the host through the hidden Flash ECU and Actuator tabs. Each test reveals a tab with a
 * show command and taps through its pages, waiting for each step's marker before the next command.
 * It then checks only the part of the output printed after the last step that matters.
 */
using Xunit;

namespace DranoLix.Tests
{
    /// <summary> The Flash ECU and Actuator tabs (hidden as shipped, shown for the run), from the README's start. </summary>
    public class FlashActuatorTests
    {
        [Fact]
        public void TheFlashTabOpensItsPageAndLoadStartsTheGif()
        {
            string output = HostRun.Run(HostRun.DemoDevice, HostRun.Connected,
                ("show btnFlashEcu", "shown btnFlashEcu"), ("tap btnFlashEcu", "#btnLoadGif"), ("tap btnLoadGif", "[animating]"));
            // LastIndexOf picks the final print after the Load tap, so earlier screens that showed
            // the same button cannot satisfy the asserts.
            string screen = output.Substring(output.LastIndexOf("tapped btnLoadGif"));

            Assert.Contains("ImageButton #btnFlashEcu [flashecu_button_gray]", screen);
            Assert.Contains("GifImageView #gif_imageview [animating]", screen);
        }

        [Fact]
        public void BackOnAnActuatorItemReturnsToTheActuatorMenu()
        {
            string output = HostRun.Run(HostRun.DemoDevice, HostRun.Connected,
                ("show btnActuator", "shown btnActuator"), ("tap btnActuator", "#lvActFunction"),
                ("row lvActFunction 1", "#wheelPicker1"), ("back", "#LLHeaderWrapper"));
            // The newlines on both sides match only a line that is exactly the echoed back
            // command.
            string screen = output.Substring(output.LastIndexOf("\nback\n"));

            Assert.Contains("ListView #lvActFunction", screen);
            // A back that stayed on the item page or reached the exit prompt fails one of these
            // two checks.
            Assert.DoesNotContain("#wheelPicker1", screen);
            Assert.DoesNotContain("Exit the app?", screen);
        }

        [Fact]
        public void TheMapTabLeavesTheActuatorMenuOpenedFromTheMap()
        {
            string output = HostRun.Run(HostRun.DemoDevice, HostRun.Connected,
                ("show btnActuator", "shown btnActuator"), ("tap btnMap", "TextView \"MAP\""),
                ("tap btnActuator", "#lvActFunction"), ("tap btnMap", "TextView \"MAP\""));
            // Cutting at the last map tap leaves out the actuator menu printed just before it.
            string screen = output.Substring(output.LastIndexOf("tapped btnMap"));

            Assert.Contains("TextView \"MAP\"", screen);
            Assert.DoesNotContain("#lvActFunction", screen);
        }
    }
}
