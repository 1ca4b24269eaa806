using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dchecker.Models;
using Xunit;

namespace Dchecker.Tests
{
    public class DataModelTests
    {
        private static SamplingData sample(int key, params byte[] bytes)
        {
            return new SamplingData("20261213100000", new SortedDictionary<int, byte[]> { { key, bytes } });
        }

        private static LabelDefine label(int convId, string format, int offset = 0, int bytes = 2)
        {
            return new LabelDefine("0x40") { Offset = offset, Bytes = bytes, ConvId = convId, FormatStr = format, LabelStr = "T" };
        }

        [Fact]
        public void ConvertFromArrayReadsALabelTextLine()
        {
            var items = new List<string>("0x40,2,2,105,%5.1f,A,1,1,0,Outlet temp.,3,0,1,-1,-1,0,1,0,12,".Split(','));

            LabelDefine ld = LabelDefine.ConvertFromArray(7, items);

            Assert.Equal(7, ld.Index);
            Assert.Equal("0x40", ld.DataId);
            Assert.Equal(2, ld.Offset);
            Assert.Equal(105, ld.ConvId);
            Assert.Equal("Outlet temp.", ld.LabelStr);
            Assert.Equal(3, ld.IsDispGraph);
            Assert.Equal(1, ld.YAxis);
            Assert.Equal(-1, ld.IndoorUnitAdr);
            Assert.Equal(1, ld.DataType);
            Assert.Equal(12, ld.DiagType);
        }

        [Fact]
        public void ALoopKeepsItsRangeInTheLabelTextAndNumbersEachAddress()
        {
            var dcm = new DataConvModel(new SamplingInfo(""));
            var defs = new[] { new LabelDefine("#FOR") { Offset = 1, Bytes = 3, ConvId = 1 }, label(0, "%d"), new LabelDefine("#END") };
            defs[1].LabelStr = "T$NUM";
            Assert.True(dcm.SaveLabelDefine("LOOP", defs, true, TestHome.Folder));

            LabelDefine loop = dcm.ParseLabelDefineLine(File.ReadAllLines(TestHome.Folder + "\\LOOP.txt")[0]);
            Assert.Equal(new[] { 1, 3, 1 }, new[] { loop.Offset, loop.Bytes, loop.ConvId });
            LabelDefine[] read = dcm.ReadLabelDefine(TestHome.Folder + "\\LOOP.txt");
            Assert.Equal(new[] { "T1", "T2" }, read.Where(ld => ld.DataId == "0x40").Select(ld => ld.LabelStr));
        }

        [Fact]
        public void ClonedSettingsChangeApartFromTheirOriginal()
        {
            var gs = new GraphSetting();
            GraphSetting gsCopy = gs.Clone();
            gsCopy.YAxisMaxVal[0] = 50;
            Assert.True(gsCopy.IsChanged(gs));

            var ss = new SystemSettings();
            SystemSettings ssCopy = ss.Clone();
            ssCopy.DefaultGraphSetting.XAxisRange = 20;
            Assert.True(ssCopy.IsChanged(ss));
        }

        [Fact]
        public void ConvertedValuesFollowTheConversionAndTheUnitSetting()
        {
            var si = new SamplingInfo("k") { Protocol = "M" };
            var celsius = new DataConvModel(si, new SystemSettings());
            var fahrenheit = new DataConvModel(si, new SystemSettings { TemperatureUnit = SystemSettings.C_OR_F.F });

            // A signed two-byte value, low byte first, in tenths.
            LabelDefine ld = label((int)Conv.s8Byte, "%5.1f");
            Assert.Equal("-20.0", celsius.GetConvertedValue(ref ld, sample(0x4000, 0x38, 0xFF)));
            // Only the letter after the width and precision picks the kind; the unit text follows it.
            ld = label((int)Conv.s8Byte, "%.1fs");
            Assert.Equal("-20.0 s", celsius.GetConvertedValue(ref ld, sample(0x4000, 0x38, 0xFF)));
            ld = label((int)Conv.s8Byte, "%f");
            Assert.Equal("-20.00", celsius.GetConvertedValue(ref ld, sample(0x4000, 0x38, 0xFF)));

            // A temperature (DataType 1) follows the unit setting.
            ld = label((int)Conv.uDivide10, "%5.1f");
            ld.DataType = 1;
            Assert.Equal("25.0 (C)", celsius.GetConvertedValue(ref ld, sample(0x4000, 0xFA, 0x00)));
            Assert.Equal("77.0 (F)", fahrenheit.GetConvertedValue(ref ld, sample(0x4000, 0xFA, 0x00)));

            // Bytes beyond the sampled record, and a cleared validity bit, give an empty value.
            ld = label((int)Conv.uChar, "%d", 2, 1);
            Assert.Equal("", celsius.GetConvertedValue(ref ld, sample(0x4000, 0x01, 0x00)));
            Assert.Equal("5", celsius.GetConvertedValue(ref ld, sample(0x4000, 0x01, 0x00, 0x05)));
            ld.BitPos = 1;
            Assert.Equal("", celsius.GetConvertedValue(ref ld, sample(0x4000, 0x01, 0x00, 0x05)));
        }

        [Fact]
        public void TableConversionsTakeTheirTextFromTheResources()
        {
            var dcm = new DataConvModel(new SamplingInfo("k") { Protocol = "M" }, new SystemSettings());

            LabelDefine ld = label((int)Conv.TableString201, "%s", 0, 1);
            Assert.Equal("MAN B", dcm.GetConvertedValue(ref ld, sample(0x4000, 0x01)));
            // 312 is a signed number with four fractional bits; 326 the reversed field at bits 3..2.
            ld = label((int)Conv.TableString312, "%.1f", 0, 1);
            Assert.Equal("-2.5", dcm.GetConvertedValue(ref ld, sample(0x4000, 0xA8)));
            ld = label((int)Conv.TableString326, "%d", 0, 1);
            Assert.Equal("2", dcm.GetConvertedValue(ref ld, sample(0x4000, 0x04)));
            ld = label((int)Conv.TableStringAll, "%s", 0, 1);
            Assert.Equal(Properties.Resources.LblUnselected, dcm.GetConvertedValue(ref ld, sample(0x4000, 0x00)));
        }

        [Fact]
        public void VerifyAcceptsTheSameSystemOnly()
        {
            var stored = new SamplingInfo("k") { IndoorUnitNum = 2, IndoorUnitAdr = new List<byte> { 0, 1 } };
            var same = stored.Clone();
            same.MapName = "renamed";
            var other = stored.Clone();
            other.IndoorUnitAdr[1] = 3;

            Assert.True(stored.Verify(same));
            Assert.False(stored.Verify(other));
        }
    }
}
