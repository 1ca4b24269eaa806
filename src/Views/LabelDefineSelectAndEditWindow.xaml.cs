/*
 * A WPF window lists label-define entries in a DataGrid and lets the user edit, rename, delete,
 * replicate and package them as zip files, with F-key shortcuts for the buttons. Each action reads
 * the row's protocol, locale, full/simple flag, name and ident from fixed grid columns.
 * GetSelectedFilePath turns those values into a conversion-folder path, and the view model does
 * the data work. After each action the table is reloaded through vm.ShowTable and a row is
 * reselected. A non-null Mouse.OverrideCursor also works as a "reload pending" flag:
 * DataGrid_LayoutUpdated reloads the table whenever it finds the wait cursor set, then clears it.
 */
using Dchecker.Models;
using Dchecker.ViewModels;
using Microsoft.Win32;
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Linq;

namespace Dchecker.Views
{
    /// <summary>
    /// View 用のコードビハインド
    /// </summary>
    public partial class LabelDefineSelectAndEditWindow : Window
    {
        /// <summary>
        /// View model taken from the window's DataContext; every table load, sort, insert, update
        /// and delete in this window goes through it.
        /// </summary>
        private LabelDefineSelectWindowViewModel vm;
        /// <summary>
        /// Set after a confirmed rename to the selected file name without its extension; no handler
        /// in this window reads it.
        /// </summary>
        private string lastSelectedName = "";
        /// <summary>
        /// Re-entrancy guard for DataGrid_CellEditEnding. While it is true, the next CellEditEnding
        /// returns at once and clears the flag, without validating, without asking for confirmation
        /// and without re-enabling the buttons.
        /// </summary>
        private bool cellEditCanceled = false;

        public LabelDefineSelectAndEditWindow()
        {
            // Visual Studio のデザイナーでコントロールの配置をするときに必要
            InitializeComponent();

            // The cast gives null if the DataContext is not a LabelDefineSelectWindowViewModel,
            // and the next lines would then throw on vm.
            this.vm = this.DataContext as LabelDefineSelectWindowViewModel;
            // Initialize runs only once the window content has rendered, so it happens after the
            // column setup and first cell selection below.
            ContentRendered += (sender, e) => vm.Initialize();
            // Column positions that later code relies on: 1 is the check box, 2 the protocol, 3
            // the locale/region, 4 the full/simple flag, 5 the name and 9 the ident.
            DataGridViewHelper.SetupColumns(ref this.DataGrid, this.vm.ColumnDefs);
            this.DataGrid.FrozenColumnCount = 1;
            DataGridViewHelper.SelectCell(this.DataGrid, 0, 0, false);
            // A set wait cursor makes the first DataGrid_LayoutUpdated reload the table and clear
            // the cursor.
            Mouse.OverrideCursor = Cursors.Wait;
        }

        // Addボタンクリック：
        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
        }

        // Editボタンクリック
        private void ButtonEdit_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when no row is selected, so nothing happens.
            int row = this.DataGrid.SelectedIndex;
            if (row < 0)
                return;

            // The container is null when the row has no generated visual, for example one scrolled
            // out of a virtualized grid, so its cells cannot be read.
            DataGridRow r = this.DataGrid.ItemContainerGenerator.ContainerFromIndex(row) as DataGridRow;
            if (r == null)
                return;
            if (r.Visibility != Visibility.Visible)
                return;

            string workingProtocol = ((TextBlock)this.DataGrid.Columns[2].GetCellContent(r)).Text;
            string workingRegion = ((TextBlock)this.DataGrid.Columns[3].GetCellContent(r)).Text;
            string workingFullOrSimple = ((TextBlock)this.DataGrid.Columns[4].GetCellContent(r)).Text;
            string workingName = "";
            // A TextBox in the name column means that cell is in edit mode, and Edit is refused
            // until the edit ends.
            if (this.DataGrid.Columns[5].GetCellContent(r).GetType() == typeof(TextBox))
                return;
            workingName = ((TextBlock)this.DataGrid.Columns[5].GetCellContent(r)).Text;
            LabelDefineEditWindow win = new LabelDefineEditWindow();
            LabelDefineEditWindowViewModel lvm = win.DataContext as LabelDefineEditWindowViewModel;
            lvm.WorkingProtocol = workingProtocol;
            lvm.WorkingRegion = workingRegion;
            lvm.WorkingLabelDefineName = workingName;
            lvm.WorkingFullSimple = workingFullOrSimple;
            // -1 makes GetSelectedFilePath use the selected row, which is the same row read above;
            // checkedOnly false lets an unchecked row through.
            lvm.WorkingFilePath = this.GetSelectedFilePath(-1, checkedOnly: false);
            // The ident comes from column 9 of the same row, just like the other working values.
            lvm.WorkingIdent = ((TextBlock)this.DataGrid.Columns[9].GetCellContent(r)).Text;
            win.Owner = Window.GetWindow(this);
            win.WindowState = this.WindowState;
            win.ShowDialog();
            // ShowDialog blocks until the edit window closes, so the table reload and reselection
            // of the same row index show any changes made there.
            Mouse.OverrideCursor = Cursors.Wait;
            this.vm.ShowTable(false);
            DataGridViewHelper.SelectCell(this.DataGrid, row, 0, false);
            Mouse.OverrideCursor = null;
        }

        // ZipAllボタンクリック
        private void ButtonZipAll_Click(object sender, RoutedEventArgs e)
        {
            this.Zipping(all: true);
        }

        // ZipSelボタンクリック
        private void ButtonZipSel_Click(object sender, RoutedEventArgs e)
        {
            this.Zipping(all: false);
        }

        // Deleteボタンクリック
        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            // The same guards as Edit apply: a selection must exist, and its row must be generated
            // and visible.
            int row = this.DataGrid.SelectedIndex;
            if (row < 0)
                return;

            DataGridRow r = this.DataGrid.ItemContainerGenerator.ContainerFromIndex(row) as DataGridRow;
            if (r == null)
                return;
            if (r.Visibility != Visibility.Visible)
                return;

            string sel_protocol = ((TextBlock)this.DataGrid.Columns[2].GetCellContent(r)).Text;
            string sel_locale = ((TextBlock)this.DataGrid.Columns[3].GetCellContent(r)).Text;
            string full_simp = ((TextBlock)this.DataGrid.Columns[4].GetCellContent(r)).Text;
            string sel_file_name = "";
            // Unlike Edit, Delete accepts a name cell that is being edited and reads its current
            // TextBox text.
            if (this.DataGrid.Columns[5].GetCellContent(r).GetType() == typeof(TextBox))
                sel_file_name = ((TextBox)this.DataGrid.Columns[5].GetCellContent(r)).Text;
            else
                sel_file_name = ((TextBlock)this.DataGrid.Columns[5].GetCellContent(r)).Text;
            // Builds the confirmation text. For example, protocol "P1", locale "EN", flag "F" and
            // name "abc" give "Protocol=P1", "Language=EN(Full)" and "File name=abc" on three
            // lines. Any other non-empty flag gives "(Simple)", and an empty flag adds nothing.
            string msg = "Protocol=" + sel_protocol + Environment.NewLine;
            msg += "Language=" + sel_locale;
            if (!String.IsNullOrEmpty(full_simp))
                msg += full_simp.StartsWith("F") ? "(Full)" : "(Simple)";
            msg += Environment.NewLine + "File name=" + sel_file_name;
            // Result is preset to No before the dialog is shown; only an OK result leads to the
            // delete.
            var win = new MessageBoxEx() { TextBlock = { Inlines = { "Deletes the selected data. Proceed?" + Environment.NewLine + msg } }, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner, Button = MessageBoxButton.OKCancel, Image = MessageBoxImage.Question, Result = MessageBoxResult.No };
            win.ShowDialog();
            MessageBoxResult result = win.Result;
            if (result == MessageBoxResult.OK)
            {
                try
                {
                    string selectedPath = GetSelectedFilePath(-1);
                    // The row to remove is named by its four displayed values. Any exception is
                    // swallowed, so a failed delete only shows up as the row still being present
                    // after the reload.
                    vm.RemoveDataTableRow(sel_protocol, sel_locale, sel_file_name, full_simp);
                }
                catch (Exception)
                {
                    // Do nothing.
                }
                if (this.DataGrid != null)
                    this.vm.ShowTable(forceReload:true);
            }
            // The same index is selected again whether or not the delete ran, so after a removal
            // the cursor lands on the row that moved up into that position.
            DataGridViewHelper.SelectCell(this.DataGrid, row, 0, false);
        }

        // Exitボタンクリック
        private void ButtonExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        // ウィンドウクローズ直前
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing goes ahead only when the dialog's Result is OK; any other result sets
            // e.Cancel and keeps the window open. Exit, F12 and the title-bar close all pass
            // through here.
            var win = new MessageBoxEx() { TextBlock = { Inlines = { "Exit Application?" } }, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner, Button = MessageBoxButton.OKCancel, Image = MessageBoxImage.Question, Result = MessageBoxResult.OK };
            win.ShowDialog();
            MessageBoxResult result = win.Result;
            if (result != MessageBoxResult.OK)
                e.Cancel = true;
        }

        // Configボタンクリック：
        private void ButtonConfig_Click(object sender, RoutedEventArgs e)
        {
            LabelDefineConfigWindow win = new LabelDefineConfigWindow();
            win.Owner = Window.GetWindow(this);
            win.WindowState = this.WindowState;
            win.ShowDialog();
        }

        // Settingボタンクリック：
        private void ButtonSetting_Click(object sender, RoutedEventArgs e)
        {
            SettingDialog win = new SettingDialog();
            win.Owner = Window.GetWindow(this);
            win.WindowState = this.WindowState;
            win.ShowDialog();
            // The first ShowTable call reloads the table; a second reload runs only when that call
            // returned true.
            if (this.vm.ShowTable(forceReload:true) && this.DataGrid != null)
                this.vm.ShowTable(forceReload:true);
        }

        // Replicateボタンクリック：
        private void ButtonReplicate_Click(object sender, RoutedEventArgs e)
        {
            // Replication takes only checked rows. It needs exactly one source region, not AU(S),
            // and that region must differ from the replication target chosen in the view model.
            List<string> selIds = new List<string>();
            List<string> selRegions = new List<string>();
            List<string> selFiles = new List<string>();
            for (int i = 0; i < this.DataGrid.Items.Count; i++)
            {
                string id = "";
                string region = "";
                // id stays empty unless GetSelectedFilePath got to the end of its checks
                // (generated, visible, named, checked row) and column 9 held a value; those rows
                // are skipped.
                string file = GetSelectedFilePath(i, ref id, ref region, checkedOnly: true);
                if (!String.IsNullOrEmpty(id))
                {
                    // A file whose path resolves to AuSimp gets the AuSimp region string, so the
                    // check below can find it even if column 3 shows something else.
                    if (FileIO.GetLocaleIdentFromPathString(file) == LocaleIdent.AuSimp)
                        region = FileIO.GetRegionFromLocaleIdent(LocaleIdent.AuSimp, false);
                    // selIds and selFiles are added together, so index i in both lists refers to
                    // the same row; selRegions keeps each region once.
                    selIds.Add(id);
                    selFiles.Add(file);
                    if (!selRegions.Contains(region))
                        selRegions.Add(region);
                }
            }
            // The checks run in order, and the first failure sets the message that is shown:
            // nothing selected, AU(S) present, more than one region, or the source region equal to
            // the target.
            string msg = "";
            if (selIds.Count == 0)
                msg = "Not selected.";
            if (String.IsNullOrEmpty(msg) && selRegions.Contains(FileIO.GetRegionFromLocaleIdent(LocaleIdent.AuSimp, false)))
                msg = "AU(S) selected.";
            if (String.IsNullOrEmpty(msg) && selRegions.Count != 1)
                msg = "Multiple region selected.";
            if (String.IsNullOrEmpty(msg) && selRegions[0] == vm.GetSelectedReplication())
                msg = "Same replication region.";
            var win = new MessageBoxEx();
            if (!String.IsNullOrEmpty(msg))
            {
                win.TextBlock.Inlines.Add(msg);
                win.Owner = Window.GetWindow(this);
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.Button = MessageBoxButton.OK;
                win.Image = MessageBoxImage.Error;
                win.Result = MessageBoxResult.OK;
                win.ShowDialog();
                return;
            }
            // The dialog object is reused for the confirmation, and its Result is preset to No.
            win.TextBlock.Inlines.Add("Repliate the selected data. Proceed?");
            win.Owner = Window.GetWindow(this);
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.Button = MessageBoxButton.OKCancel;
            win.Image = MessageBoxImage.Question;
            win.Result = MessageBoxResult.No;
            win.ShowDialog();
            MessageBoxResult result = win.Result;
            if (result == MessageBoxResult.OK)
            {
                // データ挿入/更新
                try
                {
                    // Each checked file is inserted under the replication target region, keeping
                    // its file name and ident. The protocol is parsed back out of the file path.
                    for (int i = 0; i < selFiles.Count; i++)
                    {
                        string file = selFiles[i];
                        string name = Path.GetFileNameWithoutExtension(file);
                        string protocol = selIds[i];
                        string locale = "";
                        string protocolPath = FileIO.GetProtocolFromPathString(file, ref locale);
                        string targetFullOrSimp = "";
                        string repli = vm.GetSelectedReplication();
                        // When the target is "AU" the full/simple flag is set to "F"; for any
                        // other target it stays empty.
                        if (repli == "AU")
                            targetFullOrSimp = "F";
                        vm.InsertNewData(protocolPath, repli, name, targetFullOrSimp, protocol, true, true);
                    }
                }
                catch (Exception)
                {
                    // The rows before the failing one stay replicated.
                    new MessageBoxEx() { TextBlock = { Inlines = { "Replication failed. Some of the selected data was not replicated." } }, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner, Button = MessageBoxButton.OK, Image = MessageBoxImage.Error, Result = MessageBoxResult.OK }.ShowDialog();
                }
                // The table is reloaded after the loop even when it stopped early.
                if (this.vm.ShowTable(forceReload:true) && this.DataGrid != null)
                    this.vm.ShowTable(forceReload:true);
            }
        }

        /// <summary>
        /// Resolves a grid row to its label-define file in the conversion folder. row -1 means the
        /// selected row. The result is null for no selection, an ungenerated row, an empty name, or
        /// (with checkedOnly) an unchecked row, and "" for a hidden row. ident and region are
        /// written only when a path is returned.
        /// </summary>
        public string GetSelectedFilePath(int row, ref string ident, ref string region, bool checkedOnly = false, bool lddFile = false)
        {
            if (row == -1)
                row = this.DataGrid.SelectedIndex;
            if (row < 0)
                return null;

            string workingProtocol = vm.GetSelectedProtocol();
            string workingLocale = vm.GetSelectedLocale();
            string workingName = "";
            string workingFullOrSimple = "";

            // Rows that are not generated, such as ones virtualized away, give null even though
            // they exist in Items.
            DataGridRow r = this.DataGrid.ItemContainerGenerator.ContainerFromIndex(row) as DataGridRow;
            if (r == null)
                return null;
            // A hidden row returns an empty string instead of null; callers that test with
            // IsNullOrEmpty treat both the same.
            if (r.Visibility != Visibility.Visible)
                return "";

            workingProtocol = ((TextBlock)this.DataGrid.Columns[2].GetCellContent(r)).Text;
            workingLocale = ((TextBlock)this.DataGrid.Columns[3].GetCellContent(r)).Text;
            if (this.DataGrid.Columns[5].GetCellContent(r).GetType() == typeof(TextBox))
                workingName = ((TextBox)this.DataGrid.Columns[5].GetCellContent(r)).Text;
            else
                workingName = ((TextBlock)this.DataGrid.Columns[5].GetCellContent(r)).Text;
            workingFullOrSimple = ((TextBlock)this.DataGrid.Columns[4].GetCellContent(r)).Text;
            // IsChecked can be null for a three-state box; only an explicit false is filtered out
            // by checkedOnly.
            bool? isChecked = ((CheckBox)this.DataGrid.Columns[1].GetCellContent(r)).IsChecked;

            // The && binds tighter than ||, so an empty name is rejected whatever checkedOnly is,
            // and the check state matters only when checkedOnly is true.
            if (String.IsNullOrEmpty(workingName) || checkedOnly && isChecked == false)
                return null;

            // The flag wins over the locale: any flag starting with "F" forces AuFull and any
            // starting with "S" forces AuSimp, whatever the locale column says.
            LocaleIdent localeIdent = FileIO.GetLocaleIdentFromLocString(workingLocale, workingFullOrSimple);
            // AUFull対策
            if (workingFullOrSimple.StartsWith("F"))
                localeIdent = LocaleIdent.AuFull;
            // AUSimp対策
            else if (workingFullOrSimple.StartsWith("S"))
                localeIdent = LocaleIdent.AuSimp;
            // The folder comes from FileIO for the resolved locale, protocol and locale string,
            // and the raw name is appended. For example, name "abc" with lddFile false gives
            // "<folder>\abc.txt", and with lddFile true "<folder>\abc.ldd".
            string targetFilePath = FileIO.GetInstance().GetConvFolderForLabelEditor(localeIdent, workingProtocol, FileIO.GetLocStringFromLocaleIdent(localeIdent)) + "\\" + workingName;

            // These out values are read from the same row, and only once all the early returns
            // have been passed.
            ident = ((TextBlock)this.DataGrid.Columns[9].GetCellContent(r)).Text;
            region = ((TextBlock)this.DataGrid.Columns[3].GetCellContent(r)).Text;
            return targetFilePath + (lddFile ? ".ldd" : ".txt");
        }

        /// <summary>
        /// Convenience overload for callers that need only the path; the ident and region are
        /// thrown away.
        /// </summary>
        public string GetSelectedFilePath(int row, bool checkedOnly = false, bool lddFile = false)
        {
            string ident = "";
            string region = "";
            return GetSelectedFilePath(row, ref ident, ref region, checkedOnly, lddFile);
        }

        // キープレスイベントハンドラ
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Function-key shortcuts: F1 Add, F2 Edit, F4 ZipAll, F5 ZipSel, F9 Delete, F12 Exit.
            // Each raises the button's Click only when that button is enabled. e.Handled is never
            // set, so the key keeps routing.
            switch (e.Key)
            {
                case Key.F1:
                    if (ButtonAdd.IsEnabled == false)
                        return;
                    this.ButtonAdd.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    break;
                case Key.F2:
                    if (ButtonEdit.IsEnabled == false)
                        return;
                    this.ButtonEdit.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    break;
                case Key.F4:
                    if (ButtonZipAll.IsEnabled == false)
                        return;
                    this.ButtonZipAll.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    break;
                case Key.F5:
                    if (ButtonZipSel.IsEnabled == false)
                        return;
                    this.ButtonZipSel.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    break;
                case Key.F9:
                    if (ButtonDelete.IsEnabled == false)
                        return;
                    this.ButtonDelete.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    break;
                case Key.F12:
                    // Written as a positive test rather than an early return, but with the same
                    // effect as the other cases.
                    if (ButtonExit.IsEnabled)
                        this.ButtonExit.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    break;
            }
            return;
        }

        // マウスイベント
        private void DataGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        // DataGrid編集完了
        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Consumes one pending guard and leaves everything else unchanged. The buttons stay
            // disabled, and the still-active outer call re-enables them later.
            if (cellEditCanceled)
            {
                cellEditCanceled = false;
                return;
            }
            DataGrid grid = sender as DataGrid;
            int row = e.Row.GetIndex();
            int col = e.Column.DisplayIndex;
            // Only the name column (display index 5) is validated and saved here; edits in any
            // other column just fall through to re-enabling the buttons.
            if (col == 5)
            {
                // Disallowed characters are stripped by FileIO.RemoveNgChar and the result is
                // trimmed; the cleaned text is written back into the editor. For example, "  name
                // " becomes "name".
                string txtOrg = (string)e.EditingElement.GetValue(TextBox.TextProperty);
                string txt = FileIO.RemoveNgChar(txtOrg).Trim();
                if (txtOrg != txt)
                    e.EditingElement.SetValue(TextBox.TextProperty, txt);
                // The name to compare against is read from the next column (index 6), and it is
                // also the value restored when the change is refused.
                string orgName = (string)DataGridViewHelper.GetValue(grid, row, col + 1);
                if (orgName != txt)
                {
                    string protocol = (string)DataGridViewHelper.GetValue(grid, row, 2);
                    string region = (string)DataGridViewHelper.GetValue(grid, row, 3);
                    string fullOrSimp = (string)DataGridViewHelper.GetValue(grid, row, 4);
                    LabelDefineNamesDB db = new LabelDefineNamesDB();
                    // If a record with the same protocol, region, flag and new name exists, the
                    // edit is quietly put back to the old name without any message.
                    var record = db.SelectByProtocol(protocol, region, txt, fullOrSimp);
                    if (record != null && record.Rows.Count > 0)
                        e.EditingElement.SetValue(TextBox.TextProperty, orgName);
                    else
                    {
                        // Set while the modal confirmation is open, so that any CellEditEnding
                        // arriving in that time is skipped; it is cleared again right after the
                        // dialog closes.
                        cellEditCanceled = true;
                        var win = new MessageBoxEx() { TextBlock = { Inlines = { "Are you sure you want to change the file name?" } }, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner, Button = MessageBoxButton.YesNo, Image = MessageBoxImage.Question, Result = MessageBoxResult.No };
                        win.ShowDialog();
                        MessageBoxResult result = win.Result;
                        cellEditCanceled = false;
                        // Any result other than Yes restores the old name with SetCurrentValue, so
                        // the editor's bindings are kept.
                        if (result != MessageBoxResult.Yes)
                            e.EditingElement.SetCurrentValue(TextBox.TextProperty, orgName);
                        else
                        {
                            // The path is worked out before the data table changes, from the
                            // selected row, whose name cell still holds the editing TextBox.
                            string selectedPath = GetSelectedFilePath(-1);
                            try
                            {
                                DataRowView rv = DataGridViewHelper.GetRow(grid, row).Item as DataRowView;
                                // The new name is written straight into the underlying DataRow
                                // through the view model. Any exception is swallowed, and the
                                // reload below then shows whatever was stored.
                                vm.UpdateDataTableValue(rv.Row, col, txt);
                                lastSelectedName = Path.GetFileNameWithoutExtension(selectedPath);
                            }
                            catch (Exception)
                            {
                                // Do nothing.
                            }
                            if (this.vm.ShowTable(forceReload:true) && this.DataGrid != null)
                                this.vm.ShowTable(forceReload:true);
                            DataGridViewHelper.SelectCell(this.DataGrid, row, 0, false);
                            // The grid's own commit is cancelled because the value was already
                            // saved through the view model and the table reloaded.
                            e.Cancel = true;
                        }
                    }
                }
            }
            // Every path through the handler except the guarded early return clears the cursor and
            // turns both button groups back on, undoing DataGrid_BeginningEdit.
            Mouse.OverrideCursor = null;
            this.ButtonsUpper.IsEnabled = true;
            this.ButtonsLower.IsEnabled = true;
        }

        // セル編集開始
        private void DataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Both button groups stay disabled for as long as a cell is being edited;
            // DataGrid_CellEditEnding turns them back on.
            this.ButtonsUpper.IsEnabled = false;
            this.ButtonsLower.IsEnabled = false;
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }
        // Selectionイベント
        private void ComboBoxSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null check skips the reload whenever the grid field is not yet set.
            if (this.DataGrid != null)
                this.vm.ShowTable(forceReload:true);
        }

        /// <summary>
        /// Selects the first generated row whose underlying DataRow matches all four key columns
        /// exactly. Rows without a generated container are skipped even if their data would match.
        /// </summary>
        private void DataGrid_SelectRow(string protocol, string locale, string fullOrSimp, string name)
        {
            DataGrid grid = this.DataGrid;
            for (int i = 0; i < grid.Items.Count; i++)
            {
                DataRowView v = grid.Items[i] as DataRowView;
                DataGridRow t = DataGridViewHelper.GetRow(grid, i);
                if (t != null)
                {
                    string t_protocol = (string)v.Row["_Protocol"];
                    string t_locale = (string)v.Row["_Locale"];
                    string t_fullOrSimp = (string)v.Row["_FullOrSimple"];
                    string t_name = (string)v.Row["_LabelDefineName"];
                    if (t_protocol == protocol && t_locale == locale && t_fullOrSimp == fullOrSimp && t_name == name)
                    {
                        DataGridViewHelper.SelectCell(this.DataGrid, i, 0, false);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds six zip packages in a user-chosen folder. Rows are chosen by the check box unless
        /// all is true. The ldd files are regenerated, each conversion folder's files are gathered,
        /// and each list is packed into its own zip. Any zip that could not be fully written is
        /// reported.
        /// </summary>
        private void Zipping(bool all)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            List<string> selectedList = new List<string>();
            List<string> selectedListAuFull = new List<string>();
            List<string> selectedListAuSimp = new List<string>();
            List<string> selectedListApp = new List<string>();
            List<string> selectedListAppAuFull = new List<string>();
            List<string> selectedListAppAuSimp = new List<string>();
            List<string> idList = new List<string>();
            List<string> fileList = new List<string>();
            // As in Replicate, only rows whose ident was returned go into the lists, and idList
            // and fileList stay index-aligned.
            for (int i = 0; i < this.DataGrid.Items.Count; i++)
            {
                string targetId = "";
                string targetRegion = "";
                string targetFile = GetSelectedFilePath(i, ref targetId, ref targetRegion, checkedOnly: !all);
                if (!String.IsNullOrEmpty(targetId))
                {
                    idList.Add(targetId);
                    fileList.Add(targetFile);
                }
            }
            // With nothing to package the cursor is cleared and no dialog is shown.
            if (idList.Count == 0)
            {
                Mouse.OverrideCursor = null;
                return;
            }
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.Description = "Please select the destination folder.";
            dlg.Description += Environment.NewLine + "Dchecker3_LabelDefines.zip file will be created.";
            // The folder dialog starts on the user's desktop.
            dlg.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string applicationName = "Dchecker3_LabelDefines";
                FileIO.GetInstance();
                string targetFile = dlg.SelectedPath + "\\" + applicationName + ".zip";
                // Each package name is the base name plus the FileIO suffix for its locale, giving
                // six targets in the chosen folder.
                string targetFileAuFull = dlg.SelectedPath + "\\" + applicationName + FileIO.GetAdditionalStringForLabelEditor(LocaleIdent.AuFull) + ".zip";
                string targetFileAuSimp = dlg.SelectedPath + "\\" + applicationName + FileIO.GetAdditionalStringForLabelEditor(LocaleIdent.AuSimp) + ".zip";
                string targetFileApp = dlg.SelectedPath + "\\" + applicationName + FileIO.GetAdditionalStringForLabelEditor(LocaleIdent.EnShort) + ".zip";
                string targetFileAppAuFull = dlg.SelectedPath + "\\" + applicationName + FileIO.GetAdditionalStringForLabelEditor(LocaleIdent.AuFullShort) + ".zip";
                string targetFileAppAuSimp = dlg.SelectedPath + "\\" + applicationName + FileIO.GetAdditionalStringForLabelEditor(LocaleIdent.AuSimpShort) + ".zip";
                // One confirmation covers all six files; declining cancels the whole operation
                // before anything is generated.
                if (System.IO.File.Exists(targetFile)
                    || System.IO.File.Exists(targetFileAuFull)
                    || System.IO.File.Exists(targetFileAuSimp)
                    || System.IO.File.Exists(targetFileApp)
                    || System.IO.File.Exists(targetFileAppAuFull)
                    || System.IO.File.Exists(targetFileAppAuSimp))
                {
                    var win = new MessageBoxEx() { TextBlock = { Inlines = { "Target file already exists. Are you sure you want to overwrite it?" } }, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner, Button = MessageBoxButton.OKCancel, Image = MessageBoxImage.Question, Result = MessageBoxResult.No };
                    win.ShowDialog();
                    if (win.Result != MessageBoxResult.OK)
                    {
                        Mouse.OverrideCursor = null;
                        return;
                    }
                }
                // ProgressBarWindow is modal; it cleans the folder and then generates the ldd
                // files for the chosen ids, and both steps finish before the file lists are built.
                new ProgressBarWindow("Generating Files ...", () =>
                {
                    // 一旦空フォルダにしておく
                    vm.CleaningFolder();
                    // ldd ファイル作成
                    vm.GenerateLddFiles(idList, fileList);
                }) { Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
                // The package lists come from scanning the conversion folders after generation,
                // not from fileList itself.
                var fileLists = GetFileList(all);
                selectedList = fileLists["All"];
                selectedListAuFull = fileLists["AuFull"];
                selectedListAuSimp = fileLists["AuSimp"];
                selectedListApp = fileLists["App"];
                selectedListAppAuFull = fileLists["AppAuFull"];
                selectedListAppAuSimp = fileLists["AppAuSimp"];

                // The wait cursor is set again here, which also flags the table for a reload on a
                // later layout pass.
                Mouse.OverrideCursor = Cursors.Wait;

                DataConvModel conv1 = new DataConvModel(new SamplingInfo(""));
                // Packages that failed or lack a file; the worker fills this, and it is shown once
                // the worker ends.
                HashSet<string> failed = new HashSet<string>();

                // Each package is built the same way: copy its files into an empty temp tree,
                // compress the tree's Storage folder into that package's zip, then delete the temp
                // tree.
                new ProgressBarWindow("Zipping Files ...", () =>
                {
                    // 一時ファイル置き場
                    List<List<string>> targets = new List<List<string>>()
                            {
                                selectedList,
                                selectedListAuFull,
                                selectedListAuSimp,
                                selectedListApp,
                                selectedListAppAuFull,
                                selectedListAppAuSimp,
                            };
                    // zipTargetFiles is indexed in parallel with targets, so list i always goes to
                    // zip i.
                    string[] zipTargetFiles = new string[]
                            {
                                targetFile,
                                targetFileAuFull,
                                targetFileAuSimp,
                                targetFileApp,
                                targetFileAppAuFull,
                                targetFileAppAuSimp,
                            };
                    // The temp folder sits under the process's current directory, and any existing
                    // one is removed first so old files cannot leak into a package.
                    string tempDir = Directory.GetCurrentDirectory() + "\\~temp";
                    if (Directory.Exists(tempDir))
                        Directory.Delete(tempDir, recursive:true);
                    Directory.CreateDirectory(tempDir);
                    for (int i = 0; i < targets.Count; i++)
                    {
                        List<string> selList = targets[i];
                        try
                        {
                            foreach (string fullpath in selList)
                            {
                                // The last two folders of the source path are kept. For example,
                                // "...\Conv\EN\P1\a.ldd" is copied to
                                // "~temp\Storage\DataModule\Conv\EN\P1\a.ldd". A path with fewer
                                // than three segments would throw and mark the package as failed.
                                string[] folders = fullpath.Split(Path.DirectorySeparatorChar);
                                string tempSubDir = tempDir + "\\Storage\\DataModule\\Conv\\" + folders[folders.Length - 3] + "\\" + folders[folders.Length - 2];
                                string name = Path.GetFileName(fullpath);
                                if (!Directory.Exists(tempSubDir))
                                    Directory.CreateDirectory(tempSubDir);
                                try
                                {
                                    // A missing file or a failed copy leaves that file out of the
                                    // package; the other files still go in, and a failed copy is
                                    // reported.
                                    if (File.Exists(fullpath))
                                        File.Copy(fullpath, tempSubDir + "\\" + name);
                                }
                                catch (Exception)
                                {
                                    // failed is a set, so a package with several bad copies is
                                    // listed only once.
                                    failed.Add(zipTargetFiles[i]);
                                }
                            }
                            // Only the Storage subtree is compressed, so the paths inside the zip
                            // start at DataModule.
                            FileIO.Compress(tempDir + "\\Storage", zipTargetFiles[i], this, "Dchecker3_resources", null);
                        }
                        catch (Exception)
                        {
                            failed.Add(zipTargetFiles[i]);
                        }
                        finally
                        {
                            // The temp tree is deleted after every package, successful or not, so
                            // the next package starts empty.
                            if (Directory.Exists(tempDir))
                                Directory.Delete(tempDir, recursive: true);
                        }
                    }
                }) { Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
                // The report runs after the modal worker window closes, once failed is complete,
                // and lists each affected zip on its own line.
                if (failed.Count > 0)
                    new MessageBoxEx() { TextBlock = { Inlines = { "The zip file could not be written completely." + Environment.NewLine + String.Join(Environment.NewLine, failed) } }, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner, Button = MessageBoxButton.OK, Image = MessageBoxImage.Error, Result = MessageBoxResult.OK }.ShowDialog();
            }
            Mouse.OverrideCursor = null;
            return;
        }

        /// <summary>
        /// Collects every file under each conversion folder, searching subfolders as well. The
        /// three full locales (En, AuFull, AuSimp) contribute .ldd files and the three short ones
        /// contribute .txt files. A missing folder gives an empty list, and the all flag is not
        /// used for filtering.
        /// </summary>
        private Dictionary<string, List<string>> GetFileList(bool all)
        {
            List<string> selectedList = new List<string>();
            List<string> selectedListAuFull = new List<string>();
            List<string> selectedListAuSimp = new List<string>();
            List<string> selectedListApp = new List<string>();
            List<string> selectedListAppAuFull = new List<string>();
            List<string> selectedListAppAuSimp = new List<string>();
            // 出力対象ファイルなどを決めておく
            string EnFilesPath = FileIO.GetInstance().GetConvFolderForLabelEditor(LocaleIdent.En, null, null);
            if (System.IO.Directory.Exists(EnFilesPath))
            {
                string[] all_files = Directory.GetFiles(EnFilesPath, "*.ldd", SearchOption.AllDirectories);
                selectedList.AddRange(all_files);
            }
            string AuFullFilesPath = FileIO.GetInstance().GetConvFolderForLabelEditor(LocaleIdent.AuFull, null, null);
            if (System.IO.Directory.Exists(AuFullFilesPath))
            {
                string[] all_files = Directory.GetFiles(AuFullFilesPath, "*.ldd", SearchOption.AllDirectories);
                selectedListAuFull.AddRange(all_files);
            }
            string AuSimpFilesPath = FileIO.GetInstance().GetConvFolderForLabelEditor(LocaleIdent.AuSimp, null, null);
            if (System.IO.Directory.Exists(AuSimpFilesPath))
            {
                string[] all_files = Directory.GetFiles(AuSimpFilesPath, "*.ldd", SearchOption.AllDirectories);
                selectedListAuSimp.AddRange(all_files);
            }
            string AppFilesPath = FileIO.GetInstance().GetConvFolderForLabelEditor(LocaleIdent.EnShort, null, null);
            if (System.IO.Directory.Exists(AppFilesPath))
            {
                string[] all_files = Directory.GetFiles(AppFilesPath, "*.txt", SearchOption.AllDirectories);
                selectedListApp.AddRange(all_files);
            }
            string AppAuFullFilesPath = FileIO.GetInstance().GetConvFolderForLabelEditor(LocaleIdent.AuFullShort, null, null);
            if (System.IO.Directory.Exists(AppAuFullFilesPath))
            {
                string[] all_files = Directory.GetFiles(AppAuFullFilesPath, "*.txt", SearchOption.AllDirectories);
                selectedListAppAuFull.AddRange(all_files);
            }
            string AppAuSimpFilesPath = FileIO.GetInstance().GetConvFolderForLabelEditor(LocaleIdent.AuSimpShort, null, null);
            if (System.IO.Directory.Exists(AppAuSimpFilesPath))
            {
                string[] all_files = Directory.GetFiles(AppAuSimpFilesPath, "*.txt", SearchOption.AllDirectories);
                selectedListAppAuSimp.AddRange(all_files);
            }
            // These keys are the ones Zipping reads, and each maps to one of the six zip targets.
            return new Dictionary<string, List<string>>()
            {
                { "All", selectedList },
                { "AuFull", selectedListAuFull },
                { "AuSimp", selectedListAuSimp },
                { "App", selectedListApp },
                { "AppAuFull", selectedListAppAuFull },
                { "AppAuSimp", selectedListAppAuSimp },
            };
        }

        /// <summary>
        /// LayoutUpdated fires often, so the reload runs only when an action has left the wait
        /// cursor set. The cursor is cleared every time, so the layout pass caused by ShowTable
        /// does not reload again.
        /// </summary>
        private void DataGrid_LayoutUpdated(object sender, EventArgs e)
        {
            if (System.Windows.Input.Mouse.OverrideCursor != null)
                vm.ShowTable(forceReload:true);
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// The grid's built-in sort is suppressed through e.Handled. The view model sorts the data
        /// table by the column's display position instead, and the wait cursor makes the next
        /// layout pass reload the table.
        /// </summary>
        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            vm.SortDataTable(e.Column.DisplayIndex);
            e.Handled = true;
        }
    }
}
