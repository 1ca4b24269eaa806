using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace Dchecker.Models
{
    /// <summary>
    /// Table of label names by LabelID, one name column per locale, imported from a spreadsheet
    /// </summary>
    public class LabelNamesDB : DbBase
    {
        /// <summary>DB file name</summary>
        public const string FILENAME = "LabelDefine.db";
        /// <summary>Label names table name</summary>
        public const string TABLENAME1 = "LabelNamesTable";
        /// <summary>The name columns, in the order of the spreadsheet columns after LabelID</summary>
        private static readonly LocaleIdent[] NameLocales = { LocaleIdent.En, LocaleIdent.EnShort, LocaleIdent.De, LocaleIdent.Fr, LocaleIdent.Es, LocaleIdent.It, LocaleIdent.Ja, LocaleIdent.JaShort, LocaleIdent.Zh, LocaleIdent.ZhShort };

        /// <summary> Constructor </summary>
        public LabelNamesDB()
        {
            _dbPath = Directory.GetCurrentDirectory() + "\\" + FILENAME;
            _tableArray = new string[] { TABLENAME1 };
        }

        /// <summary>
        /// Create tables at first time
        /// </summary>
        /// <param name="tableName">Table name</param>
        /// <returns>Fields of the table</returns>
        protected override SQLiteTable createFields(string tableName)
        {
            SQLiteTable table = new SQLiteTable(tableName);
            if (tableName.Equals(TABLENAME1))
            {
                table.Columns.Add(new SQLiteColumn("LabelID", ColType.Integer, true, false, true, ""));
                foreach (LocaleIdent loc in NameLocales)
                {
                    table.Columns.Add(new SQLiteColumn(loc.ToString(), ColType.Text, false, false, false, ""));
                }
                table.Columns.Add(new SQLiteColumn("LastUpdate", ColType.Text, false, false, false, ""));
            }
            return table;
        }

        /// <summary>
        /// Replace all names with the given rows
        /// </summary>
        /// <param name="dataList">[ [LabelID, name in each of NameLocales], ... ]; rows without a numeric LabelID are left out</param>
        /// <param name="lastUpdate">Time of the names, read back by GetLastUpdate</param>
        /// <returns>Inserted rows</returns>
        public int RegistData(List<List<string>> dataList, DateTime lastUpdate)
        {
            InitializeTables(true);
            List<Dictionary<string, object>> columnsList = new List<Dictionary<string, object>>();
            foreach (List<string> data in dataList)
            {
                int labelId;
                if (data.Count == 0 || !int.TryParse(data[0], out labelId))
                {
                    continue;
                }
                Dictionary<string, object> innerList = new Dictionary<string, object>();
                innerList.Add("LabelID", labelId);
                for (int i = 0; i < NameLocales.Length; i++)
                {
                    innerList.Add(NameLocales[i].ToString(), i + 1 < data.Count ? data[i + 1] : "");
                }
                innerList.Add("LastUpdate", FileIO.DateTimeFormatter(FileIO.SafeDateTimeToTimeStampString(lastUpdate, false)));
                columnsList.Add(innerList);
            }
            return Insert(TABLENAME1, columnsList);
        }

        /// <summary>
        /// Time of the registered names, "" when there are none
        /// </summary>
        public string GetLastUpdate()
        {
            return Select("select max(LastUpdate) from " + TABLENAME1 + ";").Rows[0][0].ToString();
        }

        /// <summary>
        /// Names of a locale by LabelID; IDs without a name in that locale are left out
        /// </summary>
        public Dictionary<int, string> SelectIdKeyByLocaleID(LocaleIdent locId)
        {
            Dictionary<int, string> names = new Dictionary<int, string>();
            foreach (DataRow row in selectNames(locId).Rows)
            {
                names.Add(Convert.ToInt32(row[0]), row[1].ToString());
            }
            return names;
        }

        /// <summary>
        /// LabelIDs of a locale by name; a name used by several IDs gives the lowest ID
        /// </summary>
        public Dictionary<string, int> SelectStringKeyByLocaleID(LocaleIdent locId)
        {
            Dictionary<string, int> ids = new Dictionary<string, int>();
            foreach (DataRow row in selectNames(locId).Rows)
            {
                if (!ids.ContainsKey(row[1].ToString()))
                {
                    ids.Add(row[1].ToString(), Convert.ToInt32(row[0]));
                }
            }
            return ids;
        }

        private DataTable selectNames(LocaleIdent locId)
        {
            string col = locId.ToString();
            return Select("select LabelID, " + col + " from " + TABLENAME1 + " where " + col + " <> '' order by LabelID;");
        }
    }
}
