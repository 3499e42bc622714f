/*
 * Checks the frame bytes that CtrlCmdManager.Create builds and that Unpack parses them back.
 */
using tw.com.kc.data.cmd;
using Xunit;

namespace DranoLix.Tests
{
    public class CtrlCmdTests
    {
        [Fact]
        public void CreateFramesFunctionStatusLengthReversedPayloadAndChecksum()
        {
            var bytes = new CtrlCmdManager().Create<ushort>(CtrlCmdFunction.RecordActiveMode, 1, 1);

            // The whole expected frame is fixed, so any change in field order, byte order or
            // checksum fails this test.
            Assert.Equal("F3-01-00-02-00-01-F2-88", System.BitConverter.ToString(bytes));
        }

        [Fact]
        public void UnpackGivesBackTheCommandAndRefusesABadChecksum()
        {
            var manager = new CtrlCmdManager();
            var bytes = manager.Create(CtrlCmdFunction.ProfessionalPermission, new byte[] { 1, 2, 3 }, 2);

            var cmd = manager.Unpack(bytes);
            Assert.Equal(CtrlCmdFunction.ProfessionalPermission, cmd.Function);
            Assert.Equal(2, cmd.Status);
            Assert.Equal(new byte[] { 1, 2, 3 }, cmd.PayLoadRawVals);

            // Flipping every bit of the last byte, the checksum going by the test's name, makes
            // Unpack give null rather than throw.
            bytes[bytes.Length - 1] ^= 0xFF;
            Assert.Null(manager.Unpack(bytes));
        }
    }
}
