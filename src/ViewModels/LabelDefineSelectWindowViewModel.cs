/*
 * Backs a WPF window that lists label-define entries in a DataTable, one row per protocol, locale,
 * name and full/simple combination, and keeps that table and the label-define databases in step.
 * ShowTable reads every LabelDefineNamesDB record, packs each into a pseudo path starting with
 * "&", then parses protocol, locale, name, ident and timestamp back out of that path to build or
 * refresh rows. Edits, removals and inserts made through the other methods go to
 * LabelDefineNamesDB and LabelDefineDB. GenerateLddFiles writes per-locale output files from those
 * records, CleaningFolder empties the output folders, and RebuildDatabase scans those folders to
 * register their files again. SelectedProtocol and SelectedLocale must be set before ShowTable or
 * FilterDataTable run, because both compare their cached strings against "All".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using Dchecker.Models;
using Dchecker.Properties;
using Dchecker.Views;
using Dchecker.Views.LabelEditor;

namespace Dchecker.ViewModels
{
    public class LabelDefineSelectWindowViewModel : LabelDefineAbstViewModel
    {
        /// <summary>
        /// The array order fixes the column indexes used elsewhere: SortDataTable and the colIndex
        /// arguments index into this array or the table built from it. Index 2 is _Protocol, which
        /// ShowTable sorts by first, and index 4 is _FullOrSimple, which UpdateDataTableValue
        /// treats specially. Each Keyword becomes a string-typed DataColumn name in ShowTable and
        /// RebuildDatabase.
        /// </summary>
        public DataGridColumnDefine[] ColumnDefs = new DataGridColumnDefine[]
        {
            new DataGridColumnDefine(_Sequence, "Text", 40, false, true, true, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine(_Selection, typeof(CheckBox).Name, 20, false, true, true, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine(_Protocol, "Text", 20, false, true, true, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine(_Locale, "Text", 30, false, true, true, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine(_FullOrSimple, "Text", 30, false, true, true, 0, HorizontalAlignment.Center, "F/S"),
            new DataGridColumnDefine(_LabelDefineName, "Text", -1, true, false, true, 128, HorizontalAlignment.Left, "LabelDefine File name"),
            new DataGridColumnDefine(_PreviousName, "Text", 0, false, true, false, 0, HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(_LastUpdate, "Text", 140, true, true, true, 0, HorizontalAlignment.Left, "Last Updated"),
            new DataGridColumnDefine(_FilePath, "Text", 0, false, true, false, 0, HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(_Ident, "Text", 0, false, true, false, 0, HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(_En, "Text", 0, false, true, false, 0, HorizontalAlignment.Stretch, " en "),
            new DataGridColumnDefine(_EnShort, "Text", 0, false, true, false, 0, HorizontalAlignment.Stretch, " en \n(sh)"),
            new DataGridColumnDefine(_De, "Text", 0, false, true, false, 0, HorizontalAlignment.Stretch, " de "),
            new DataGridColumnDefine(_Fr, "Text", 0, false, true, false, 0, HorizontalAlignment.Stretch, " fr "),
            new DataGridColumnDefine(_Es, "Text", 0, false, true, false, 0, HorizontalAlignment.Stretch, " es "),
            new DataGridColumnDefine(_It, "Text", 0, false, true, false, 0, HorizontalAlignment.Stretch, " it "),
            new DataGridColumnDefine(_AuFull, "Text", 0, false, true, false, 0, HorizontalAlignment.Stretch, "au/F"),
            new DataGridColumnDefine(_AuFullShort, "Text", 0, false, true, false, 0, HorizontalAlignment.Stretch, "au/F\n(sh)"),
            new DataGridColumnDefine(_AuSimp, "Text", 0, false, true, false, 0, HorizontalAlignment.Stretch, "au/S"),
            new DataGridColumnDefine(_AuSimpShort, "Text", 0, false, true, false, 0, HorizontalAlignment.Stretch, "au/S\n(sh)"),
            new DataGridColumnDefine(_Jp, "Text", 0, false, true, false, 0, HorizontalAlignment.Stretch, " ja "),
            new DataGridColumnDefine(_JpShort, "Text", 0, false, true, false, 0, HorizontalAlignment.Stretch, " ja \n(sh)"),
            new DataGridColumnDefine(_Zh, "Text", 0, false, true, false, 0, HorizontalAlignment.Stretch, " zh "),
            new DataGridColumnDefine(_ZhShort, "Text", 0, false, true, false, 0, HorizontalAlignment.Stretch, " zh \n(sh)"),
        };
        /// <summary>
        /// These names are both the DataTable column names and the field names written literally
        /// into the FilterDataTable row filter, so renaming one means changing that filter text
        /// too.
        /// </summary>
        public const string _Sequence = "_Sequence";
        public const string _Selection = "_Selection";
        public const string _Protocol = "_Protocol";
        public const string _Locale = "_Locale";
        public const string _FullOrSimple = "_FullOrSimple";
        public const string _LabelDefineName = "_LabelDefineName";
        public const string _PreviousName = "_PreviousName";
        public const string _LastUpdate = "_LastUpdate";
        public const string _FilePath = "_FilePath";
        public const string _Ident = "_Ident";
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
        /// <summary>
        /// ShowTable creates this table once and afterwards changes the same instance in place, so
        /// later reloads do not raise this notification. Only assigning a different table does.
        /// </summary>
        public DataTable DataTableSource
        {
            get { return _dataTable; }
            set
            {
                if (_dataTable == value)
                    return;
                _dataTable = value;
                RaisePropertyChanged("DataTableSource");
            }
        }

        private bool _dataGrid_IsEnabled;
        /// <summary>
        /// Raises the notification on every set, even when the value is unchanged. ShowTable turns
        /// it off at the start of a load and on again at the end.
        /// </summary>
        public bool DataGrid_IsEnabled
        {
            get { return _dataGrid_IsEnabled; }
            set
            {
                _dataGrid_IsEnabled = value;
                RaisePropertyChanged("DataGrid_IsEnabled");
            }
        }

        /// <summary>
        /// -1 means no sort has been applied yet, which makes ShowTable sort by the protocol column
        /// on its first load. isAscending flips after every sort, so the next sort request on the
        /// same column runs the other way.
        /// </summary>
        private int lastSortedColumn = -1;
        private bool isAscending = true;

        /// <summary>
        /// Remembers each row's checkbox state by its ident string, so a reload or forced reload
        /// can put the selection back on rebuilt rows.
        /// </summary>
        Dictionary<string, bool> CheckBoxStatus = new Dictionary<string, bool>();

        #region
        private ComboBoxItem _protocolComboBoxItem;
        private string _selectedProtocol;
        /// <summary>
        /// A null item is ignored, so the previous selection and its cached text stay in place. The
        /// Content text is cached because ShowTable and FilterDataTable compare it against "All"
        /// and against the Protocol values.
        /// </summary>
        public ComboBoxItem SelectedProtocol
        {
            get { return _protocolComboBoxItem; }
            set
            {
                if (value == null)
                    return;
                _protocolComboBoxItem = value;
                _selectedProtocol = value.Content.ToString();
            }
        }
        /// <summary>
        /// Returns null until SelectedProtocol has been given a non-null item.
        /// </summary>
        public string GetSelectedProtocol()
        {
            return _selectedProtocol;
        }

        private ComboBoxItem _localeComboBoxItem;
        private string _selectedLocale;
        /// <summary>
        /// Same pattern as SelectedProtocol. ShowTable matches this text as a prefix of each
        /// record's Region, while FilterDataTable matches it exactly against the _Locale column.
        /// </summary>
        public ComboBoxItem SelectedLocale
        {
            get { return _localeComboBoxItem; }
            set
            {
                if (value == null)
                    return;
                _localeComboBoxItem = value;
                _selectedLocale = value.Content.ToString();
            }
        }
        public string GetSelectedLocale()
        {
            return _selectedLocale;
        }

        private ComboBoxItem _replicationComboBoxItem;
        private string _selectedReplication;
        /// <summary>
        /// Cached like the other selections. Nothing in this class reads it besides its getter.
        /// </summary>
        public ComboBoxItem SelectedReplication
        {
            get { return _replicationComboBoxItem; }
            set
            {
                if (value == null)
                    return;
                _replicationComboBoxItem = value;
                _selectedReplication = value.Content.ToString();
            }
        }
        public string GetSelectedReplication()
        {
            return _selectedReplication;
        }

        /// <summary>
        /// Inserts the id or overwrites its existing value, so repeated calls never fail on a
        /// duplicate key.
        /// </summary>
        public void SetCheckBoxStatus(String id, bool value)
        {
            if (CheckBoxStatus.ContainsKey(id))
            {
                CheckBoxStatus[id] = value;
            }
            else
            {
                CheckBoxStatus.Add(id, value);
            }
        }
        /// <summary>
        /// Reading an unknown id also records it as false, so afterwards the dictionary holds every
        /// ident that has been asked about.
        /// </summary>
        public bool GetCheckBoxStatus(String id)
        {
            if (CheckBoxStatus.ContainsKey(id))
                return CheckBoxStatus[id];
            else
                CheckBoxStatus.Add(id, false);
            return false;
        }
        #endregion

        /// <summary>
        /// Runs one load without clearing rows. Later calls to ShowTable only add missing rows or
        /// refresh timestamps.
        /// </summary>
        public void Initialize()
        {
            ShowTable();
        }

        /// <summary>
        /// Returns true when at least one row was added or an existing row's LastUpdate changed.
        /// Passing forceReload clears all rows first, so every record is rebuilt and the numbering
        /// restarts at 1.
        /// </summary>
        public bool ShowTable(bool forceReload = false)
        {
            // The wait cursor and the disabled grid cover the whole load and are reset just before
            // returning.
            Mouse.OverrideCursor = Cursors.Wait;
            DataGrid_IsEnabled = false;
            bool isModified = false;

            string selectedProtocol = GetSelectedProtocol();
            string selectedLocale = GetSelectedLocale();

            if (DataTableSource == null)
                DataTableSource = new DataTable();
            DataTable datatable = DataTableSource;

            // Only the rows are cleared. The columns and primary key survive, so the setup block
            // below is skipped on later loads.
            if (forceReload)
            {
                datatable.Rows.Clear();

            }
            // The four-column primary key makes Rows.Contains and Rows.Find take values in the
            // order protocol, locale, name, full/simple. Every key array in this class uses that
            // order.
            if (datatable.Columns.Count == 0)
            {
                foreach (var col in ColumnDefs)
                {
                    datatable.Columns.Add(new DataColumn(col.Keyword, typeof(string)));
                }
                datatable.PrimaryKey = new DataColumn[] {
                    datatable.Columns[_Protocol],
                    datatable.Columns[_Locale],
                    datatable.Columns[_LabelDefineName],
	                datatable.Columns[_FullOrSimple]
                };
            }

            List<string> fileList = new List<string>();
            List<DataRow> localeRows = new List<DataRow>();

            // All records are fetched and the combo filters are applied here in memory. "All"
            // turns a filter off, the protocol must match exactly, and the locale only has to be a
            // prefix of Region.
            var tbl = new LabelDefineNamesDB().SelectAll();
            foreach (DataRow dr in tbl.Rows)
            {
                if (selectedProtocol != "All" && !selectedProtocol.Equals(dr["Protocol"].ToString()))
                    continue;
                if (selectedLocale != "All" && !dr["Region"].ToString().StartsWith(selectedLocale))
                    continue;

                // FullOrSimple starting with "F" or "S" adds an extra path segment. Any other
                // value leaves auType empty, and no separator is added.
                string auType = "";
                if (dr["FullOrSimple"].ToString().StartsWith("F"))
                {
                    auType = FileIO.GetAdditionalStringForLabelEditor(LocaleIdent.AuFull);
                }
                else if (dr["FullOrSimple"].ToString().StartsWith("S"))
                {
                    auType = FileIO.GetAdditionalStringForLabelEditor(LocaleIdent.AuSimp);
                }
                // Builds a pseudo path rather than a real file path. With ID 12, LastUpdate T, no
                // auType, protocol P, region R and file N, it becomes "&:\12\T\P\R\N.txt".
                // Splitting that on '\' gives "&:", "12", "T", "P", "R", "N.txt". The loop below
                // reads the ID and timestamp from the front and protocol, region and name from the
                // end, so an optional auType segment shifts neither.
                string _filePath = @"&:\" + dr["ID"].ToString() + @"\" + dr["LastUpdate"].ToString() + @"\" + auType + (!String.IsNullOrEmpty(auType) ? @"\" : "");
                _filePath += dr["Protocol"].ToString() + @"\" + dr["Region"].ToString() + @"\" + dr["FileName"].ToString() + ".txt";
                fileList.Add(_filePath);
                // localeRows stays index-aligned with fileList. The row loop below relies on this to match
                // the flags to the path.
                localeRows.Add(dr);
            }

            // Numbering continues after the rows already present and is incremented before use.
            // With an empty table the first new row gets "   1", padded to width 4.
            decimal _seq = datatable.Rows.Count;
            for (int i = 0; i < fileList.Count; i++)
            {
                string firstLine = null;
                // Pseudo paths are not files. Their first line is built from the path further down
                // instead.
                if (!fileList[i].StartsWith("&"))
                {
                    // Any read error is swallowed, which leaves firstLine null, so the row simply
                    // gets no LastUpdate.
                    try
                    {
                        using (StreamReader sr = new StreamReader(fileList[i], Encoding.GetEncoding("utf-8")))
                        {
                            firstLine = sr.ReadLine();
                        }
                    }
                    catch (Exception ex) { }
                }

                var dirList = fileList[i].Split('\\');
                string _ident = "";
                // The last three segments are read from the end of the path. In the example path,
                // _locale is "R", _protocol is "P" and _name is "N.txt".
                string _locale = dirList[dirList.Length - 2];
                string _protocol = dirList[dirList.Length - 3];
                string _name = dirList[dirList.Length - 1];
                // Builds a regex character class from every character that is invalid in a file
                // name and replaces each match with "_". The extension is then dropped, so "N.txt"
                // becomes "N".
                string regExp = string.Format("[{0}]", Regex.Escape(new string(Path.GetInvalidFileNameChars())));
                _name = Regex.Replace(_name, regExp, "_");
                _name = Path.GetFileNameWithoutExtension(_name);

                string _fullordSimple = "";
                // For the two Au variants, the locale taken from the path is replaced by the
                // region string FileIO returns for that variant, and the F or S flag is set. That
                // flag is also part of the primary key.
                if (FileIO.GetLocaleIdentFromPathString(fileList[i]) == LocaleIdent.AuFull)
                {
                    _fullordSimple = "F";
                    _locale = FileIO.GetRegionFromLocaleIdent(LocaleIdent.AuFull, true);
                }
                else if (FileIO.GetLocaleIdentFromPathString(fileList[i]) == LocaleIdent.AuSimp)
                {
                    _fullordSimple = "S";
                    _locale = FileIO.GetRegionFromLocaleIdent(LocaleIdent.AuSimp, true);
                }

                // For a pseudo path, "#" plus the timestamp segment stands in for a file header.
                // The ident is the ID segment. In the example this gives firstLine "#T" and _ident
                // "12".
                if (fileList[i].StartsWith("&"))
                {
                    firstLine = "#" + dirList[2];
                    _ident = dirList[1];
                }
                // Same order as the primary key defined above.
                string[] newKeys = { _protocol, _locale, _name, _fullordSimple };
                if (!(datatable.Rows.Contains(newKeys)))
                {
                    DataRow newRow = datatable.NewRow();
                    newRow[_Sequence] = (++_seq).ToString().PadLeft(4);
                    // Restores the checkbox from the dictionary. An ident seen for the first time
                    // starts unchecked.
                    newRow[_Selection] = GetCheckBoxStatus(_ident);
                    newRow[_Protocol] = _protocol;
                    newRow[_FullOrSimple] = _fullordSimple;
                    newRow[_Locale] = _locale;
                    newRow[_LabelDefineName] = _name;
                    newRow[_PreviousName] = _name;
                    newRow[_LastUpdate] = "";
                    newRow[_FilePath] = fileList[i];
                    newRow[_Ident] = _ident;

                    // A timestamp is set only for a "#" header at least 15 characters long, so a
                    // pseudo header needs a timestamp of 14 or more characters. The text between
                    // "#" and the first comma goes to FileIO.DateTimeFormatter.
                    if (!String.IsNullOrEmpty(firstLine) && firstLine.Length >= 15 && firstLine.StartsWith("#"))
                    {
                        var firstLines = firstLine.Split(',');
                        newRow[_LastUpdate] = FileIO.DateTimeFormatter(firstLines[0].Substring(1));
                    }
                    // This check always holds for the current fileList, because localeRows grows
                    // in step with it.
                    if (i < localeRows.Count)
                    {
                        // Record columns 6 to 19 are read by position, in the same order as the
                        // _En to _ZhShort columns. Each must hold a decimal, since the cast
                        // requires it. A value of 1 becomes the text "True" and anything else
                        // "False".
                        DataRow localeRow = localeRows[i];
                        newRow[_En] = (decimal)localeRow[6] == 1 ? true.ToString() : false.ToString();
                        newRow[_EnShort] = (decimal)localeRow[7] == 1 ? true.ToString() : false.ToString();
                        newRow[_De] = (decimal)localeRow[8] == 1 ? true.ToString() : false.ToString();
                        newRow[_Fr] = (decimal)localeRow[9] == 1 ? true.ToString() : false.ToString();
                        newRow[_Es] = (decimal)localeRow[10] == 1 ? true.ToString() : false.ToString();
                        newRow[_It] = (decimal)localeRow[11] == 1 ? true.ToString() : false.ToString();
                        newRow[_AuFull] = (decimal)localeRow[12] == 1 ? true.ToString() : false.ToString();
                        newRow[_AuFullShort] = (decimal)localeRow[13] == 1 ? true.ToString() : false.ToString();
                        newRow[_AuSimp] = (decimal)localeRow[14] == 1 ? true.ToString() : false.ToString();
                        newRow[_AuSimpShort] = (decimal)localeRow[15] == 1 ? true.ToString() : false.ToString();
                        newRow[_Jp] = (decimal)localeRow[16] == 1 ? true.ToString() : false.ToString();
                        newRow[_JpShort] = (decimal)localeRow[17] == 1 ? true.ToString() : false.ToString();
                        newRow[_Zh] = (decimal)localeRow[18] == 1 ? true.ToString() : false.ToString();
                        newRow[_ZhShort] = (decimal)localeRow[19] == 1 ? true.ToString() : false.ToString();
                    }
                    datatable.Rows.Add(newRow);
                    // Writes the ident's current state back, so the dictionary has an entry for
                    // every ident that produced a row.
                    SetCheckBoxStatus(_ident, GetCheckBoxStatus(_ident));
                    isModified = true;
                }
                else
                {
                    // An existing row is left alone except for its timestamp. isModified is set
                    // only when the formatted value actually differs from what the row shows.
                    if (firstLine != null && firstLine.StartsWith("#"))
                    {
                        DataRow existRow = datatable.Rows.Find(newKeys);
                        var firstLines = firstLine.Split(',');
                        if (!FileIO.DateTimeFormatter(firstLines[0].Substring(1)).Equals(existRow[_LastUpdate].ToString()))
                        {
                            existRow[_LastUpdate] = FileIO.DateTimeFormatter(firstLines[0].Substring(1));
                            isModified = true;
                        }
                    }
                }
            }
            if (forceReload)
            {
                // After a forced reload, every rebuilt row is marked unchanged, so the table does
                // not report the whole reload as pending edits.
                datatable.AcceptChanges();
            }

            // Only the first load sorts. That call also flips isAscending, so the next user sort
            // on any column starts descending.
            if (lastSortedColumn == -1)
                SortDataTable(2);
            DataGrid_IsEnabled = true;
            Mouse.OverrideCursor = null;

            return isModified;
        }

        /// <summary>
        /// Replaces any record with the same protocol, region, filename and full/simple, then
        /// registers a new one. With inherit set, the new record copies locale flags and label
        /// entries from the record labelDefId. With regionCange set, locale flags come from the
        /// region's settings instead.
        /// </summary>
        public void InsertNewData(string protocol, string locale, string filename, string fullOrSimple, string labelDefId, bool inherit, bool regionCange = false)
        {
            // The locale text and the F/S flag are turned into a LocaleIdent, and then into the
            // region string the databases use as a key.
            var locale_ident = FileIO.GetLocaleIdentFromLocString(locale, fullOrSimple);
            var region = FileIO.GetRegionFromLocaleIdent(locale_ident, false);
            LabelDefineNamesDB labelDefineNameDB = new LabelDefineNamesDB();
            var deletedata = labelDefineNameDB.SelectByProtocol(protocol, region, filename, fullOrSimple);
            // Only the first matching record is removed, from both the name table and the label
            // table, so the insert below does not create a duplicate entry.
            if (deletedata != null && deletedata.Rows.Count > 0)
            {
                string delete_Id = deletedata.Rows[0]["ID"].ToString();
                string time_now_string = FileIO.SafeDateTimeToTimeStampString(DateTime.Now, false);
                labelDefineNameDB.Delete(delete_Id);
                LabelDefineDB labelDefineDB = new LabelDefineDB();
                labelDefineDB.Delete(delete_Id);
            }
            // deletedata is reused here to hold the source record to inherit from, not the record
            // that was just deleted.
            if (inherit)
                deletedata = labelDefineNameDB.SelectById(labelDefId);
            List<List<string>> labelDefineNameDataList = new List<List<string>>();
            List<Dictionary<string, int>> labelDefineNameLocaleList = new List<Dictionary<string, int>>();

            // The positional layout matches the rows RebuildDatabase passes to RegistData: ident,
            // protocol, name, full/simple, region. The ident is left empty because the database
            // has not issued one yet.
            var labelDefineData = new List<string> { "", protocol, filename, fullOrSimple, region };
            labelDefineNameDataList.Add(labelDefineData);

            Dictionary<string, int> localeData = new Dictionary<string, int>();
            // regionCange takes precedence over inherit. If neither applies, or the inherit source
            // is not exactly one row, an empty locale dictionary is registered.
            if (regionCange)
            {
                LabelDefineSettingDB setting_labelDefineDB = new LabelDefineSettingDB();
                var setting_record = setting_labelDefineDB.SelectByRegion(region);
                var labelDefineRecord = new Dictionary<string, List<int>>();
                if (setting_record.Rows.Count > 0)
                {
                    foreach (var key in labelDefineNameDB.LocKeys)
                    {
                        // Each LocKeys column of the settings row must hold a decimal, because of
                        // the (int)(decimal) cast.
                        localeData.Add(key, (int)(decimal)setting_record.Rows[0][key]);
                    }
                }
            }
            else if (inherit && deletedata != null && deletedata.Rows.Count == 1)
            {
                foreach (var key in labelDefineNameDB.LocKeys)
                {
                    localeData.Add(key, (int)(decimal)deletedata.Rows[0][key]);
                }
            }
            labelDefineNameLocaleList.Add(localeData);

            labelDefineNameDB.RegistData(labelDefineNameDataList, labelDefineNameLocaleList);
            // The ident is looked up again after registration. Label entries are written only for
            // a positive ident.
            var ident = labelDefineNameDB.GetIdent(protocol, region, filename, fullOrSimple);

            if (ident > 0)
            {
                // Without inherit, an empty entry list is still registered under the new ident
                // whenever labelDefId is non-empty.
                if (!String.IsNullOrEmpty(labelDefId))
                {
                    LabelDefineDB labelDefineDB = new LabelDefineDB();
                    SortedList<decimal, List<LabelDefine>> dSourceData = new SortedList<decimal, List<LabelDefine>>();
                    List<LabelDefine> source = new List<LabelDefine>();
                    if (inherit)
                        source = labelDefineDB.SelectById(labelDefId);
                    dSourceData.Add(ident, source);
                    labelDefineDB.RegistData(ident, dSourceData);
                }
            }
        }

        /// <summary>
        /// Passing -1 re-applies the last column. Every call that gets past the empty-table check
        /// flips the direction: the first sort on a column is ascending, the next descending, and
        /// so on. An out-of-range index sets no sort but is still remembered and still flips the
        /// direction.
        /// </summary>
        public void SortDataTable(int colIndex = -1)
        {

            if (DataTableSource == null || DataTableSource.Rows.Count == 0)
                return;

            if (colIndex == -1)
                colIndex = lastSortedColumn;

            // The sort string is the column keyword plus a direction. For index 2 ascending it is
            // "_Protocol ASC".
            if (colIndex >= 0 && colIndex < ColumnDefs.Length)
            {
                string sortKey = ColumnDefs[colIndex].Keyword;
                sortKey += " " + (isAscending ? "ASC" : "DESC");
                DataTableSource.DefaultView.Sort = sortKey;
            }
            lastSortedColumn = colIndex;
            isAscending = !isAscending;
        }

        /// <summary>
        /// Builds a DataView row filter from the two combo selections. Protocol P and locale L give
        /// "_Protocol='P' AND _Locale='L'". If both are "All", the filter is an empty string, which
        /// shows every row.
        /// </summary>
        public void FilterDataTable()
        {
            if (DataTableSource == null || DataTableSource.Rows.Count == 0)
                return;

            string selectedProtocol = GetSelectedProtocol();
            string selectedLocale = GetSelectedLocale();
            string filterValue = "";

            if (selectedProtocol != "All")
            {
                filterValue += "_Protocol='" + selectedProtocol + "' ";
            }
            if (selectedLocale != "All")
            {
                filterValue += (!String.IsNullOrEmpty(filterValue) ? "AND " : "") + "_Locale='" + selectedLocale + "'";
            }
            DataTableSource.DefaultView.RowFilter = filterValue;
        }

        /// <summary>
        /// Finds dr's position in the table and reads the cell by column index. A row that is not
        /// in the table makes IndexOf return -1, the indexer throws, and the method returns null.
        /// </summary>
        public object GetDataTableValue(DataRow dr, int colIndex)
        {
            if (DataTableSource == null || DataTableSource.Rows.Count == 0)
                return null;

            try
            {
                int index = DataTableSource.Rows.IndexOf(dr);
                return DataTableSource.Rows[index][colIndex];
            }
            catch (Exception ex) { }
            return null;
        }

        /// <summary>
        /// Writes the cell, then saves the row's name and full/simple flag to LabelDefineNamesDB
        /// under its ident. Any exception is swallowed, so if the database step fails the grid
        /// keeps the new value without it being saved.
        /// </summary>
        public void UpdateDataTableValue(DataRow dr, int colIndex, object value)
        {
            if (DataTableSource == null || DataTableSource.Rows.Count == 0)
                return;

            try
            {
                int index = DataTableSource.Rows.IndexOf(dr);
                DataTableSource.Rows[index][colIndex] = value;

                // Update DB
                var db = new LabelDefineNamesDB();
                string ID = dr[dr.Table.Columns[_Ident]].ToString();
                string protocol = dr[dr.Table.Columns[_Protocol]].ToString();
                string filename = dr[dr.Table.Columns[_LabelDefineName]].ToString();
                string fullOrSimple = dr[dr.Table.Columns[_FullOrSimple]].ToString();
                string locale = dr[dr.Table.Columns[_Locale]].ToString();
                if (!String.IsNullOrEmpty(fullOrSimple))
                {
                    locale = locale + "(" + fullOrSimple + ")";
                }
                db.Update(ID, null, filename, fullOrSimple);

                // Index 4 is the _FullOrSimple column in ColumnDefs. Changing it sets every locale
                // flag of the record to 0 in the database.
                if (colIndex == 4)
                {
                    var localdata = new Dictionary<string, int> { };
                    for (int i = 0; i < db.LocKeys.Length; i++)
                    {
                        localdata.Add(db.LocKeys[i], 0);
                    }
                    db.Update(ID, localdata);
                }

            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// The arguments are given in primary-key order. The row leaves the grid first, and its
        /// records are deleted from both databases only when it has an ident. A missing row does
        /// nothing, and an exception is swallowed.
        /// </summary>
        public void RemoveDataTableRow(string protocol, string locale, string filename, string fullOrSimple)
        {
            if (DataTableSource == null || DataTableSource.Rows.Count == 0)
                return;

            try
            {
                var keys = new string[] { protocol, locale, filename, fullOrSimple };
                DataRow dr = DataTableSource.Rows.Find(keys);
                if (dr != null)
                {
                    string delete_Id = dr[dr.Table.Columns[_Ident]].ToString();
                    DataTableSource.Rows.Remove(dr);

                    if (!String.IsNullOrEmpty(delete_Id))
                    {
                        var labelDefineNameDB = new LabelDefineNamesDB();
                        labelDefineNameDB.Delete(delete_Id);
                        var labelDefineDB = new LabelDefineDB();
                        labelDefineDB.Delete(delete_Id);
                    }
                }
            }
            catch (Exception ex) { }
        }

        private string _LastUpdateLanguageResource = null;
        /// <summary>
        /// Loads the value lazily on first read. If loading fails, the field stays null, the next
        /// read tries again, and the result is just the prefix. The setter compares the bare value,
        /// without the "Lang. Version:" prefix the getter adds.
        /// </summary>
        public string LastUpdateLanguageResource
        {
            get
            {
                if (_LastUpdateLanguageResource == null)
                {
                    try
                    {
                        var labelNames = new LabelNamesDB();
                        _LastUpdateLanguageResource = labelNames.GetLastUpdate();
                    }
                    catch (Exception ex)
                    {
                    }
                }
                return "Lang. Version:" + _LastUpdateLanguageResource;
            }
            set
            {
                if (_LastUpdateLanguageResource == value)
                    return;
                _LastUpdateLanguageResource = value;
                RaisePropertyChanged("LastUpdateLanguageResource");
            }
        }

        /// <summary>
        /// idList and fileList are parallel lists. For each selected record and each locale whose
        /// flag is "1", the label entries are written as one file named after the matching fileList
        /// entry, in that locale's output folder.
        /// </summary>
        public void GenerateLddFiles(List<string> idList, List<string> fileList)
        {
            var labelDefineNameDB = new LabelDefineNamesDB();
            var records = labelDefineNameDB.SelectAll();
            var dstLabelNamesTable = new LabelNamesDB();
            Dictionary<string, Dictionary<int, String>> labelName = new Dictionary<string, Dictionary<int, String>>();
            // Builds, for each locale key, a map from label id to label text. Keys beginning with
            // the AuFull region string use the English label names, the short ones when the key
            // contains "Short". If a key repeats, its first map is kept.
            for (int i = 0; i < labelDefineNameDB.LocKeys.Length; i++)
            {
                var key = labelDefineNameDB.LocKeys[i];
                var convlocale = key;
                if (key.StartsWith(FileIO.GetRegionFromLocaleIdent(LocaleIdent.AuFull, true), StringComparison.OrdinalIgnoreCase))
                {
                    convlocale = key.Contains("Short") ? LocaleIdent.EnShort.ToString("g") : LocaleIdent.En.ToString("g");
                }
                var localeId = FileIO.GetLocaleIdentFromLocString(convlocale, "");
                var keydata = dstLabelNamesTable.SelectIdKeyByLocaleID(localeId);

                if (!labelName.ContainsKey(key))
                    labelName.Add(key, keydata);
            }

            var labelDefine = new LabelDefineDB();
            // One converter instance is shared by every file written below.
            DataConvModel dataConvModel = new DataConvModel(new SamplingInfo(""));
            foreach (DataRow record in records.Rows)
            {
                string ident = record["ID"].ToString();
                if (idList.Contains(ident))
                {
                    var ldd = labelDefine.SelectById(ident);
                    foreach (var loc in labelDefineNameDB.LocKeys)
                    {
                        if (record[loc].ToString() == "1")
                        {
                            // Each entry is cloned, so changing label text never touches the list
                            // just read from LabelDefineDB.
                            LabelDefine[] ldd_Org = new LabelDefine[ldd.Count];
                            LabelDefine[] ldd_Temp = new LabelDefine[ldd.Count];
                            for (int i = 0; i < ldd.Count; i++)
                            {
                                LabelDefine wk = ldd[i].Clone();
                                ldd_Temp[i] = wk;
                                // Label text is replaced only when ConvId is below 900, LabelId is
                                // positive and the locale's map has that id. Any other entry keeps
                                // the text it already had.
                                if (wk.ConvId < 900 && wk.LabelId > 0 && labelName[loc].ContainsKey(wk.LabelId))
                                {
                                    var lablestr = labelName[loc][wk.LabelId];
                                    wk.LabelStr = lablestr;
                                    wk.OriginalLabelStr = lablestr;
                                }
                                ldd_Org[i] = wk;
                            }
                            // Only the serialized .ldd output goes through EmbeddingIndoorAdr. The
                            // .txt output below uses the unembedded clones.
                            ldd_Org = dataConvModel.EmbeddingIndoorAdr(ldd_Org);
                            // IndexOf finds the first occurrence, so if an ident appears twice in
                            // idList, the name is always taken from its first fileList entry.
                            int index = idList.IndexOf(ident);
                            string ldd_Filname = Path.GetFileNameWithoutExtension(fileList[index]) + ".ldd";

                            var locale_ident = FileIO.GetLocaleIdentFromLocString(loc, "");
                            string dir = record["Protocol"].ToString();
                            string locale = FileIO.GetLocStringFromLocaleIdent(locale_ident);
                            string ldd_FolderPath = FileIO.GetInstance().GetConvFolderForLabelEditor(locale_ident, dir, locale);
                            string newLddFilPath = ldd_FolderPath + @"\" + ldd_Filname;

                            // An existing English or English-short file is deleted and written
                            // again, and that locale is skipped if the delete fails. An existing
                            // file for any other locale is kept and that locale is skipped.
                            if (File.Exists(newLddFilPath))
                            {
                                if (locale_ident == LocaleIdent.En || locale_ident == LocaleIdent.EnShort)
                                {
                                    try
                                    {
                                        File.Delete(newLddFilPath);
                                    }
                                    catch (Exception ex)
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    continue;
                                }
                                
                            }

                            // FileIO.IsAppLocaleIdent, applied to the output path, chooses the
                            // format. When it is false, the embedded array is serialized to .ldd.
                            // When it is true, the unembedded clones are saved as .txt.
                            if (!FileIO.IsAppLocaleIdent(newLddFilPath))
                            {
                                ldd_Filname = ldd_Filname.Replace(".txt", ".ldd");
                                dataConvModel.SerializeLabelDefine(ldd_Filname, ldd_Org, true, ldd_FolderPath);
                            }
                            else
                            {
                                ldd_Filname = ldd_Filname.Replace(".ldd", ".txt");
                                dataConvModel.SaveLabelDefine(ldd_Filname, ldd_Temp, true, ldd_FolderPath);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For these six locales, creates the output folder if it is missing, then deletes every
        /// file under it, including files in subfolders. Subfolders themselves stay. A file that
        /// cannot be deleted is skipped silently.
        /// </summary>
        public void CleaningFolder()
        {
            var localeIdents = new LocaleIdent[] {
                LocaleIdent.En,
                LocaleIdent.EnShort,
                LocaleIdent.AuFull,
                LocaleIdent.AuFullShort,
                LocaleIdent.AuSimp,
                LocaleIdent.AuSimpShort
            };

            foreach (var localeIdent in localeIdents)
            {
                var ldFileCreateFolderPath = FileIO.GetInstance().GetConvFolderForLabelEditor(localeIdent, null, null);

                if (!Directory.Exists(ldFileCreateFolderPath))
                {
                    try
                    {
                        Directory.CreateDirectory(ldFileCreateFolderPath);
                    }
                    catch (Exception ex)
                    {
                    }
                }

                foreach (string fileName in Directory.GetFiles(ldFileCreateFolderPath, "*.*", SearchOption.AllDirectories))
                {
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Scans the En, AuFull and AuSimp output folders and registers each file found as a record
        /// in the label-define databases. When replace is false and a record already exists, the
        /// user is asked once whether to continue. Cancel stops the rebuild, but files already
        /// processed stay written.
        /// </summary>
        public void RebuildDatabase(System.Windows.Window parent, Boolean replace = true)
        {
            // This table has the same columns and primary key as the grid's table. It is used only
            // to remove duplicate keys among the scanned files.
            DataTable dstDefineListTable = new DataTable();
            foreach (var col in ColumnDefs)
            {
                dstDefineListTable.Columns.Add(new DataColumn(col.Keyword, typeof(string)));
            }
            dstDefineListTable.PrimaryKey = new DataColumn[] {
                dstDefineListTable.Columns[_Protocol],
                dstDefineListTable.Columns[_Locale],
                dstDefineListTable.Columns[_LabelDefineName],
                dstDefineListTable.Columns[_FullOrSimple]
            };

            List<string> fileList = new List<string>();

            string dir = FileIO.GetInstance().GetConvFolderForLabelEditor(LocaleIdent.En, null, null);
            if (Directory.Exists(dir))
            {
                // Within each folder, .txt files are preferred. .ldd files are used only when the
                // folder tree has no .txt file at all.
                var fileNames = Directory.GetFiles(dir, "*.txt", SearchOption.AllDirectories);
                if (fileNames.Length == 0)
                    fileNames = Directory.GetFiles(dir, "*.ldd", SearchOption.AllDirectories);
                fileList.AddRange(fileNames);
            }
            dir = FileIO.GetInstance().GetConvFolderForLabelEditor(LocaleIdent.AuFull, null, null);
            if (Directory.Exists(dir))
            {
                var fileNames = Directory.GetFiles(dir, "*.txt", SearchOption.AllDirectories);
                if (fileNames.Length == 0)
                    fileNames = Directory.GetFiles(dir, "*.ldd", SearchOption.AllDirectories);
                fileList.AddRange(fileNames);
            }
            dir = FileIO.GetInstance().GetConvFolderForLabelEditor(LocaleIdent.AuSimp, null, null);
            if (Directory.Exists(dir))
            {
                var fileNames = Directory.GetFiles(dir, "*.txt", SearchOption.AllDirectories);
                if (fileNames.Length == 0)
                    fileNames = Directory.GetFiles(dir, "*.ldd", SearchOption.AllDirectories);
                fileList.AddRange(fileNames);
            }

            decimal _seq = 0;
            for (int i = 0; i < fileList.Count; i++)
            {
                // Parsed the same way as the pseudo paths in ShowTable: the last three path
                // segments are protocol, locale folder and file name.
                var dirList = fileList[i].Split('\\');
                string _ident = "";
                string _locale = dirList[dirList.Length - 2];
                string _protocol = dirList[dirList.Length - 3];
                string _name = dirList[dirList.Length - 1];
                string regExp = string.Format("[{0}]", Regex.Escape(new String(Path.GetInvalidFileNameChars())));
                _name = Regex.Replace(_name, regExp, "_");
                _name = Path.GetFileNameWithoutExtension(_name);

                string _fullorSimple = "";
                if (FileIO.GetLocaleIdentFromPathString(fileList[i]) == LocaleIdent.AuFull)
                {
                    _fullorSimple = "F";
                    _locale = FileIO.GetRegionFromLocaleIdent(LocaleIdent.AuFull, true);
                }
                else if (FileIO.GetLocaleIdentFromPathString(fileList[i]) == LocaleIdent.AuSimp)
                {
                    _fullorSimple = "S";
                    _locale = FileIO.GetRegionFromLocaleIdent(LocaleIdent.AuSimp, true);
                }

                string[] newKeys = { _protocol, _locale, _name, _fullorSimple };
                // When two files share a key, the first one found is kept. This includes the same
                // name existing as both .txt and .ldd in different locations.
                if (!(dstDefineListTable.Rows.Contains(newKeys)))
                {
                    DataRow newRow = dstDefineListTable.NewRow();
                    newRow[_Sequence] = (++_seq).ToString().PadLeft(4);
                    newRow[_Selection] = false;
                    newRow[_Protocol] = _protocol;
                    newRow[_FullOrSimple] = _fullorSimple;
                    newRow[_Locale] = _locale;
                    newRow[_LabelDefineName] = _name;
                    newRow[_PreviousName] = _name;
                    newRow[_LastUpdate] = "";
                    newRow[_FilePath] = fileList[i];
                    newRow[_Ident] = _ident;
                    dstDefineListTable.Rows.Add(newRow);
                }
            }

            var db = new LabelDefineNamesDB();
            var labelDefineDB = new LabelDefineDB();
            var labelDefinSettingDB = new LabelDefineSettingDB();
            // Copies the chosen columns in this exact order into a new table of distinct rows.
            // That order becomes the layout of each rowValues list passed to RegistData: ident,
            // protocol, name, full/simple, locale, path.
            DataTable dstDefineValidListTable = dstDefineListTable.DefaultView.ToTable(true, _Ident, _Protocol, _LabelDefineName, _FullOrSimple, _Locale, _FilePath);
            List<List<String>> labelDefineNameData = new List<List<String>>();
            List<Dictionary<String, int>> labelDefineNameLocale = new List<Dictionary<String, int>>();
            SortedList<decimal, List<LabelDefine>> dSourceData = new SortedList<decimal, List<LabelDefine>>();

            bool skipConflictError = false;
            Dictionary<string, int> settinglocaleData = new Dictionary<string, int> { };
            foreach (DataRow filerow in dstDefineValidListTable.Rows)
            {
                string protocol = filerow[filerow.Table.Columns[_Protocol]].ToString();
                string filename = filerow[filerow.Table.Columns[_LabelDefineName]].ToString();
                string fullOrSimple = filerow[filerow.Table.Columns[_FullOrSimple]].ToString();
                // The locale folder name is turned into the region string the databases use, via
                // its LocaleIdent.
                string locale = FileIO.GetRegionFromLocaleIdent(FileIO.GetLocaleIdentFromLocString(filerow[filerow.Table.Columns[_Locale]].ToString(), fullOrSimple), false);
                string filePath = filerow[filerow.Table.Columns[_FilePath]].ToString();

                // GetIdent returns -1 when no record exists. The prompt appears only for an
                // existing record, only when replace is false, and at most once per rebuild.
                var ident = db.GetIdent(protocol, locale, filename, fullOrSimple);
                if (ident != -1 && !replace && !skipConflictError)
                {
                    MessageBoxEx mb = new MessageBoxEx
                    {
                        TextBlock = { Inlines = { Resources.DlgMsg015 } },
                        Owner = parent,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Button = MessageBoxButton.OKCancel,
                        Image = MessageBoxImage.Question,
                        Result = MessageBoxResult.No,
                    };
                    mb.ShowDialog();
                    if (mb.Result != MessageBoxResult.OK)
                        return;
                    skipConflictError = true;
                }

                // Files that are missing, or that deserialize to null or no entries, are skipped
                // without registering a record.
                if (File.Exists(filePath))
                {
                    LabelDefine[] ldd = DataConvModel.DeserializeLabelDefine(filePath);
                    if (ldd != null && ldd.Length != 0)
                    {
                        List<LabelDefine> ldlist = new List<LabelDefine>(ldd);

                        //change IndoorUnitAdr type
                        foreach (var x in ldlist)
                        {
                            // A stored IndoorUnitAdr of 255 becomes -1 before the entries reach
                            // the database.
                            if (255 == x.IndoorUnitAdr)
                                x.IndoorUnitAdr = -1;
                        }

                        // New records are keyed under -1 until their real ident is known. The code below
                        // then rewrites the entries' Index.
                        dSourceData.Add(Convert.ToDecimal(ident), ldlist);

                        // Ident and normalized locale are written into the row before ItemArray is
                        // copied, so the registered values include them.
                        filerow[filerow.Table.Columns[_Ident]] = ident;
                        filerow[filerow.Table.Columns[_Locale]] = locale;
                        var rowValues = new List<String>();
                        // Every column is a string column, so the ident assigned above is
                        // already stored as text here.
                        foreach (string s in filerow.ItemArray)
                        {
                            rowValues.Add(s);
                        }
                        labelDefineNameData.Add(rowValues);

                        Dictionary<string, int> localeData = new Dictionary<string, int> { };
                        // Sets a locale flag to 1 only for the index range that belongs to the
                        // file's region, and to 0 for every other key. EN enables indexes 0 to 7,
                        // ZH 12 to 13, and so on. The Au names are built from the enum names:
                        // "AuFull" becomes "Au(F)" and then "AU(F)", which enables 6 to 7.
                        for (int i = 0; i < db.LocKeys.Length; i++)
                        {
                            var locale_Region = db.LocKeys[i];
                            if ((locale == LocaleIdent.En.ToString("g").ToUpper() && (i >= 0 && i <= 7))
                                || (locale == (LocaleIdent.AuFull.ToString("g").Replace("Full", "(F)").ToUpper()) && (i >= 6 && i <= 7))
                                || (locale == (LocaleIdent.AuSimp.ToString("g").Replace("Simp", "(S)").ToUpper()) && (i >= 8 && i <= 9))
                                || (locale == LocaleIdent.Ja.ToString("g").ToUpper() && (i >= 10 && i <= 11))
                                || (locale == LocaleIdent.Zh.ToString("g").ToUpper() && (i >= 12 && i <= 13))
                                )
                                localeData.Add(locale_Region, 1);
                            else
                                localeData.Add(locale_Region, 0);
                        }
                        labelDefineNameLocale.Add(localeData);


                        // A new record is registered first so that its ident exists. Its entries,
                        // still stored under key -1, get that ident as their Index before the
                        // label entries are registered.
                        if (ident == -1)
                        {
                            db.RegistData(labelDefineNameData, labelDefineNameLocale);

                            ident = db.GetIdent(protocol, locale, filename, fullOrSimple);
                            if (ident != -1)
                            {
                                for (int i = 0; i < dSourceData[-1].Count; i++)
                                {
                                    dSourceData[-1][i].Index = ident;
                                }
                            }
                            labelDefineDB.RegistData(ident, dSourceData);
                        }
                        else
                        {
                            // An existing record only gets a new timestamp, and its label entries
                            // are replaced with those from the file.
                            string time_now_string = FileIO.SafeDateTimeToTimeStampString(DateTime.Now, false);
                            db.Update(ident.ToString(), null, null, null, time_now_string);
                            labelDefineDB.UpdateData(ident.ToString(), ldlist);
                        }

                        // The batch lists are cleared after every file, so each registration
                        // carries just one record. This also lets the next new file use key -1
                        // again without SortedList rejecting a duplicate key.
                        labelDefineNameData.Clear();
                        labelDefineNameLocale.Clear();
                        dSourceData.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the grid's table when one has been created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_dataTable != null) _dataTable.Dispose();
        }
    }
}
