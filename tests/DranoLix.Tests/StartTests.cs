/*
 * Runs the host against a small inline dongle file. It checks the vehicle shown on home and the
 * codes on the DTC tab, then the failure dialog when one handshake reply is taken out.
 */
using Xunit;

namespace DranoLix.Tests
{
    /// <summary> The app's start, run by the host program (a process of its own) against a device file of the test's. </summary>
    public class StartTests
    {
        /// <summary>
        /// The name begins with V.Dialogue_BLE_, the text HostRun waits for before typing pick 0.
        /// Without it, no device is picked.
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

        [Fact]
        public void StartConnectsToTheDongleAndShowsTheVehicleOnHome()
        {
            // With no steps, Run returns as soon as the expected VIN line first appears.
            string screen = HostRun.Run(Dongle, "#tv_vin \"LABCD123456789012\"");

            Assert.Contains("#tv_brand \"PELVETRO\"", screen);
            Assert.Contains("#tv_vehicle_name \"GR 125\"", screen);
            Assert.Contains("#tv_vin \"LABCD123456789012\"", screen);
        }

        [Fact]
        public void TheDtcTabShowsTheCodesTheDongleReportsWithTheirNames()
        {
            // The step waits for the second code's name, so both rows are printed before the
            // asserts.
            string screen = HostRun.Run(Dongle, "#tv_vin \"LABCD123456789012\"", ("tap btnDTC", "Crankshaft position sensor circuit"));

            Assert.Contains("TextView \"P0101  Mass air flow circuit range\"", screen);
            Assert.Contains("TextView \"P0335  Crankshaft position sensor circuit\"", screen);
        }

        [Fact]
        public void AHandshakeTheDongleDoesNotAnswerEndsInTheReadFailedDialog()
        {
            // Replacing that line with an empty string leaves the request without a reply. The run
            // waits for the failure text instead of a VIN, and the brand stays EMPTY.
            string screen = HostRun.Run(Dongle.Replace("f300 10 01 AA 55 -> 01", ""), "Reading the device failed.");

            Assert.Contains("[dialog] Exchanging data: Reading the device failed.", screen);
            Assert.Contains("#tv_brand \"EMPTY\"", screen);
        }
    }
}
