/*
 * Backs a grid window that lists label definitions with one three-state cell per language variant,
 * and writes edited cells back to the label names store. ShowTable builds a string-typed DataTable
 * from ColumnDefs, fills it from LabelDefineNamesDB joined with per-region flags from
 * LabelDefineSettingDB, then accepts all changes so later edits show up as Modified rows.
 * IsChanged reports those rows, and UpdateDatabase saves and accepts them one at a time.
 * SortDataTable sets the view's sort order and flips the direction on each call. ShowTable applies
 * a first sort by protocol only while no sort has been done yet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Livet;
using System.Windows;
using Dchecker;
using Dchecker.Models;
using Dchecker.Views;
using Dchecker.Views.LabelEditor;
using System.Drawing.Imaging;

namespace Dchecker.ViewModels
{
    public class LabelDefineConfigWindowViewModel : LabelDefineAbstViewModel
    {
        /// <summary>
        /// Table columns are created in this array's order, so the order fixes column indexes.
        /// Index 2 is _Protocol, the column for the first sort. Indexes 7 to 20 are the language
        /// cells that UpdateDatabase reads by position.
        /// </summary>
        public DataGridColumnDefine[] ColumnDefs =
        {
            new DataGridColumnDefine(_Sequence    , "Text", 40, false, true, false, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine(_Ident       , "Text",  0, false, true, false, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine(_Protocol    , "Text", 20, false, true, false, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine(_Locale      , "Text", 30, false, true, false, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine(_FullOrSimple, "Text", 30, false, true, false, 0, HorizontalAlignment.Center, "F/S"),
            new DataGridColumnDefine(_LabelDefineName     , "Text", -1, true,  true, false, 128, HorizontalAlignment.Left  , "Label definition name"),
            new DataGridColumnDefine(_PreviousName , "Text",  0, false, true, false, 0, HorizontalAlignment.Left  , ""),
            new DataGridColumnDefine(_En   , "Text", 36, false, true, false, 0, HorizontalAlignment.Stretch,  " en "),
            new DataGridColumnDefine(_EnShort    , "Text", 36, false, true, false, 0, HorizontalAlignment.Stretch,  " en \n(sh)"),
            new DataGridColumnDefine(_De   , "Text", 36, false, true, false, 0, HorizontalAlignment.Stretch,  " de "),
            new DataGridColumnDefine(_Fr   , "Text", 36, false, true, false, 0, HorizontalAlignment.Stretch,  " fr "),
            new DataGridColumnDefine(_Es   , "Text", 36, false, true, false, 0, HorizontalAlignment.Stretch,  " es "),
            new DataGridColumnDefine(_It   , "Text", 36, false, true, false, 0, HorizontalAlignment.Stretch,  " it "),
            new DataGridColumnDefine(_AuFull     , "Text", 36, false, true, false, 0, HorizontalAlignment.Stretch,  "au/F"),
            new DataGridColumnDefine(_AuFullShort, "Text", 36, false, true, false, 0, HorizontalAlignment.Stretch,  "au/F\n(sh)"),
            new DataGridColumnDefine(_AuSimp     , "Text", 36, false, true, false, 0, HorizontalAlignment.Stretch,  "au/S"),
            new DataGridColumnDefine(_AuSimpShort, "Text", 36, false, true, false, 0, HorizontalAlignment.Stretch,  "au/S\n(sh)"),
            new DataGridColumnDefine(_Jp   , "Text", 36, false, true, false, 0, HorizontalAlignment.Stretch,  " ja "),
            new DataGridColumnDefine(_JpShort   , "Text", 36, false, true, false, 0, HorizontalAlignment.Stretch,  " ja \n(sh)"),
            new DataGridColumnDefine(_Zh   , "Text", 36, false, true, false, 0, HorizontalAlignment.Stretch,  " zh "),
            new DataGridColumnDefine(_ZhShort   , "Text", 36, false, true, false, 0, HorizontalAlignment.Stretch,  " zh \n(sh)"),
        };


        /// <summary>
        /// Each value equals its name and is used as both the DataTable column name and the grid
        /// keyword.
        /// </summary>
        public const string _Sequence = "_Sequence";
        public const string _Ident = "_Ident";
        public const string _Protocol = "_Protocol";
        public const string _Locale = "_Locale";
        public const string _FullOrSimple = "_FullOrSimple";
        public const string _LabelDefineName = "_LabelDefineName";
        public const string _PreviousName = "_PreviousName";
        public const string _En = "_En";
        public const string _EnShort = "_EnShort";
        public const string _De = "_De";
        public const string _Fr = "_Fr";
        public const string _Es = "_Es";
        public const string _It = "_It";
        public const string _AuFull = "_AuFull";
        public const string _AuFullShort = "_AuFullShort";
        public const string _AuSimp = "_AuSimp";
        public const string _AuSimpShort = "_AuSimpShort";
        public const string _Jp = "_Jp";
        public const string _JpShort = "_JpShort";
        public const string _Zh = "_Zh";
        public const string _ZhShort = "_ZhShort";


        private DataTable _dataTable;
        public DataTable DataTableSource
        {
            get { return _dataTable; }
            set
            {
                // A notification goes out only when a different table instance is assigned;
                // reassigning the same table does nothing.
                if (_dataTable == value) return;
                _dataTable = value;
                RaisePropertyChanged("DataTableSource");
            }
        }
        public void Initialize()
        {
            // This is the first load; a missing table is created and filled without clearing
            // anything.
            ShowTable(false);
        }

        /// <summary>
        /// A value of -1 means no sort has been applied yet, which lets ShowTable do its first sort
        /// by protocol.
        /// </summary>
        private int lastSortedColumn = -1;
        /// <summary>
        /// Gives the direction for the next sort and is shared by all columns, not kept per column.
        /// </summary>
        private bool isAscending = true;

        public void ShowTable(bool forceReload = false)
        {
            if (DataTableSource == null)
                DataTableSource = new DataTable();

            DataTable dt = DataTableSource;
            // Without a reload, existing rows and their edits are kept, and only keys not yet
            // present are added below.
            if (forceReload)
                dt.Rows.Clear();
            if (dt.Columns.Count == 0)
            {
                foreach (DataGridColumnDefine colDef in ColumnDefs)
                {
                    dt.Columns.Add(new DataColumn(colDef.Keyword, typeof(string)));
                }
                // The key is protocol, two-letter locale, label name and F/S; searchKey below must
                // list its parts in this same order for Rows.Contains.
                dt.PrimaryKey = new DataColumn[] { dt.Columns[_Protocol], dt.Columns[_Locale], dt.Columns[_LabelDefineName], dt.Columns[_FullOrSimple] };
            }
            // input data from all label define names table.
            LabelDefineNamesDB labelDefineNamesDB = new LabelDefineNamesDB();
            DataTable ldtb = labelDefineNamesDB.SelectAll();
            LabelDefineSettingDB labelDefineSettingDB = new LabelDefineSettingDB();
            DataTable ldstb = labelDefineSettingDB.SelectAll();
            // Maps each setting row's first column, the full region string, to its remaining
            // columns as ints. A repeated region key makes Add throw.
            Dictionary<string, List<int>> ldstbd = new Dictionary<string, List<int>>();
            foreach(DataRow r in ldstb.Rows){
                List<int> l = new List<int>();
                for (int i = 1; i < r.ItemArray.Length; i++)
                {
                    // Convert.ToDecimal followed by the int cast truncates toward zero, so 1.0
                    // becomes 1.
                    l.Add( (int)Convert.ToDecimal(r.ItemArray[i] ));
                }
                ldstbd.Add((string)r.ItemArray[0],l);
            }
            
            // Numbering continues after the rows already present. With 3 rows, the next new row
            // gets "   4", padded to width 4 so a text sort keeps numeric order up to 9999.
            Decimal auto = dt.Rows.Count;
            for (var i = 0; i < ldtb.Rows.Count; i++)
            {
                DataRow sourceRow = ldtb.Rows[i];
                string id = sourceRow.ItemArray[0].ToString();
                string protocol = sourceRow.ItemArray[1].ToString();
                string fullOrSimple = sourceRow.ItemArray[2].ToString();
                string fileName = sourceRow.ItemArray[3].ToString();
                string region = sourceRow.ItemArray[4].ToString();
                // The locale part of the key is only the first two characters of the region, while
                // the settings lookup below uses the whole region string.
                string[] searchKey = { protocol, region.Substring(0, 2), fileName, fullOrSimple };
                // Labels whose key is already in the table are skipped, so a repeated key in the
                // source keeps its first row.
                if (!dt.Rows.Contains(searchKey))
                {
                    DataRow newRow = dt.NewRow();

                    newRow[_Sequence] = (++auto).ToString().PadLeft(4);
                    newRow[_Ident] = id;
                    newRow[_Protocol] = protocol;
                    // This throws when region has fewer than two characters.
                    newRow[_Locale] = region.Substring(0, 2);
                    newRow[_FullOrSimple] = fullOrSimple;
                    newRow[_LabelDefineName] = fileName;
                    newRow[_PreviousName] = fileName;
                    // Each cast below needs source columns 6 to 19 to hold boxed decimals; any
                    // other type, DBNull included, throws InvalidCastException.
                    if (ldstbd.ContainsKey(region))
                    {
                        // Each language cell has three states. It is "True" when the label row's
                        // own column is 1. Otherwise it is "False" when this region's setting is 1,
                        // and "null" when it is not. Source columns 6 to 19 pair with setting
                        // indexes 0 to 13, in grid column order.
                        newRow[_En] = ((Decimal)sourceRow[6]) == Decimal.One ? true.ToString() : ((ldstbd[region])[0] == 1) ? false.ToString() : "null";
                        newRow[_EnShort] = ((Decimal)sourceRow[7]) == Decimal.One ? true.ToString() : ((ldstbd[region])[1] == 1) ? false.ToString() : "null";
                        newRow[_De] = ((Decimal)sourceRow[8]) == Decimal.One ? true.ToString() : ((ldstbd[region])[2] == 1) ? false.ToString() : "null";
                        newRow[_Fr] = ((Decimal)sourceRow[9]) == Decimal.One ? true.ToString() : ((ldstbd[region])[3] == 1) ? false.ToString() : "null";
                        newRow[_Es] = ((Decimal)sourceRow[10]) == Decimal.One ? true.ToString() : ((ldstbd[region])[4] == 1) ? false.ToString() : "null";
                        newRow[_It] = ((Decimal)sourceRow[11]) == Decimal.One ? true.ToString() : ((ldstbd[region])[5] == 1) ? false.ToString() : "null";
                        newRow[_AuFull] = ((Decimal)sourceRow[12]) == Decimal.One ? true.ToString() : ((ldstbd[region])[6] == 1) ? false.ToString() : "null";
                        newRow[_AuFullShort] = ((Decimal)sourceRow[13]) == Decimal.One ? true.ToString() : ((ldstbd[region])[7] == 1) ? false.ToString() : "null";
                        newRow[_AuSimp] = ((Decimal)sourceRow[14]) == Decimal.One ? true.ToString() : ((ldstbd[region])[8] == 1) ? false.ToString() : "null";
                        newRow[_AuSimpShort] = ((Decimal)sourceRow[15]) == Decimal.One ? true.ToString() : ((ldstbd[region])[9] == 1) ? false.ToString() : "null";
                        newRow[_Jp] = ((Decimal)sourceRow[16]) == Decimal.One ? true.ToString() : ((ldstbd[region])[10] == 1) ? false.ToString() : "null";
                        newRow[_JpShort] = ((Decimal)sourceRow[17]) == Decimal.One ? true.ToString() : ((ldstbd[region])[11] == 1) ? false.ToString() : "null";
                        newRow[_Zh] = ((Decimal)sourceRow[18]) == Decimal.One ? true.ToString() : ((ldstbd[region])[12] == 1) ? false.ToString() : "null";
                        newRow[_ZhShort] = ((Decimal)sourceRow[19]) == Decimal.One ? true.ToString() : ((ldstbd[region])[13] == 1) ? false.ToString() : "null";
                    }
                    else
                    {
                        // When the region has no settings row, every language cell is "True".
                        var str = true.ToString();
                        newRow[_En] = str;
                        newRow[_EnShort] = str;
                        newRow[_De] = str;
                        newRow[_Fr] = str;
                        newRow[_Es] = str;
                        newRow[_It] = str;
                        newRow[_AuFull] = str;
                        newRow[_AuFullShort] = str;
                        newRow[_AuSimp] = str;
                        newRow[_AuSimpShort] = str;
                        newRow[_Jp] = str;
                        newRow[_JpShort] = str;
                        newRow[_Zh] = str;
                        newRow[_ZhShort] = str;
                    }
                    dt.Rows.Add(newRow);
                }
            }
            // After this, every row is Unchanged, so only cells edited later mark rows Modified
            // for IsChanged and UpdateDatabase. Without it, new rows would stay Added and
            // UpdateDatabase would never save them.
            dt.AcceptChanges();
            // Once a sort has been done, reloads keep the view's current sort and do not reset it
            // to protocol. With an empty table the sort returns early and the flag stays -1, so
            // the next load tries again.
            if (lastSortedColumn == -1)
            {
                SortDataTable(2);
            }
        }

        public int UpdateDatabase()
        {
            DataTable dt = DataTableSource;
            LabelDefineNamesDB labelDefineNamesDB = new LabelDefineNamesDB();
            int cnt = 0;
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                // Only Modified rows are written; Unchanged rows and any rows still in the Added
                // state are skipped.
                if (dt.Rows[i].RowState == DataRowState.Modified)
                {
                    DataRow r = dt.Rows[i];
                    var ident = r[_Ident].ToString();
                    var dictionary = new Dictionary<string,int>();
                    // LocKeys are paired by position with the grid columns starting at index 7,
                    // _En, so their order must follow the grid's language column order.
                    for (var j = 0; j < labelDefineNamesDB.LocKeys.Length; j++)
                    {
                        var w = r[7 + j].ToString();
                        // A "null" cell leaves that key out of the update. "True" writes 1, and
                        // "False" or any other text writes 0.
                        if (w != ("null"))
                        {
                            dictionary.Add(labelDefineNamesDB.LocKeys[j], w == (true.ToString()) ? 1 : 0);
                        }
                    }
                    labelDefineNamesDB.Update(ident, dictionary);
                    // Accepting each saved row resets it to Unchanged, so a second call does not
                    // write it again and IsChanged turns false once all rows are saved.
                    r.AcceptChanges();
                    cnt++;
                }
            }
            return cnt;
        }
        public bool IsChanged()
        {
            DataTable dt = DataTableSource;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i].RowState == DataRowState.Modified)
                {
                    return true;
                }
            }
            return false;
        }
        public void SortDataTable(int colIndex = -1)
        {
            // Indexes below 2 are ignored, so the sequence and ident columns never drive a sort.
            if (DataTableSource == null || DataTableSource.Rows.Count == 0 || colIndex < 2) return;
            if (colIndex == -1)
            {
                colIndex = lastSortedColumn;
            }
            if (0 <= colIndex && colIndex < ColumnDefs.Length)
            {
                // The sort string is the column keyword plus a direction. Calling with 5 gives
                // "_Locale ASC"; calling again with 5 or any other column gives DESC, because the
                // direction is toggled on every call that gets this far.
                var by = ColumnDefs[colIndex].Keyword;
                by += " " + (isAscending ? "ASC" : "DESC");
                DataTableSource.DefaultView.Sort = by;
            }
            lastSortedColumn = colIndex;
            isAscending = !isAscending;
        }

        public object GetDataTableValue(DataRow dr, int colIndex)
        {
            // A null is returned when the table is missing or empty, and also when lookup fails
            // below.
            if (DataTableSource == null || DataTableSource.Rows.Count == 0) return null;
            try
            {
                // IndexOf gives -1 for a row that is not in this table. The indexer then throws,
                // and that is caught below, as is a bad column index.
                int index = DataTableSource.Rows.IndexOf(dr);
                return DataTableSource.Rows[index][colIndex];

            }
            catch (Exception)
            {

            }
            return (null);
        }
        public void UpdateDataTableValue(DataRow dr, int colIndex, object value)
        {
            if (DataTableSource == null || DataTableSource.Rows.Count == 0) return;
            try
            {
                int index = DataTableSource.Rows.IndexOf(dr);
                // A successful assignment changes the row, which IsChanged and UpdateDatabase then
                // see. Failures such as a row outside the table or an out-of-range column are
                // swallowed with no result.
                DataTableSource.Rows[index][colIndex] = value;
            }
            catch (Exception)
            {

            }
        }
        protected override void Dispose(bool disposing)
        {
            // Only the table is released; a null table is skipped.
            if (_dataTable != null)
                _dataTable.Dispose();
        }
    }
    
}
