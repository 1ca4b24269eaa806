using System;
using System.Collections.Generic;
using System.Data;
using Dchecker.Models;
using Xunit;

namespace Dchecker.Tests
{
    public class LabelDefineDBTests
    {
        private static LabelDefine define(string dataId, int offset, string label, int labelId)
        {
            return new LabelDefine(dataId) { Offset = offset, Bytes = 2, ConvId = 153, FormatStr = "0.0", DataKind = "T", LabelStr = label, IsDispLog = true, Enabled = false, IsGraphLog = 1, YAxis = 2, IndoorUnitAdr = 17, BitPos = 3, Group = 4, DataType = 5, MobFld1 = 6, DiagType = 7, LabelId = labelId };
        }

        [Fact]
        public void DefinitionIsRegisteredSelectedUpdatedAndDeleted()
        {
            // As InsertNewData registers a definition: the name row first, then its labels under the new ID.
            var names = new LabelDefineNamesDB();
            names.RegistData(new List<List<string>> { new List<string> { "", "M", "Unit's", "F", "AU(F)" } }, new List<Dictionary<string, int>> { new Dictionary<string, int> { { "AuFull", 1 } } });
            int ident = names.GetIdent("M", "AU(F)", "Unit's", "F");
            Assert.True(ident > 0);
            var labels = new List<LabelDefine> { new LabelDefine("#header"), define("20", 3, "Temp 'in'", 42), define("21", 5, "Press", 43) };
            var db = new LabelDefineDB();
            Assert.Equal(2, db.RegistData(ident, new SortedList<decimal, List<LabelDefine>> { { ident, labels } }));

            List<LabelDefine> read = db.SelectById(ident.ToString());
            Assert.Equal(2, read.Count);
            Assert.Equal(1, read[0].Index);
            Assert.False(labels[1].IsChanged(read[0]));
            Assert.Equal("21", read[1].DataId);

            // A rename leaves out the last update, which then stays as it is.
            string lastUpdate = names.SelectById(ident.ToString()).Rows[0]["LastUpdate"].ToString();
            names.Update(ident.ToString(), null, "Renamed", "S");
            DataRow row = names.SelectById(ident.ToString()).Rows[0];
            Assert.Equal(new object[] { "M", "Renamed", "S", "AU(S)", lastUpdate, 1m }, new object[] { row["Protocol"], row["FileName"], row["FullOrSimple"], row["Region"], row["LastUpdate"], row["AuFull"] });

            read[1].LabelStr = "Changed";
            db.UpdateData(ident.ToString(), new List<LabelDefine> { read[1] });
            read = db.SelectById(ident.ToString());
            Assert.Single(read);
            Assert.Equal("Changed", read[0].LabelStr);

            db.Delete(ident.ToString());
            names.Delete(ident.ToString());
            Assert.Empty(db.SelectById(ident.ToString()));
            Assert.Equal(-1, names.GetIdent("M", "AU(S)", "Renamed", "S"));
        }

        [Fact]
        public void SettingDefaultsGiveEachRegionItsLocales()
        {
            var db = new LabelDefineSettingDB();
            db.InitializeTables(true);
            db.Initialize();

            Assert.Equal(new[] { "AU(F)", "AU(S)", "EN", "JA", "ZH" }, Array.ConvertAll(db.SelectAll().Select(), r => r["Region"].ToString()));
            DataRow au = db.SelectByRegion("AU(F)").Rows[0];
            Assert.Equal(new[] { 1, 1, 0, 0 }, new[] { (int)(decimal)au["AuFull"], (int)(decimal)au["AuFullShort"], (int)(decimal)au["AuSimp"], (int)(decimal)au["En"] });
            DataRow en = db.SelectByRegion("EN").Rows[0];
            Assert.Equal(new[] { 1, 1, 0 }, new[] { (int)(decimal)en["It"], (int)(decimal)en["EnShort"], (int)(decimal)en["Ja"] });

            db.Update("EN", new Dictionary<string, int> { { "Ja", 1 }, { "NoLocale", 1 } });
            Assert.Equal(1m, db.SelectByRegion("EN").Rows[0]["Ja"]);
        }

        [Fact]
        public void LabelNamesAreRegisteredAndLookedUpBothWays()
        {
            var db = new LabelNamesDB();
            db.InitializeTables(false);
            // Cells: LabelID, then En, EnShort, De, Fr, Es, It, Ja, JaShort, Zh, ZhShort.
            var rows = new List<List<string>> {
                new List<string> { "7", "Outdoor temp", "OT", "", "", "", "", "外気温", "外気", "", "" },
                new List<string> { "3", "Discharge", "Dis", "", "", "", "", "吐出", "吐出", "", "" },
                new List<string> { "9", "Suction", "Suc", "", "", "", "", "", "", "", "" },
                new List<string> { "12", "Discharge 2", "Dis2", "", "", "", "", "吐出", "", "", "" },
            };
            Assert.Equal(4, db.RegistData(rows, new DateTime(2024, 5, 6, 7, 8, 9)));
            Assert.Equal("2024/05/06 07:08:09", db.GetLastUpdate());

            Assert.Equal(new Dictionary<int, string> { { 3, "吐出" }, { 7, "外気温" }, { 12, "吐出" } }, db.SelectIdKeyByLocaleID(LocaleIdent.Ja));
            Assert.Equal(new Dictionary<string, int> { { "吐出", 3 }, { "外気温", 7 } }, db.SelectStringKeyByLocaleID(LocaleIdent.Ja));

            // A new import replaces the names; a row without a LabelID is not registered.
            Assert.Equal(1, db.RegistData(new List<List<string>> { new List<string> { "3", "Discharge" }, new List<string> { "", "x" } }, new DateTime(2025, 1, 2)));
            Assert.Equal(new Dictionary<int, string> { { 3, "Discharge" } }, db.SelectIdKeyByLocaleID(LocaleIdent.En));
            Assert.Equal("2025/01/02 00:00:00", db.GetLastUpdate());
        }
    }
}
