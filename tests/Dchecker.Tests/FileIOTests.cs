using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dchecker.Models;
using Xunit;

namespace Dchecker.Tests
{
    public class FileIOTests
    {
        private static FileIO io => FileIO.GetInstance();

        private static SamplingInfo recording(string custId, string key)
        {
            var ci = new CustomerInfo(custId) { Name = "Name of " + custId };
            Assert.True(io.WriteCustomerInfo(ci));
            var si = new SamplingInfo(key) { CustomerInfo = ci, Protocol = "M", MapName = "map" };
            Assert.True(io.WriteSampInfo(si));
            return si;
        }

        private static SamplingData sample(string ts, byte b)
        {
            return new SamplingData(ts, new SortedDictionary<int, byte[]> { { 0x4000, new byte[] { b, 0 } } });
        }

        [Fact]
        public void CustomerIsWrittenListedReadAndRemoved()
        {
            recording("CUST-A", "20261213100000000");

            Assert.Contains("CUST-A", io.GetCustomerList().Select(c => c.Id));
            Assert.Equal("Name of CUST-A", io.ReadCustomerInfo("CUST-A").Name);
            Assert.Equal(new[] { "20261213100000000" }, io.GetSampDataList(io.ReadCustomerInfo("CUST-A")));

            io.RemoveCustomer("CUST-A");
            Assert.Null(io.ReadCustomerInfo("CUST-A"));
        }

        [Fact]
        public void SamplesAreWrittenPackedAndReadBackByTime()
        {
            SamplingInfo si = recording("CUST-B", "K1");
            io.WriteSampData(si, sample("20261213105950", 1));
            io.WriteSampData(si, sample("20261213105955", 2));
            io.WriteSampData(si, sample("20261213110000", 3));

            // The logger packs an hour once the next one has begun.
            Assert.Equal(2, io.PackingSampData(si, "20261213105955").Count);
            Assert.Equal(2, io.ReadSampDataPack(si, "20261213105950")["20261213105955"].Data[0x4000][0]);
            Assert.Null(io.ReadSampDataPack(si, "20261213110000"));

            // Compressing keeps the packs and drops the single samples; the list stays whole.
            io.RemoveSamplingData(si, false, true);
            string folder = io.GetSampInfoFolder(si);
            Assert.Equal(new[] { "20261213105950", "20261213105955", "20261213110000" }, io.SamplingDataList(si, folder));
            Assert.Null(io.ReadSampData(si, "20261213110000"));
            Assert.Equal(3, io.ReadSampDataPack(si, "20261213110000")["20261213110000"].Data[0x4000][0]);

            // Removing the samples keeps the recording; removing it whole drops it.
            io.RemoveSamplingData(si);
            Assert.Empty(io.SamplingDataList(si, folder));
            Assert.NotNull(io.ReadSampInfo(si.CustomerInfo, "K1"));
            io.RemoveSamplingData(si, false, false);
            Assert.Null(io.ReadSampInfo(si.CustomerInfo, "K1"));
        }

        [Fact]
        public void LabelDefinitionIsSerializedAndLoaded()
        {
            var si = new SamplingInfo("") { Protocol = "M" };
            var dcm = new DataConvModel(si);
            var defs = new[] { new LabelDefine("0x40") { Offset = 2, Bytes = 2, ConvId = (int)Conv.s8Byte, LabelStr = "T1" } };
            string locale = FileIO.GetLocStringFromLocaleIdent(LocaleIdent.En);

            Assert.True(dcm.SerializeLabelDefine("TEST", defs, true, io.CONV_FOLDER + "\\M\\" + locale));
            dcm.GetLabelFileList("", locale);
            Assert.Contains(new KeyValuePair<string, string>("TEST", "TEST"), dcm.GetLabelFileList("", locale));
            LabelDefine[] loaded = dcm.LoadLabelDefine("TEST", locale);

            Assert.Single(loaded);
            Assert.Equal(1, loaded[0].Index);
            Assert.Equal("T1", loaded[0].LabelStr);
            Assert.Equal((int)Conv.s8Byte, loaded[0].ConvId);
            // The binder takes array type names too, as in an array of definition arrays.
            Assert.Single((LabelDefine[][])FileIO.DeserializeFromStream(FileIO.SerializeToStream(new[] { defs }, false), false));
        }

        [Fact]
        public void CustomerArchiveImportsOnlyAsItsOwnKind()
        {
            SamplingInfo si = recording("CUST-Z", "K1");
            io.WriteSampData(si, sample("20261213100000", 9));
            string zip = Path.Combine(TestHome.Folder, "CUST-Z.zip");
            FileIO.Compress(io.GetCustomerFolder("CUST-Z"), zip, null, "Dchecker3_data", null);
            io.RemoveCustomer("CUST-Z");

            string top;
            Assert.False(FileIO.ZipDecompress(zip, io.DATA_FOLDER, null, "Dchecker3_resources", out top));
            Assert.Null(io.ReadCustomerInfo("CUST-Z"));
            Assert.True(FileIO.ZipDecompress(zip, io.DATA_FOLDER, null, "Dchecker3_data", out top));
            Assert.Equal(9, io.ReadSampData(io.ReadSampInfo(io.ReadCustomerInfo("CUST-Z"), "K1"), "20261213100000").Data[0x4000][0]);

            File.WriteAllText(zip, "not a zip");
            Assert.Null(FileIO.ZipDecompress(zip, io.DATA_FOLDER, null, "Dchecker3_data", out top));
        }

        [Fact]
        public void TimestampsRoundTrip()
        {
            var dt = new DateTime(2026, 12, 13, 9, 5, 7, 250);

            string ts = FileIO.SafeDateTimeToTimeStampString(dt);
            Assert.Equal("20261213090507", ts);
            Assert.Equal("20261213090507250", FileIO.SafeDateTimeToTimeStampString(dt, true));
            Assert.Equal(dt.AddMilliseconds(-250), FileIO.GetDateTime(ts));
            Assert.Equal("2026/12/13 09:05:07", FileIO.DateTimeFormatter(ts));
            Assert.Equal(ts, FileIO.DateTimeFormatterReverse(FileIO.DateTimeFormatter(ts)));
            Assert.Equal(io.DateTime_SafeMinValue, FileIO.GetDateTime(""));
        }
    }
}
