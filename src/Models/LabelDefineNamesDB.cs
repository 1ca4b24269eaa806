using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace Dchecker.Models
{
    /// <summary>
    /// Table for each FileNameInfo
    /// </summary>
    public class LabelDefineNamesDB : DbBase
    {
        /// <summary>DB file name</summary>
        public const string FILENAME = "LabelDefine.db";
        /// <summary>FileNameInfo table name</summary>
        public const string TABLENAME1 = "FileNameTable";

        /// <summary>Locale list from search button in PrinterDriverDetail</summary>
        public string[] LocKeys = new string[] { LocaleIdent.En.ToString(), LocaleIdent.EnShort.ToString(), LocaleIdent.De.ToString(), LocaleIdent.Fr.ToString(), LocaleIdent.Es.ToString(), LocaleIdent.It.ToString(), LocaleIdent.AuFull.ToString(), LocaleIdent.AuFullShort.ToString(), LocaleIdent.AuSimp.ToString(), LocaleIdent.AuSimpShort.ToString(), LocaleIdent.Ja.ToString(), LocaleIdent.JaShort.ToString(), LocaleIdent.Zh.ToString(), LocaleIdent.ZhShort.ToString() };

        /// <summary> Constructor </summary>
        public LabelDefineNamesDB()
        {
            // Both this class and LabelDefineSettingDB resolve the same file name against the
            // current working directory, so the two tables share one database file only while the
            // working directory stays the same.
            _dbPath = Directory.GetCurrentDirectory() + "\\" + FILENAME;
            _tableArray = new string[] { TABLENAME1 };
        }

        /// <summary>
        /// Escape a value for use inside a quoted SQL literal
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>Escaped value</returns>
        private static string Quote(string value)
        {
            // Doubling single quotes keeps a value such as O'Brien inside its quoted SQL literal;
            // null passes through as null, which makes the concatenated literal empty text ('').
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Create tables at first time
        /// </summary>
        /// <param name="tableName">Table name</param>
        /// <returns>Fields of the table</returns>
        protected override SQLiteTable createFields(string tableName)
        {
            SQLiteTable table = new SQLiteTable(tableName);

            // Any other table name gets a table object with no columns.
            if (tableName.Equals(TABLENAME1))
            {
                table.Columns.Add(new SQLiteColumn("ID", ColType.Integer, true, true, true, ""));
                table.Columns.Add(new SQLiteColumn("Protocol", ColType.Text, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("FullOrSimple", ColType.Text, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("FileName", ColType.Text, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("Region", ColType.Text, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("LastUpdate", ColType.Text, false, false, false, ""));
                // One Decimal column per entry in LocKeys, in array order, so renaming or
                // reordering LocKeys changes the schema that new databases are created with.
                foreach (string locKey in LocKeys)
                {
                    table.Columns.Add(new SQLiteColumn(locKey, ColType.Decimal, false, false, false, ""));
                }
            }
            return table;
        }

        /// <summary>
        /// Insert one file data
        /// </summary>
        /// <param name="dataList">[ [ID, Protocol, FileName, FullOrSimple, Region], ... ]</param>
        /// <param name="itemList">[ { LocKeys : exist in DefineSymbolName }, ... ]</param>
        /// <returns>Inserted row</returns>
        public int RegistData(List<List<string>> dataList, List<Dictionary<string, int>> itemList)
        {
            List<Dictionary<string, object>> columnsList = new List<Dictionary<string, object>>();

            // itemList is indexed in step with dataList, so it must have at least as many entries
            // as dataList.
            for (int i = 0; i < dataList.Count; i++)
            {
                // Each row must have at least five entries, in the order ID, Protocol, FileName,
                // FullOrSimple, Region; index 2 is FileName and index 3 is FullOrSimple, not the
                // column order used below.
                string[] data = dataList[i].ToArray();
                Dictionary<string, int> exist = itemList[i];
                Dictionary<string, object> innerList = new Dictionary<string, object>();

                // An empty ID or "-1" leaves ID out of the row, and "-1" matches the not-found
                // value from GetIdent, so such a row is inserted without an explicit ID.
                if (!string.IsNullOrEmpty(data[0]) && (data[0] != "-1"))
                {
                    innerList.Add("ID", Convert.ToDecimal(data[0]));
                }
                innerList.Add("Protocol", data[1]);
                innerList.Add("FullOrSimple", data[3]);
                innerList.Add("FileName", data[2]);
                innerList.Add("Region", data[4]);
                innerList.Add("LastUpdate", FileIO.DateTimeFormatter(FileIO.SafeDateTimeToTimeStampString(DateTime.Now, false)));
                // Every locale column is written: locales missing from the dictionary are stored
                // as 0, and keys not in LocKeys are ignored.
                foreach (string locKey in LocKeys)
                {
                    innerList.Add(locKey, exist.ContainsKey(locKey) ? exist[locKey] : 0);
                }
                columnsList.Add(innerList);
            }
            return Insert(TABLENAME1, columnsList);
        }

        /// <summary>
        /// Search all record
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable SelectAll()
        {
            // Sorting by Protocol, Region, FileName, FullOrSimple gives a stable grouping for
            // display.
            string sqlCmd = "select * from " + TABLENAME1 + " order by Protocol, Region, FileName, FullOrSimple;";
            return Select(sqlCmd);
        }

        /// <summary>
        /// Search the record
        /// </summary>
        /// <param name="id">Cell value for id</param>
        /// <returns>DataTable</returns>
        public DataTable SelectById(string id)
        {
            // ID is compared as quoted text.
            string sqlCmd = "select * from " + TABLENAME1 + " where ID='" + Quote(id) + "';";
            return Select(sqlCmd);
        }

        /// <summary>
        /// Search the record
        /// </summary>
        /// <param name="protocol">Cell value for Protocol</param>
        /// <param name="region">Cell value for Region</param>
        /// <param name="fileName">Cell value for FileName</param>
        /// <param name="fullOrSimple">Cell value for FullOrSimple</param>
        /// <returns>DataTable</returns>
        public DataTable SelectByProtocol(string protocol, string region, string fileName, string fullOrSimple)
        {
            // All four values are needed to identify a file; a null value turns into an empty
            // literal and matches only empty cells.
            string sqlCmd = "select * from " + TABLENAME1 + " where Protocol='" + Quote(protocol) + "' and Region='" + Quote(region) + "' and FileName='" + Quote(fileName) + "' and FullOrSimple='" + Quote(fullOrSimple) + "';";
            return Select(sqlCmd);
        }

        /// <summary>
        /// Delete the record
        /// </summary>
        /// <param name="id">Delete rule</param>
        /// <returns>Result of delete</returns>
        public int Delete(string id)
        {
            List<Dictionary<string, object>> columnsList = new List<Dictionary<string, object>>();
            Dictionary<string, object> innerList = new Dictionary<string, object>();

            innerList.Add("ID", id);
            columnsList.Add(innerList);
            return Delete(TABLENAME1, columnsList);
        }

        /// <summary>
        /// Get ID of registered file
        /// </summary>
        /// <param name="protocol">Name</param>
        /// <param name="region">Region</param>
        /// <param name="fileName">Name</param>
        /// <param name="fullOrSimple">Name</param>
        /// <returns>ID of the file, -1 if not found</returns>
        public int GetIdent(string protocol, string region, string fileName, string fullOrSimple)
        {
            string sqlCmd = "select ID from " + TABLENAME1 + " where Protocol='" + Quote(protocol) + "' and Region='" + Quote(region) + "' and FileName='" + Quote(fileName) + "' and FullOrSimple='" + Quote(fullOrSimple) + "';";
            DataTable dt = Select(sqlCmd);
            int ret = -1;
            // If several rows share the same four values, only the first row's ID is returned.
            if (dt.Rows.Count > 0)
            {
                // The cell is read through Convert.ToDecimal and then cast to int, so a fractional
                // value is truncated.
                ret = (int)Convert.ToDecimal(dt.Rows[0].ItemArray[0]);
            }
            return ret;
        }

        /// <summary>
        /// Update data
        /// </summary>
        /// <param name="id">Rule</param>
        /// <param name="protocol">Update data</param>
        /// <param name="fileName">Update data</param>
        /// <param name="fullOrSimple">Update data</param>
        /// <param name="lastUpdate">Update data, formatted when it has no "/"</param>
        public void Update(string id, string protocol, string fileName, string fullOrSimple, string lastUpdate = null)
        {
            List<Dictionary<string, object>> whereList = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> columnsList = new List<Dictionary<string, object>>();
            Dictionary<string, object> wheres = new Dictionary<string, object>();
            Dictionary<string, object> params_ = new Dictionary<string, object>();

            wheres.Add("ID", id);
            whereList.Add(wheres);

            // Null or empty arguments leave that column unchanged.
            if (!string.IsNullOrEmpty(protocol))
            {
                params_.Add("Protocol", protocol);
            }
            if (!string.IsNullOrEmpty(fileName))
            {
                params_.Add("FileName", fileName);
            }
            if (!string.IsNullOrEmpty(fullOrSimple))
            {
                params_.Add("FullOrSimple", fullOrSimple);
                // Region is not taken from a parameter: a value starting with "F" gives the AuFull
                // region, and anything else gives the AuSimp region.
                params_.Add("Region", fullOrSimple.StartsWith("F") ? FileIO.GetRegionFromLocaleIdent(LocaleIdent.AuFull, false) : FileIO.GetRegionFromLocaleIdent(LocaleIdent.AuSimp, false));
            }
            if (!string.IsNullOrEmpty(lastUpdate))
            {
                // A value that already contains "/" is stored as given; otherwise it goes through
                // the same formatter that RegistData uses.
                if (!lastUpdate.Contains("/"))
                {
                    lastUpdate = FileIO.DateTimeFormatter(lastUpdate);
                }
                params_.Add("LastUpdate", lastUpdate);
            }
            // If every argument is empty, the update has no columns to set.
            columnsList.Add(params_);
            Update(TABLENAME1, whereList, columnsList);
        }

        /// <summary>
        /// Update data
        /// </summary>
        /// <param name="id">Update rule</param>
        /// <param name="data">locale, Exist=1 | NotExist=0</param>
        public void Update(string id, Dictionary<string, int> data)
        {
            List<Dictionary<string, object>> whereList = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> columnsList = new List<Dictionary<string, object>>();
            Dictionary<string, object> wheres = new Dictionary<string, object>();
            Dictionary<string, object> params_ = new Dictionary<string, object>();

            wheres.Add("ID", id);
            whereList.Add(wheres);
            foreach (string key in data.Keys)
            {
                // Keys that are not locale columns are dropped instead of being sent as unknown
                // columns.
                if (LocKeys.Contains(key))
                    params_.Add(key, data[key]);
            }
            columnsList.Add(params_);
            Update(TABLENAME1, whereList, columnsList);
        }
    }
}
