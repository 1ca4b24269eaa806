/*
 * Keeps label definitions in one SQLite table in a file under the current working directory, with
 * rows grouped by a shared ID value. RegistData and UpdateData turn LabelDefine lists into
 * column-name-to-value dictionaries and pass them to the base class's Insert. UpdateData first
 * calls Delete with the same id, so that id's rows are replaced rather than added to. SelectById
 * reads rows back in Index_ order and rebuilds LabelDefine objects, converting numeric columns
 * through decimal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace Dchecker.Models
{
    public class LabelDefineDB : DbBase
    {
        public const string FILENAME = "LabelDefine.db";
        public const string TABLENAME1 = "DefineTable";
        public LabelDefineDB()
        {
            // The path is built from the working directory at construction time with a backslash
            // separator, so a later change of directory does not move an existing instance's file.
            _dbPath = Directory.GetCurrentDirectory() + @"\" + FILENAME;
            // Lists the tables this database holds; createFields is called with names such as this
            // one.
            _tableArray = new string[] {TABLENAME1};
        }
        /// <summary>
        /// Builds the column layout for a table name; a name other than TABLENAME1 gets a table
        /// with no columns.
        /// </summary>
        protected override SQLiteTable createFields(string tableName)
        {
            SQLiteTable table = new SQLiteTable(tableName);
            if (tableName.Equals(TABLENAME1) ){
                table.Columns.Add(new SQLiteColumn("ID", ColType.Integer, false, false, true, ""));      // INTEGER PRIMARY KEY AUTOINCREMENT, 
                // Flags such as Enabled and IsDisplay are kept in Decimal columns, and SelectById
                // turns them back into bool or int.
                table.Columns.Add(new SQLiteColumn("Index_", ColType.Decimal, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("DataId", ColType.Text, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("Offset", ColType.Decimal, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("Bytes", ColType.Decimal, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("ConvId", ColType.Decimal, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("FormatStr", ColType.Text, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("DataKind", ColType.Text, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("Enabled", ColType.Decimal, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("IsDisplay", ColType.Decimal, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("IsDispLog", ColType.Decimal, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("LabelStr", ColType.Text, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("IsDispGraph", ColType.Decimal, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("IsGraphLog", ColType.Decimal, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("YAxis", ColType.Decimal, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("IndoorUnitAdr", ColType.Decimal, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("BitPos", ColType.Decimal, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("Group_", ColType.Decimal, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("DataType", ColType.Decimal, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("MobFld1", ColType.Decimal, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("DiagType", ColType.Decimal, false, false, false, ""));
                table.Columns.Add(new SQLiteColumn("LabelID", ColType.Decimal, false, false, false, ""));
            }
            return table;

        }



        /// <summary>
        /// ラベル定義情報の登録
        /// </summary>
        /// <param name="ident">機器機種ID</param>
        /// <returns></returns>
        public int RegistData(decimal ident, SortedList<decimal, List<LabelDefine>> dataList)
        {
            List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
            for (int dlCnt = 0; dlCnt < dataList.Count; dlCnt++)
            {
                List<LabelDefine> data = dataList.Values[dlCnt];
                {
                    for (int lblCnt = 0; lblCnt < data.Count; lblCnt++)
                    {
                        LabelDefine lblDef = data[lblCnt];
                        // Only the first entry of each list can be taken as a header; a later
                        // entry whose DataId starts with "#" is still stored. A null DataId here
                        // throws on StartsWith.
                        if (lblCnt == 0 && lblDef.DataId.StartsWith( "#" ) )
                        {   // ヘッダ情報は登録対象外
                            continue ;
                        }

                        Dictionary<string, object> item = new Dictionary<string, object>();
                        item.Add("ID",        ident);
                        // Index_ is the entry's position in its own list, not lblDef.Index; for a
                        // list of three whose first DataId is "#hdr", the two stored rows get
                        // Index_ "1" and "2".
                        item.Add("Index_",    lblCnt.ToString()) ;
                        item.Add("DataId",    lblDef.DataId);
                        item.Add("Offset",    lblDef.Offset);
                        item.Add("Bytes",     lblDef.Bytes);
                        item.Add("ConvId",    lblDef.ConvId);
                        item.Add("FormatStr", lblDef.FormatStr);
                        item.Add("DataKind",  lblDef.DataKind);
                        item.Add("Enabled",   lblDef.Enabled);
                        item.Add("IsDisplay", lblDef.IsDisplay);
                        item.Add("IsDispLog", lblDef.IsDispLog);
                        item.Add("LabelStr",  lblDef.LabelStr);
                        // グラフ表示スイッチとグラフ縦軸ラベルの設定値を追加
                        item.Add("IsDispGraph", lblDef.IsDispGraph);
                        item.Add("IsGraphLog",  lblDef.IsGraphLog);
                        item.Add("YAxis",       lblDef.YAxis);
                        //システム連系のために室内機アドレスを追加
                        item.Add("IndoorUnitAdr", lblDef.IndoorUnitAdr);
                        item.Add( "BitPos",   lblDef.BitPos ) ;
                        item.Add("Group_",    lblDef.Group);
                        item.Add("DataType",  lblDef.DataType);
                        item.Add( "MobFld1",  lblDef.MobFld1 ) ;
                        item.Add( "DiagType", lblDef.DiagType);
                        item.Add( "LabelID",  lblDef.LabelId );

                        // All rows are collected first and handed to Insert in a single call,
                        // whose return value this method returns.
                        items.Add(item);
                    }
                }
            }

            return Insert( TABLENAME1, items );
        }

        /// <summary>
        /// ラベル定義情報の更新
        /// </summary>
        /// <param name="id"></param>
        /// <param name="dataList"></param>
        /// <returns></returns>
        public int UpdateData(string id , List<LabelDefine> dataList )
        {
            Delete( id.ToString() ) ;

            List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
            for (int lblCnt = 0; lblCnt < dataList.Count; lblCnt++)
            {
                LabelDefine lblDef = dataList[lblCnt];
                // Unlike RegistData, this check tests for a null or empty DataId first, so a first
                // entry without a DataId is stored instead of throwing.
                if (lblCnt == 0 && !string.IsNullOrEmpty( lblDef.DataId ) && lblDef.DataId.StartsWith("#"))
                {   // ヘッダ情報は登録対象外
                    continue;
                }

                Dictionary<string, object> item = new Dictionary<string, object>();
                item.Add("ID", id);
                // Here Index_ comes from the entry's own Index value, so the caller decides the
                // order that SelectById returns.
                item.Add("Index_", lblDef.Index);
                item.Add("DataId", lblDef.DataId);
                item.Add("Offset", lblDef.Offset);
                item.Add("Bytes", lblDef.Bytes);
                item.Add("ConvId", lblDef.ConvId);
                item.Add("FormatStr", lblDef.FormatStr);
                item.Add("DataKind", lblDef.DataKind);
                item.Add("Enabled", lblDef.Enabled);
                item.Add("IsDisplay", lblDef.IsDisplay);
                item.Add("IsDispLog", lblDef.IsDispLog);
                item.Add("LabelStr", lblDef.LabelStr);
                // グラフ表示スイッチとグラフ縦軸ラベルの設定値を追加
                item.Add("IsDispGraph", lblDef.IsDispGraph);
                item.Add("IsGraphLog", lblDef.IsGraphLog);
                item.Add("YAxis", lblDef.YAxis);
                //システム連系のために室内機アドレスを追加
                item.Add("IndoorUnitAdr", lblDef.IndoorUnitAdr);
                item.Add("BitPos", lblDef.BitPos);
                item.Add("Group_", lblDef.Group);
                item.Add("DataType", lblDef.DataType);
                item.Add( "MobFld1", lblDef.MobFld1 ) ;
                item.Add("DiagType", lblDef.DiagType);
                item.Add( "LabelID", lblDef.LabelId );

                items.Add(item);
            }

            return Insert(TABLENAME1, items);
        }

        /// <summary>
        /// ラベル定義情報の削除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int Delete( string id )
        {
            List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
            Dictionary<string, object> item = new Dictionary<string, object>();
            item.Add("ID", id);
            items.Add(item);
            return Delete(TABLENAME1, items);
        }

        /// <summary>
        /// ラベル情報取得
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<LabelDefine> SelectById(string id , string optSql = "" )
        {
            // A null id becomes an empty string, and each single quote is doubled so the id fits
            // inside the quoted literal that follows.
            string safeId = (id ?? "").Replace("'", "''");
            // optSql is inserted as it is, between the ID condition and ORDER BY, so it has to be
            // text that can follow a WHERE condition, such as "and Enabled=1"; the default adds
            // nothing.
            string selectSql = "select * from " + TABLENAME1 + " where ID='" + safeId + "' " + optSql + " order by Index_;";
            DataTable dataTable = Select(selectSql);

            List<LabelDefine> list = new List<LabelDefine>();
            foreach (DataRow row in dataTable.Rows)
            {
                LabelDefine d = new LabelDefine("");
                // Numeric columns go through Convert.ToDecimal and then a cast to int, which drops
                // any fraction (2.9 becomes 2).
                d.Index = (int)Convert.ToDecimal(row["Index_"]);
                // A direct string cast, so a DBNull in DataId, FormatStr, DataKind or LabelStr
                // throws InvalidCastException.
                d.DataId = (string)row["DataId"];
                d.Offset = (int)Convert.ToDecimal(row["Offset"]);
                d.Bytes = (int)Convert.ToDecimal(row["Bytes"]);
                d.ConvId = (int)Convert.ToDecimal(row["ConvId"]);
                d.FormatStr = (string)row["FormatStr"];
                d.DataKind = (string)row["DataKind"];
                // Convert.ToBoolean turns any nonzero stored value into true and zero into false.
                d.Enabled = Convert.ToBoolean(row["Enabled"]);
                d.IsDisplay = Convert.ToBoolean(row["IsDisplay"]);
                d.IsDispLog = Convert.ToBoolean(row["IsDispLog"]);
                d.LabelStr = (string)row["LabelStr"];
                // グラフ表示スイッチとグラフ縦軸ラベルの設定値を追加
                d.IsDispGraph = (int)Convert.ToDecimal(row["IsDispGraph"]);
                d.IsGraphLog = (int)Convert.ToDecimal(row["IsGraphLog"]);
                d.YAxis = (int)Convert.ToDecimal(row["YAxis"]);
                //システム連系のために室内機アドレスを追加
                d.IndoorUnitAdr = (int)Convert.ToDecimal(row["IndoorUnitAdr"]);
                d.BitPos = (int)Convert.ToDecimal(row["BitPos"]);
                d.Group = (int)Convert.ToDecimal(row["Group_"]);
                d.DataType = (int)Convert.ToDecimal(row["DataType"]);
                d.MobFld1 = (int)Convert.ToDecimal(row["MobFld1"]);
                // DiagType is read only when the result has that column; otherwise it keeps the
                // value the LabelDefine("") constructor gave it. LabelID below is read without
                // such a check.
                if (row.Table.Columns.Contains("DiagType"))
                {
                    d.DiagType = (int)Convert.ToDecimal(row["DiagType"]);
                }
                d.LabelId = (int)Convert.ToDecimal(row["LabelID"]);

                list.Add(d);
            }
            return list;
        }
    }
}
