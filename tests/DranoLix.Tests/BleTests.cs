using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.OS;
using CommonLib.CaldaRel.Communication.BLE;
using CommonLib.CaldaRel.Data;
using SyviTec.Communication.BLE;
using SyviTec.Communication.BLE.AndroidBLE;
using Xunit;

namespace DranoLix.Tests
{
    /// <summary> One BLEWrapper scanned and connected to the stand-in dongle, with a main looper running. </summary>
    public class BleFixture
    {
        public readonly BLEWrapper Ble;
        public readonly BleDeviceInfo Info = new BleDeviceInfo();
        public readonly string FoundName;

        public BleFixture()
        {
            var looperReady = new ManualResetEventSlim();
            new Thread(() => { Looper.PrepareMainLooper(); looperReady.Set(); Looper.Loop(); }) { IsBackground = true }.Start();
            looperReady.Wait();

            string file = Path.Combine(Path.GetTempPath(), "ble-test-dongle.txt");
            File.WriteAllLines(file, new[]
            {
                "name V.Dialogue_BLE_T1", "address 00:80:E1:00:00:07", "2A25 SN7", "2A26 C21", "2A28 1.05,2",
                "f300 10 01 AA 55 -> 01",
                "f200 0F 44 -> 00 01",
                "f100 00 01 00 02 -> 00 00 00 03 45 3B 80 00 42 B4 00 00",
                "fa00 F0 0F 3F -> 00 31 48 47 43 4D 38 32 36 33 33 41 30 30 34 33 35 32",
                "fa00 F0 0F 40 -> " + string.Join(" ", Enumerable.Range(0, 190).Select(b => b.ToString("X2"))),
                "f300 22 30 00 00 00 -> 41 20 00 00",
                "f800 01 02 -> AA", "f800 00 -> 02", "f800 01 -> 01 11 12", "f800 02 -> 02 21 22",
            });
            DongleStandIn.DeviceFile = file;

            Ble = new BLEWrapper(new Activity(), "V.Dialogue_BLE_");
            Ble.BindBleDeviceInfo(Info);
            Ble.BLEConnectOverTime = () => { };
            Ble.BLEDiscoveredDeviceAction = (name, mac, rssi) => { };
            if (Ble.GetPeripheralAwait())
            {
                FoundName = Ble.DeviceName;
                Ble.Connect();
                Wait(() => Ble.IsConnected, 10000);
            }
        }

        public static bool Wait(Func<bool> done, int millis)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (!done()) { if (sw.ElapsedMilliseconds > millis) { return false; } Thread.Sleep(5); }
            return true;
        }
    }

    public class BleTests : IClassFixture<BleFixture>
    {
        private readonly BLEWrapper ble;
        private readonly BleFixture fixture;

        public BleTests(BleFixture fixture)
        {
            this.fixture = fixture;
            ble = fixture.Ble;
        }

        [Fact]
        public void ScanFindsTheDongleByNameAndConnectDiscoversItsServices()
        {
            Assert.Equal("V.Dialogue_BLE_T1", fixture.FoundName);
            Assert.True(ble.IsConnected);
            Assert.Equal("V.Dialogue_BLE_T1", fixture.Info.DeviceName);
            Assert.Contains(ble.GetServices(), s => s.Uuid.Equals(LorbefenUuid.SETTING_SERVICE_UUID));
        }

        [Fact]
        public void SettingHandshakeIsAnsweredOk()
        {
            Assert.True(ble.InitCommunication());
            Assert.Equal(new byte[] { 0x01 }, ble.GetSettingValue());
        }

        [Fact]
        public void SettingWaitsForItsOwnAnswerAndTestPresentSelectsItsWriteOnlyService()
        {
            Assert.True(ble.Setting(ProtocolType.SETTING));
            Assert.Equal(1, ble.SendAndReadData(VdiCommand.InitCmd));
            Assert.Equal(0, ble.SendAndReadData(new byte[] { 0x10, 0x01, 0x00, 0x00 }));
            Assert.True(ble.Setting(ProtocolType.TEST_PRESENT));
        }

        [Fact]
        public void MemoryReadOfAnIdTheDongleDoesNotAnswerEndsWithNull()
        {
            Assert.True(ble.InitCommunication());
            Assert.Equal(10f, ble.ReadSettingValueFromMemory(new List<uint> { 0x30000000 })[0x30000000]);
            var read = Task.Run(() => ble.ReadSettingValueFromMemory(new List<uint> { 0x30000000, 0x30000004 }));
            Assert.True(read.Wait(5000));
            Assert.Null(read.Result);
        }

        [Fact]
        public void InfoReadGivesTheEcuId()
        {
            Assert.True(ble.Setting(ProtocolType.INFO));
            Assert.Equal(new byte[] { 0x00, 0x01 }, ble.SendAndReadDataAsync(VdiCommand.GetEcuIdCmd).Result);
        }

        [Fact]
        public void LiveDataReplyIsDecodedWithTheFirmwaresMaskWidth()
        {
            ble.ReadFirmwareRevision();
            Assert.True(BleFixture.Wait(() => ble.FirmwareMajorVersion == 'C', 2000));
            ConcurrentDictionary<int, float> values = null;
            ble.GetLvDataAction = v => values = v;

            Assert.True(ble.SendLvData(new List<uint> { 1, 2 }));
            Assert.True(BleFixture.Wait(() => values != null && values.Count == 2, 1000));
            Assert.Equal(3000f, values[1]);
            Assert.Equal(90f, values[2]);
            ble.SendAndReadDataAsync(VdiCommand.StopLVCmd).Wait();
        }

        [Fact]
        public void DataLinkReadOfTheVinIsUnframed()
        {
            DataLinkProtocol dlp = ble.DataLinkProtocol;
            Assert.True(ble.Setting(ProtocolType.DATA_LINK_J1939));
            RemoteDiagnositcVdiCommand.Build(new byte[] { 0xF0, 0x0F, 0x3F }, RemoteDiagnositcVdiCommand.Mode.Send);
            Assert.Equal(new byte[] { 0x91, 0x01, 0x01 }, ble.SendAndReadDataAsync(RemoteDiagnositcVdiCommand.SendCommand).Result);
            Assert.Equal(1, ble.SendDataAsync(RemoteDiagnositcVdiCommand.SendDataValues[0].ToArray()).Result);

            Assert.True(BleFixture.Wait(() => dlp.ReadValue != null && dlp.ReadValue[0] == 0x90, 1000));
            Assert.Equal(1, ble.SendDataAsync(new byte[] { 0x91, (byte)dlp.RecvTotalBlockCount, 0x01 }).Result);
            Assert.True(BleFixture.Wait(() => dlp.IsReadCompleted, 1000));
            Assert.Equal("1HGCM82633A004352", Encoding.ASCII.GetString(dlp.AllRecvDataBytes.Skip(1).ToArray()));
        }

        [Fact]
        public void DataLinkReadTakesEachWindowOfBlocksOnce()
        {
            DataLinkProtocol dlp = ble.DataLinkProtocol;
            Assert.True(ble.Setting(ProtocolType.DATA_LINK_J1939));
            RemoteDiagnositcVdiCommand.Build(new byte[] { 0xF0, 0x0F, 0x40 }, RemoteDiagnositcVdiCommand.Mode.Send);
            ble.SendAndReadDataAsync(RemoteDiagnositcVdiCommand.SendCommand).Wait();
            Assert.Equal(1, ble.SendDataAsync(RemoteDiagnositcVdiCommand.SendDataValues[0].ToArray()).Result);

            Assert.True(BleFixture.Wait(() => dlp.RecvTotalBlockCount == 10, 1000));
            Assert.Equal(1, ble.SendDataAsync(new byte[] { 0x91, 0x05, 0x01 }).Result);
            Assert.True(BleFixture.Wait(() => dlp.IsReadyForCheck, 1000));
            Assert.Equal(1, ble.SendDataAsync(new byte[] { 0x91, 0x05, 0x06 }).Result);
            Assert.True(BleFixture.Wait(() => dlp.IsReadCompleted, 1000));
            Assert.Equal(Enumerable.Range(0, 190).Select(b => (byte)b), dlp.AllRecvDataBytes);
        }

        [Fact]
        public void CommandProtocolReadsEachBlockOnEveryRunAndFailsWhenUnanswered()
        {
            CommandProtocol cp = ble.CommandProtocol;
            for (int run = 0; run < 2; run++)
            {
                var write = Task.Run(() => cp.WriteValueProcess(new byte[] { 0x01, 0x02 }));
                Assert.True(write.Wait(5000));
                Assert.Equal(1, write.Result);
                Assert.True(BleFixture.Wait(() => cp.IsCompleted, 1000));
                Assert.Equal(new[] { new byte[] { 0x01, 0x11, 0x12 }, new byte[] { 0x02, 0x21, 0x22 } }, cp.ReadValueList);
            }
            Assert.Equal(-1, cp.WriteValueProcess(new byte[] { 0x0F, 0x77 }));
        }

        [Fact]
        public void RequestTheDongleDoesNotAnswerTimesOutWithNull()
        {
            Assert.True(ble.Setting(ProtocolType.INFO));
            Assert.Null(ble.SendAndReadDataAsync(new byte[] { 0x0F, 0x77 }).Result);
            Assert.Null(ble.GetInfoValue());
        }

        [Fact]
        public void AnEcuPresenceNotificationBeforeAnyLiveDataIsReported()
        {
            var other = new BLEWrapper(new Activity(), "V.Dialogue_BLE_");
            bool? present = null;
            other.BLECheckEcuExistStatus = exist => present = exist;
            var presence = new BluetoothGattCharacteristic(LorbefenUuid.ECU_EXIST_CHECK_READ_UUID, GattProperty.Notify, GattPermission.Read);
            presence.SetValue(new byte[] { 0x21 });

            Assert.Null(Record.Exception(() => other.OnCharacteristicChanged(null, presence)));
            Assert.True(present);
        }

        [Fact]
        public void ALinkLostByTimeoutConnectsAgainToTheSameAddress()
        {
            ble.OnConnectionStateChange(ble.GetBluetoothGatt(), (GattStatus)8, ProfileState.Disconnected);
            Assert.False(ble.IsConnected);
            Assert.True(ble.Connect("00:80:E1:00:00:07"));
            Assert.True(BleFixture.Wait(() => ble.IsConnected, 10000));
        }

        [Fact]
        public void CommunicationModelStartedAgainAfterStopTakesQueuedRequests()
        {
            var model = new DranoLix.SRC.CommunicationModel(new Activity(), "V.Dialogue_BLE_", null);
            model.Start();
            model.Stop();
            Thread.Sleep(300);
            model.Start();
            model.SetMessageQueue(CommMode.NONE);
            Assert.True(BleFixture.Wait(() => !model.MessageIsExist(CommMode.NONE), 2000));
            model.Stop();
        }
    }
}
