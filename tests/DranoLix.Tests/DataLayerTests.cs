using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CaldaRel.Data.Unpacker;
using CaldaRel.Database.IcmDBHelper;
using CommonLib.CaldaRel.Database;
using Xunit;

namespace DranoLix.Tests
{
    /// <summary>
    /// Reads the shipped Assets/IcmDB files the way DataModel wires the helpers: one stream per
    /// file, Encoding.Unicode, the multi-language helpers handed to the others.
    /// </summary>
    public class DataLayerTests
    {
        static Stream Asset(string name)
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", "IcmDB", name));
        }

        static MultiLangIcmDBHelper MultiLang(string file, MultiLangTypeForIcmDB type, string iso3)
        {
            return new MultiLangIcmDBHelper(Asset(file), file, type, iso3, Encoding.Unicode);
        }

        [Fact]
        public void DtcPayloadGivesCodesAndNames()
        {
            var dtcMtl = MultiLang("DTC_MTL.dat", MultiLangTypeForIcmDB.Dtc, "TWN");
            var unpacker = new MotorDtcDataUnpacker(Asset("DTC.dat"), "DTC.dat", "TWN", Encoding.Unicode, dtcMtl);

            var cmd = unpacker.DtcCmdsDict[1][0];
            Assert.Equal(DtcDecodeType.DtcHexCompare, cmd.DtcDecodeType);
            Assert.True(unpacker.UnpackJ1939(new byte[] { 0x00, 0x00, 0x01, 0x01, 0x03, 0x35 }, 1, cmd.UnpackPerBytes));

            var dtcs = unpacker.ValuesMap[1];
            Assert.Equal("P0101", dtcs[0x0101].DtcCodeForDisplay);
            Assert.Equal("空氣流量電路範圍", dtcs[0x0101].DtcName);
            Assert.Equal("Crankshaft position sensor circuit", dtcs[0x0335].DtcName);
            // A code of the other ECU is not taken for this one.
            Assert.True(unpacker.UnpackJ1939(new byte[] { 0x00, 0x00, 0x00, 0x21 }, 1, 2));
            Assert.Equal("No DTC", unpacker.ValuesMap[1].Values.Single().DtcCodeForDisplay);
        }

        [Fact]
        public void PaddedDtcBlocksAfterAZeroCodeGiveTheirCodeAndDecodeType()
        {
            var db = new MemoryStream(Encoding.Unicode.GetBytes("[Diagnostic Code]\r\nECU_ID\tDiagnosis codes\tDTC name\tDTC code for display\tImgName\tDTC_Decode_Type\r\n"
                + "1\t0101\tMass air flow circuit range\tP0101\timg_p0101\t0x12\r\n"));
            var unpacker = new DtcDataUnpacker(db, "DTC.dat", "USA", Encoding.Unicode);

            // 3-byte blocks, a 2-byte code at offset 0: an empty block, then 0101.
            Assert.True(unpacker.Unpack(new byte[] { 0x00, 0x00, 0xAA, 0x01, 0x01, 0xAA }, 3, 0, 2));
            var dtc = unpacker.ValuesMap.Values.Single();
            Assert.Equal("P0101", dtc.DtcCodeForDisplay);
            Assert.Equal(DtcDecodeType.BytesBitsPosDecode, dtc.DtcDecodeType);
            Assert.Equal(2u, dtc.UnpackPerBytes);
        }

        [Fact]
        public void LiveDataIdGivesNameUnitAndPatternText()
        {
            var lvMtl = MultiLang("LV_MTL.dat", MultiLangTypeForIcmDB.Lv, "TWN");
            var patternMtl = MultiLang("Pattern_MTL.dat", MultiLangTypeForIcmDB.Pattern, "TWN");
            var dm = new DmIcmDBHelper(Asset("DM.dat"), "DM.dat", "TWN", Encoding.Unicode, lvMtl, patternMtl);
            var vdi = new BleVdiDataUnpacker(dm);

            byte[] ids = { 0x00, 0x02, 0x03, 0x87, 0x00, 0x32 };
            vdi.Add(ids);
            vdi.Setting(ids);
            // Mask 0x0005: slots 0 and 2 (ids 2 and 50), then their floats.
            Assert.True(vdi.Unpack(new byte[] { 0x00, 0x05, 0x44, 0xBB, 0x80, 0x00, 0x3F, 0x80, 0x00, 0x00 }));

            Assert.Equal(1500f, vdi.Values[2]);
            Assert.Equal("引擎轉速", dm.DmValues[2].Name);
            Assert.Equal("rpm", dm.DmValues[2].Unit);
            var fan = dm.DmValues[50];
            Assert.Equal("開", fan.PatternDisplayCollection.GetDisplayValueString((decimal)vdi.Values[50], fan.NumberOfDecimals));
            Assert.Equal("7", fan.PatternDisplayCollection.GetDisplayValueString(7, fan.NumberOfDecimals));
        }

        [Fact]
        public void StandardValuesOfIdsAndVehiclesWithTheSameDigitsStayApart()
        {
            string text = new StreamReader(Asset("DM.dat"), Encoding.Unicode).ReadToEnd()
                + "\r\n[DM_STANDARD_VALUE]\r\nID\tVEHICLE_ID\tMin\tMax\r\n12\t3\t1\t2\r\n1\t23\t5\t6\r\n";
            var dm = new DmIcmDBHelper(new MemoryStream(Encoding.Unicode.GetBytes(text)), "DM.dat", "USA", Encoding.Unicode);

            // The keys are the ones DataMonitorAdapter looks up: item ID, "_", vehicle ID.
            Assert.Equal(2, dm.StandardValuesDict.Count);
            Assert.Equal(1f, dm.StandardValuesDict["12_3"].MinValue);
            Assert.Equal(6f, dm.StandardValuesDict["1_23"].MaxValue);
        }

        [Fact]
        public void ModelCodeGivesBrandAndVehicleName()
        {
            var vinMtl = MultiLang("VIN_MTL.dat", MultiLangTypeForIcmDB.VIN, "USA");
            var vin = new MotorVinUnpacker(Asset("MOTOR_VIN.dat"), "MOTOR_VIN.dat", "USA", Encoding.Unicode, vinMtl);

            Assert.True(vin.Unpack(1, "300", "Brand"));
            Assert.Equal("PELVETRO", vin.MotorVinData.Brand);
            Assert.Equal("GR 125", vin.MotorVinData.VehicleName);

            Assert.False(vin.Unpack(1, "999", "Brand"));
            Assert.Equal("Brand", vin.MotorVinData.Brand);
            Assert.Equal("Unknown", vin.MotorVinData.VehicleName);
        }

        [Fact]
        public void EcuInfoRawValueGivesDisplayText()
        {
            var infoMtl = MultiLang("INFO_MTL.dat", MultiLangTypeForIcmDB.EcuInfo, "USA");
            var ecuInfo = new EcuInfoIcmDBHelper(Asset("ECU_INFO.dat"), "ECU_INFO.dat", "USA", Encoding.Unicode, infoMtl);

            var infos = ecuInfo.AllEcuInfosByEcuIds(new List<uint> { 1 });
            infos[4097].RawValues = Encoding.ASCII.GetBytes("V1.02");
            infos[4098].RawValues = new byte[] { 0x7B };
            infos[4099].RawValues = new byte[] { 0x01 };

            Assert.Equal("V1.02", infos[4097].DisplayValue);
            Assert.Equal("12.3 V", infos[4098].DisplayValue);
            Assert.Equal("Active", infos[4099].DisplayValue);
            Assert.Equal("Engine", ecuInfo.EcuGroupsDict[1].GroupName);
        }

        [Fact]
        public void DemoBinGivesTimedLiveDataRecords()
        {
            var demo = new DemoBinUnpacker(File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", "Bin", "M3_F6A_GR125_demo.bin")));
            Assert.Equal(2, demo.Values.Count);
            Assert.Equal(1800f, demo.Values[1].DmDataDict[2].MinValue);
        }

        [Fact]
        public void ConfigIniGivesTheExternalSettings()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
            File.WriteAllText(path, "[External]\nAmqUrl = tcp://127.0.0.1:61613\nYoutubeVideoId = abc\n");
            var settings = new CustomIniFileSettingManager(path);
            File.Delete(path);
            Assert.Equal("tcp://127.0.0.1:61613", settings.ExternalAmqUrl);
            Assert.Equal("abc", settings.ExternalYoutubeVideoId);
            Assert.Null(settings.ExternalAmqDestination);
        }

        [Fact]
        public void MissingFileTableOrColumnTakesTheCodesErrorPath()
        {
            Assert.Equal("NO DB FILE.", Assert.Throws<Exception>(() => new DmIcmDBHelper("/no/such/DM.dat", "USA", Encoding.Unicode)).Message);

            var noDmTable = new MemoryStream(Encoding.Unicode.GetBytes("[DTC_TYPE]\r\nDTC_TYPE\r\n0\r\n"));
            Assert.Equal("NO DM TABLE.", Assert.Throws<Exception>(() => new DmIcmDBHelper(noDmTable, "DM.dat", "USA", Encoding.Unicode)).Message);

            // No DE column: every row is skipped, so no text is found, not even the English one.
            var german = MultiLang("LV_MTL.dat", MultiLangTypeForIcmDB.Lv, "DEU");
            Assert.Null(german.GetMultiLangTextByKey("1_2"));
            Assert.Equal("Engine speed", MultiLang("LV_MTL.dat", MultiLangTypeForIcmDB.Lv, "USA").GetMultiLangTextByKey("1_2"));
        }

        [Fact]
        public void APatternsNumericFieldIsPrintedZeroPaddedAsRead()
        {
            // Byte 0, bit 0, 16 bits of standard length: unsigned (type 2), then signed (type 1).
            var unsigned = new PatterncodeUnpacker();
            Assert.True(unsigned.Parse("0 0 2 0 0 4 16 0 0"));
            Assert.True(unsigned.Unpack(new byte[] { 0x05, 0x00 }));
            Assert.Equal("0005", unsigned.Result);

            var signed = new PatterncodeUnpacker();
            Assert.True(signed.Parse("0 0 1 0 0 4 16 0 0"));
            Assert.True(signed.Unpack(new byte[] { 0x05, 0x00 }));
            Assert.Equal("0005", signed.Result);
        }

        [Fact]
        public void ABigEndianPatternFieldIsReadMostSignificantByteFirst()
        {
            // Byte order 1 (big-endian): 16-bit unsigned and signed, 24-bit unsigned, a float.
            var unpacker = new PatterncodeUnpacker();
            Assert.True(unpacker.Parse("0 0 2 0 1 4 16 0 0 \"/\",2 0 1 0 1 4 16 0 0 \"/\",4 0 2 0 1 4 24 0 0 \"/\",7 0 4 0 1 4 32 0 0"));
            Assert.True(unpacker.Unpack(new byte[] { 0x01, 0x02, 0x01, 0x02, 0x01, 0x02, 0x03, 0x40, 0x00, 0x00, 0x00 }));
            Assert.Equal("0258/0258/066051/2", unpacker.Result);
        }
    }
}
