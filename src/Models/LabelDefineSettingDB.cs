/*
 * Keeps, for each region, a row of per-locale flags in SettingTable, inside the same
 * LabelDefine.db file that LabelDefineNamesDB uses. The table's locale columns are copied from
 * LabelDefineNamesDB.LocKeys, so both tables always carry the same set of locale columns.
 * Initialize inserts one row per RegionList entry, with the flag set to 1 for the locales tied to
 * that region. SelectAll and SelectByRegion read those rows, and Update rewrites flags for one
 * region while ignoring any key that is not a locale column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace Dchecker.Models
{
    /// <summary>
    /// Table for DefineSymbol setting
    /// </summary>
    public class LabelDefineSettingDB : DbBase
    {
        /// <summary>DB file name</summary>
        public const string FILENAME = "LabelDefine.db";
        /// <summary>ComboBox list and order from search button in PrinterDriverDetail, need to enclude "US" for insert setting DB</summary>
        public string[] RegionList = new string[] { LocaleIdent.En.ToString().ToUpper(), LocaleIdent.AuFull.ToString().Replace("Full", "(F)").ToUpper(), LocaleIdent.AuSimp.ToString().Replace("Simp", "(S)").ToUpper(), LocaleIdent.Ja.ToString().ToUpper(), LocaleIdent.Zh.ToString().ToUpper() };

        /// <summary>SettingTable table name</summary>
        public const string TABLENAME1 = "SettingTable";

        /// <summary> Constructor </summary>
        public LabelDefineSettingDB()
        {
            // The path is built from the working directory at construction time, so a change of
            // working directory before construction opens a different file.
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
            // Doubling single quotes turns a'b into a''b, which keeps the value inside the '...'
            // literal of the SQL built by the select methods; a null passes through as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Create tables at first time
        /// Description of table
        /// </summary>
        /// <param name="tableName">Table name</param>
        /// <returns>Fields of the table</returns>
        protected override SQLiteTable createFields(string tableName)
        {
            SQLiteTable table = new SQLiteTable(tableName);

            if (tableName.Equals(TABLENAME1))
            {
                /* Primary key */
                table.Columns.Add(new SQLiteColumn("Region", ColType.Text, true, false, true, ""));
                /* Columns*/
                LabelDefineNamesDB namesDB = new LabelDefineNamesDB();
                // A LabelDefineNamesDB is created only to read LocKeys, so adding a locale there
                // also adds a column here.
                foreach (string locKey in namesDB.LocKeys)
                {
                    table.Columns.Add(new SQLiteColumn(locKey, ColType.Decimal, false, false, false, "0"));
                }
            }
            return table;
        }

        /// <summary>
        /// Create all record
        /// </summary>
        public void Initialize()
        {
            List<Dictionary<string, object>> columnsList = new List<Dictionary<string, object>>();
            foreach (string region in RegionList)
            {
                Dictionary<string, object> innerList = new Dictionary<string, object>();

                innerList.Add("Region", region);
                // A European region row enables En, EnShort, De, Fr, Es and It together; the
                // comparisons use the upper-cased names, the same form as in RegionList.
                if ((region == LocaleIdent.En.ToString().ToUpper()) || (region == LocaleIdent.De.ToString().ToUpper()) || (region == LocaleIdent.Fr.ToString().ToUpper()) || (region == LocaleIdent.Es.ToString().ToUpper()) || (region == LocaleIdent.It.ToString().ToUpper()))
                {
                    innerList.Add(LocaleIdent.En.ToString(), 1);
                    innerList.Add(LocaleIdent.EnShort.ToString(), 1);
                    innerList.Add(LocaleIdent.De.ToString(), 1);
                    innerList.Add(LocaleIdent.Fr.ToString(), 1);
                    innerList.Add(LocaleIdent.Es.ToString(), 1);
                    innerList.Add(LocaleIdent.It.ToString(), 1);
                }
                else if (region == LocaleIdent.AuFull.ToString().Replace("Full", "(F)").ToUpper())
                {
                    // The region string is built the same way as the AuFull entry in RegionList
                    // ("Full" replaced by "(F)", then upper-cased), so this branch matches that
                    // entry; the AuSimp branch below does the same with "(S)".
                    innerList.Add(LocaleIdent.AuFull.ToString(), 1);
                    innerList.Add(LocaleIdent.AuFullShort.ToString(), 1);
                }
                else if (region == LocaleIdent.AuSimp.ToString().Replace("Simp", "(S)").ToUpper())
                {
                    innerList.Add(LocaleIdent.AuSimp.ToString(), 1);
                    innerList.Add(LocaleIdent.AuSimpShort.ToString(), 1);
                }
                else if (region == LocaleIdent.Ja.ToString().ToUpper())
                {
                    innerList.Add(LocaleIdent.Ja.ToString(), 1);
                    innerList.Add(LocaleIdent.JaShort.ToString(), 1);
                }
                else if (region == LocaleIdent.Zh.ToString().ToUpper())
                {
                    innerList.Add(LocaleIdent.Zh.ToString(), 1);
                    innerList.Add(LocaleIdent.ZhShort.ToString(), 1);
                }
                // Each dictionary holds only Region and the locale keys it enables, so the other
                // locale columns are not given in that row's insert.
                columnsList.Add(innerList);
            }
            // All region rows are passed to a single Insert call.
            Insert(TABLENAME1, columnsList);
        }

        /// <summary>
        /// Search all record
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable SelectAll()
        {
            // The rows are sorted by the Region text, not by the order of RegionList.
            string sqlCmd = "select * from " + TABLENAME1 + " order by Region;";
            return Select(sqlCmd);
        }

        /// <summary>
        /// Search the record
        /// </summary>
        /// <param name="region">Cell value for Region</param>
        /// <returns>DataTable</returns>
        public DataTable SelectByRegion(string region)
        {
            string sqlCmd = "select * from " + TABLENAME1 + " where Region='" + Quote(region) + "';";
            return Select(sqlCmd);
        }

        /// <summary>
        /// Update the record
        /// </summary>
        /// <param name="region">Region</param>
        /// <param name="data">Locale and Exist/NotExist</param>
        public void Update(string region, Dictionary<string, int> data)
        {
            List<Dictionary<string, object>> whereList = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> columnsList = new List<Dictionary<string, object>>();
            Dictionary<string, object> wheres = new Dictionary<string, object>();
            Dictionary<string, object> params_ = new Dictionary<string, object>();

            wheres.Add("Region", region);
            whereList.Add(wheres);
            foreach (string key in data.Keys)
            {
                // Keys not found in LocKeys are dropped, so unknown locale names in data never
                // reach the SQL; if none match, params_ stays empty.
                if (new LabelDefineNamesDB().LocKeys.Contains(key))
                    params_.Add(key, data[key]);
            }
            columnsList.Add(params_);
            // Only the row whose Region equals the given region is targeted.
            Update(TABLENAME1, whereList, columnsList);
        }
    }
}
