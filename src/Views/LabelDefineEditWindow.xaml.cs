/*
 * Code-behind for a WPF window that edits a table of label definitions in a DataGrid bound to
 * vm.DataTable.DefaultView. Grid rows are turned into LabelDefine objects by reading cells by
 * column position (0 to 18), and the clipboard text uses the same order. Typing, right-click
 * toggles, popup picks, paste, insert and delete all pass these objects to the view model. The
 * grid is then rebuilt by clearing ItemsSource, calling vm.ShowTable(false) and rebinding. A
 * right-click records (column, row) pairs in selectedRowColumn and opens a pick-list popup;
 * choosing an item applies its value to every recorded row, and most other input clears the list
 * and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Dchecker.Models;
using Dchecker.ViewModels;
using Dchecker.Properties;
using Livet;
using Livet.Commands;
using System.Text;
using System.Data;
using System.Windows.Media;
using System.ComponentModel;

namespace Dchecker.Views
{
    /// <summary>
    /// LabelDefineEditWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class LabelDefineEditWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised only by the CopiedLines setter, so bindings in the window can show how many rows
        /// the last Copy captured.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private int _CopiedLines;
        /// <summary>
        /// Setter returns early when the value is unchanged, so the event is raised only on a real
        /// change.
        /// </summary>
        public int CopiedLines
        {
            get { return _CopiedLines; }
            set
            {
                if (_CopiedLines == value)
                    return;
                _CopiedLines = value;
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs("CopiedLines"));
            }
        }

        /// <summary>
        /// Taken from the DataContext in the constructor; every handler below relies on it being
        /// set.
        /// </summary>
        private LabelDefineEditWindowViewModel vm;
        /// <summary>
        /// Snapshot filled by the Copy button and consumed by Insert; it keeps its contents across
        /// inserts until the next Copy clears it.
        /// </summary>
        private List<LabelDefine> copiedLabelDefines = new List<LabelDefine>();
        /// <summary>
        /// Rebuilt on each Delete click from the selected rows before being handed to
        /// vm.RemoveLabelDefine.
        /// </summary>
        private List<LabelDefine> deletedLabelDefines = new List<LabelDefine>();
        /// <summary>
        /// Pairs of (column display index, row view) recorded by a right-click.
        /// ItemSelector_MouseLeftButtonUp applies the picked popup value to each pair; when the
        /// list is empty, a pick is treated as a row number to jump to instead.
        /// </summary>
        private List<KeyValuePair<int, DataRowView>> selectedRowColumn = new List<KeyValuePair<int, DataRowView>>();

        public LabelDefineEditWindow()
        {
            InitializeComponent();
            // The view model comes from the DataContext already set when InitializeComponent
            // returns; the as-cast yields null if it has another type.
            vm = this.DataContext as LabelDefineEditWindowViewModel;
            // Initialize is deferred until the window has rendered for the first time, while
            // column setup below runs at once.
            ContentRendered += (sender, e) => vm.Initialize();
            // Columns are built from vm.ColumnDefs, so the positional indexes used throughout this
            // class (0 = Index, 8 = LabelStr, 18 = LabelId, and so on) follow that definition
            // list.
            DataGridViewHelper.SetupColumns(ref DataGrid, vm.ColumnDefs);
            // Freezing one column keeps the Index column visible during horizontal scrolling.
            DataGrid.FrozenColumnCount = 1;
            // Column 9 holds IsDispGraph; its cells get their element style from the
            // ShowChartElementStyle resource through a one-way binding.
            DataGridColumn col = DataGrid.Columns[9];
            Binding binding = new Binding()
            {
                Source = this.FindResource("ShowChartElementStyle"),
                Mode = BindingMode.OneWay,
            };
            BindingOperations.SetBinding(col as DataGridTextColumn, DataGridTextColumn.ElementStyleProperty, binding);
            // Starts with the first cell of the first row selected.
            DataGridViewHelper.SelectCell(DataGrid, 0, 0, false);
        }

        /// <summary>
        /// Builds the window title and loads the table. With WorkingIdent set, the result reads
        /// like "&lt;title&gt; - Protocol=P Region=AU(Full) File name=N". Without it, the file path
        /// is appended in brackets.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(vm.WorkingIdent))
            {
                Title = Title + " - Protocol=" + vm.WorkingProtocol;
                Title = Title + " Region=";
                // A WorkingFullSimple value starting with "F" shows AU(Full), any other non-empty
                // value shows AU(Simple), and an empty one falls back to WorkingRegion.
                if (!String.IsNullOrEmpty(vm.WorkingFullSimple))
                    Title = Title + (vm.WorkingFullSimple.StartsWith("F") ? "AU(Full)" : ("AU(Simple)"));
                else
                    Title = Title + vm.WorkingRegion;
                Title = Title + " File name=" + vm.WorkingLabelDefineName;
            }
            else
            {
                Title = Title + " [" + vm.WorkingFilePath + "]";
            }

            // ItemsSource is cleared before ShowTable(true) and rebound afterwards, the same
            // detach and rebind pattern used after every change in this class.
            DataGrid.ItemsSource = null;
            vm.ShowTable(true);
            if (vm.DataTable != null)
                DataGrid.ItemsSource = vm.DataTable.DefaultView;
            // The popup's ItemSelector list takes its items from vm.ViewSource.
            if (vm.ViewSource != null)
                ItemSelector.DataContext = vm.ViewSource;
        }

        /// <summary>
        /// Reads grid rows into LabelDefine objects. A null drv reads every row; otherwise only
        /// that row. When index names a column (0 to 17), obj replaces that column's cell value, so
        /// an edit not yet committed to the row can be included; the default -1 replaces nothing.
        /// For column 8, labelId also sets LabelId.
        /// </summary>
        private List<LabelDefine> convertDataGridViewToLabelDefine(DataRowView drv, int index = -1, object obj = null, object labelId = null)
        {
            List<LabelDefine> ldefs = new List<LabelDefine>();
            DataGrid dg = DataGrid;
            int first = 0;
            // For the whole-grid case the range is 0 .. Items.Count - 1; with 5 items that is rows
            // 0 to 4.
            int last = dg.Items.Count - 1;

            if (drv != null)
            {
                // The row's position in the DataTable is used as the grid row index for
                // DataGridViewHelper.GetValue.
                first = drv.Row.Table.Rows.IndexOf(drv.Row);
                last = first;
            }
            for (int i = first; i <= last; i++)
            {
                // Rows whose Index cell is DBNull produce no LabelDefine, so the returned list can
                // be empty or shorter than the range.
                if (DataGridViewHelper.GetValue(dg, i, 0) == DBNull.Value)
                    continue;
                LabelDefine ld = new LabelDefine("");
                int.TryParse((string)DataGridViewHelper.GetValue(dg, i, 0), out ld.Index);
                // Each field is read from its cell and then overwritten by obj when index names
                // that column; a failed int.TryParse leaves 0 in the field.
                if (index == 0) int.TryParse((string)obj, out ld.Index);
                ld.DataId = (string)DataGridViewHelper.GetValue(dg, i, 2);
                if (index == 2) ld.DataId = (string)obj;
                int.TryParse((string)DataGridViewHelper.GetValue(dg, i, 3), out ld.Offset);
                if (index == 3) int.TryParse((string)obj, out ld.Offset);
                int.TryParse((string)DataGridViewHelper.GetValue(dg, i, 4), out ld.Bytes);
                if (index == 4) int.TryParse((string)obj, out ld.Bytes);
                int.TryParse((string)DataGridViewHelper.GetValue(dg, i, 5), out ld.ConvId);
                if (index == 5) int.TryParse((string)obj, out ld.ConvId);
                ld.FormatStr = (string)DataGridViewHelper.GetValue(dg, i, 6);
                if (index == 6) ld.FormatStr = (string)obj;
                ld.DataKind = (string)DataGridViewHelper.GetValue(dg, i, 10);
                if (index == 10) ld.DataKind = (string)obj;
                bool.TryParse((string)DataGridViewHelper.GetValue(dg, i, 1), out ld.Enabled);
                if (index == 1) bool.TryParse((string)obj, out ld.Enabled);
                bool.TryParse((string)DataGridViewHelper.GetValue(dg, i, 7), out ld.IsDisplay);
                if (index == 7) bool.TryParse((string)obj, out ld.IsDisplay);
                // IsDispLog and IsGraphLog are not read from the grid and are always set to false
                // and -1.
                ld.IsDispLog = false;
                ld.LabelStr = (string)DataGridViewHelper.GetValue(dg, i, 8);
                // A popup pick on the label column (8) carries the label text in obj and the
                // chosen item's id in labelId; an empty labelId leaves LabelId at the default from
                // the LabelDefine constructor.
                if (index == 8)
                {
                    ld.LabelStr = (string)obj;
                    if (!String.IsNullOrEmpty((string)labelId)) int.TryParse((string)labelId, out ld.LabelId);
                }
                int.TryParse((string)DataGridViewHelper.GetValue(dg, i, 9), out ld.IsDispGraph);
                if (index == 9) int.TryParse((string)obj, out ld.IsDispGraph);
                ld.IsGraphLog = -1;
                int.TryParse((string)DataGridViewHelper.GetValue(dg, i, 11), out ld.YAxis);
                if (index == 11) int.TryParse((string)obj, out ld.YAxis);
                int.TryParse((string)DataGridViewHelper.GetValue(dg, i, 12), out ld.IndoorUnitAdr);
                if (index == 12) int.TryParse((string)obj, out ld.IndoorUnitAdr);
                int.TryParse((string)DataGridViewHelper.GetValue(dg, i, 13), out ld.BitPos);
                if (index == 13) int.TryParse((string)obj, out ld.BitPos);
                int.TryParse((string)DataGridViewHelper.GetValue(dg, i, 14), out ld.Group);
                if (index == 14) int.TryParse((string)obj, out ld.Group);
                int.TryParse((string)DataGridViewHelper.GetValue(dg, i, 15), out ld.DataType);
                if (index == 15) int.TryParse((string)obj, out ld.DataType);
                int.TryParse((string)DataGridViewHelper.GetValue(dg, i, 16), out ld.MobFld1);
                if (index == 16) int.TryParse((string)obj, out ld.MobFld1);
                int.TryParse((string)DataGridViewHelper.GetValue(dg, i, 17), out ld.DiagType);
                if (index == 17) int.TryParse((string)obj, out ld.DiagType);
                // Column 18 is skipped when the label column is being overridden, so the LabelId
                // taken from labelId is not replaced by the cell's old value.
                if (index != 8) int.TryParse((string)DataGridViewHelper.GetValue(dg, i, 18), out ld.LabelId);
                // OriginalLabelStr is set to the same text as LabelStr, including any overriding
                // label.
                ld.OriginalLabelStr = ld.LabelStr;
                ldefs.Add(ld);
            }
            return ldefs;
        }

        /// <summary>
        /// Builds one clipboard line: 19 tab-separated fields in grid column order, ending in CRLF.
        /// Index is padded to width 4, so 7 becomes "   7". setClipboardDataToLabelDefine reads the
        /// same order back.
        /// </summary>
        private string getClipboardDataFromLabelDefine(LabelDefine ld)
        {
            var sb = new StringBuilder();
            // Booleans are written with ToString, giving "True" or "False", the exact text the
            // parser compares against.
            sb.Append(ld.Index.ToString().PadLeft(4));
            sb.Append("\t" + ld.Enabled.ToString());
            sb.Append("\t" + ld.DataId);
            sb.Append("\t" + ld.Offset);
            sb.Append("\t" + ld.Bytes);
            sb.Append("\t" + ld.ConvId);
            sb.Append("\t" + ld.FormatStr);
            sb.Append("\t" + ld.IsDisplay.ToString());
            sb.Append("\t" + ld.LabelStr);
            sb.Append("\t" + ld.IsDispGraph);
            sb.Append("\t" + ld.DataKind);
            sb.Append("\t" + ld.YAxis);
            sb.Append("\t" + ld.IndoorUnitAdr);
            sb.Append("\t" + ld.BitPos);
            sb.Append("\t" + ld.Group);
            sb.Append("\t" + ld.DataType);
            sb.Append("\t" + ld.MobFld1);
            sb.Append("\t" + ld.DiagType);
            sb.Append("\t" + ld.LabelId);
            sb.Append("\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Parses one tab-separated line from getClipboardDataFromLabelDefine. Each field is set
        /// only if the line is long enough, so a short line leaves the remaining fields at the
        /// LabelDefine("") defaults. Index is parsed here, but pasteClipboard replaces it with the
        /// target row's Index.
        /// </summary>
        private LabelDefine setClipboardDataToLabelDefine(string data)
        {
            LabelDefine ld = new LabelDefine("");
            var elems = data.Split('\t');
            // int.TryParse accepts the leading spaces added by PadLeft, so "   7" parses to 7.
            if (elems.Count() > 0)
                int.TryParse(elems[0], out ld.Index);
            if (elems.Count() > 1)
                ld.Enabled = elems[1] == "True" ? true : false;
            if (elems.Count() > 2)
                ld.DataId = elems[2];
            if (elems.Count() > 3)
                int.TryParse(elems[3], out ld.Offset);
            if (elems.Count() > 4)
                int.TryParse(elems[4], out ld.Bytes);
            if (elems.Count() > 5)
                int.TryParse(elems[5], out ld.ConvId);
            if (elems.Count() > 6)
                ld.FormatStr = elems[6];
            if (elems.Count() > 7)
                ld.IsDisplay = elems[7] == "True" ? true : false;
            // As in convertDataGridViewToLabelDefine, IsDispLog and IsGraphLog get fixed values
            // rather than clipboard values.
            ld.IsDispLog = false;
            if (elems.Count() > 8)
                ld.LabelStr = elems[8];
            if (elems.Count() > 9)
                int.TryParse(elems[9], out ld.IsDispGraph);
            ld.IsGraphLog = -1;
            if (elems.Count() > 10)
                ld.DataKind = elems[10];
            if (elems.Count() > 11)
                int.TryParse(elems[11], out ld.YAxis);
            if (elems.Count() > 12)
                int.TryParse(elems[12], out ld.IndoorUnitAdr);
            if (elems.Count() > 13)
                int.TryParse(elems[13], out ld.BitPos);
            if (elems.Count() > 14)
                int.TryParse(elems[14], out ld.Group);
            if (elems.Count() > 15)
                int.TryParse(elems[15], out ld.DataType);
            if (elems.Count() > 16)
                int.TryParse(elems[16], out ld.MobFld1);
            if (elems.Count() > 17)
                int.TryParse(elems[17], out ld.DiagType);
            if (elems.Count() > 18)
                int.TryParse(elems[18], out ld.LabelId);
            ld.OriginalLabelStr = ld.LabelStr;
            return ld;
        }

        /// <summary>
        /// Runs the view model's check over all lines and shows OK or ERROR. On error, the
        /// pick-list popup opens at column 0 of the row numbered by the returned value.
        /// </summary>
        private void ButtonCheck_Click(object sender, RoutedEventArgs e)
        {
            popupList(DataGrid, 0, 0, false);
            // With the pair list cleared, a pick in the popup opened below moves the selection to
            // a row instead of editing cells.
            selectedRowColumn.Clear();

            // The result is used both as an error flag (> 0) and as a row index for placing the
            // popup; for example 12 anchors the popup at grid row 12.
            int err = vm.CheckAllLines();
            if (err > 0)
            {
                CheckResult.Foreground = Brushes.Red;
                CheckResult.Content = "ERROR";
                popupList(DataGrid, err, 0, true);
            }
            else
            {
                CheckResult.Foreground = Brushes.Green;
                CheckResult.Content = "OK";
            }
        }

        /// <summary>
        /// Does nothing when vm.LabelDefinesStack is empty; otherwise calls vm.UnDo and rebinds the
        /// grid.
        /// </summary>
        private void ButtonUnDo_Click(object sender, RoutedEventArgs e)
        {
            popupList(DataGrid, 0, 0, false);

            if (vm.LabelDefinesStack.Count > 0)
            {
                DataGrid.ItemsSource = null;
                vm.UnDo();
                vm.ShowTable(false);
                DataGrid.ItemsSource = vm.DataTable.DefaultView;
            }
        }

        /// <summary>
        /// Replaces the copy buffer with one LabelDefine per selected row that has an Index value,
        /// then publishes the count through CopiedLines.
        /// </summary>
        private void ButtonCopy_Click(object sender, RoutedEventArgs e)
        {
            popupList(DataGrid, 0, 0, false);
            copiedLabelDefines.Clear();
            foreach (DataRowView drv in DataGrid.SelectedItems)
            {
                List<LabelDefine> ldefs = convertDataGridViewToLabelDefine(drv);
                if (ldefs.Count > 0)
                    copiedLabelDefines.Add(ldefs[0]);
            }
            CopiedLines = copiedLabelDefines.Count;
        }

        /// <summary>
        /// Passes the copy buffer and the selected row index to vm.AddLabelDefine, then rebinds and
        /// reselects that row. Without a selection nothing happens.
        /// </summary>
        private void ButtonInsert_Click(object sender, RoutedEventArgs e)
        {
            popupList(DataGrid, 0, 0, false);

            int index = DataGrid.SelectedIndex;
            if (index < 0)
                return;

            // With nothing copied, a single LabelDefine("???") is added to the buffer, so one
            // placeholder row is inserted; it stays in the buffer for later inserts.
            if (copiedLabelDefines.Count == 0)
                copiedLabelDefines.Add(new LabelDefine("???"));

            if (copiedLabelDefines.Count > 0)
            {
                vm.AddLabelDefine(copiedLabelDefines, index);
                DataGrid.ItemsSource = null;
                vm.ShowTable(false);
                DataGrid.ItemsSource = vm.DataTable.DefaultView;
            }

            DataGridViewHelper.SelectCell(DataGrid, index, 0, false);
        }

        /// <summary>
        /// Collects the selected rows as LabelDefine objects and passes them to
        /// vm.RemoveLabelDefine. Afterwards the same row index is selected again, which now points
        /// at whatever row follows the removed ones.
        /// </summary>
        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            popupList(DataGrid, 0, 0, false);

            int index = DataGrid.SelectedIndex;
            if (index < 0)
                return;
            deletedLabelDefines.Clear();
            foreach (DataRowView drv in DataGrid.SelectedItems)
            {
                List<LabelDefine> ldefs = convertDataGridViewToLabelDefine(drv);
                if (ldefs.Count > 0)
                    deletedLabelDefines.Add(ldefs[0]);
            }

            if (deletedLabelDefines.Count > 0)
            {
                vm.RemoveLabelDefine(deletedLabelDefines);
                DataGrid.ItemsSource = null;
                vm.ShowTable(false);
                DataGrid.ItemsSource = vm.DataTable.DefaultView;
            }
            DataGridViewHelper.SelectCell(DataGrid, index, 0, false);
        }

        /// <summary>
        /// Only when vm.IsChangedLabelDefine reports a change: asks to save, and on Yes writes
        /// every grid row back through vm.UpdateLabelDefine, calls vm.SaveLabelDefine, rebinds and
        /// restores the selected row. A wait cursor is shown for the whole save.
        /// </summary>
        private void ButtonUpdate_Click(object sender, RoutedEventArgs e)
        {
            popupList(DataGrid, 0, 0, false);

            if (vm.IsChangedLabelDefine())
            {
                var messageBoxEx = new MessageBoxEx()
                {
                    TextBlock = { Inlines = { "Save changes?", } },
                    Owner = Window.GetWindow(this),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Button = MessageBoxButton.YesNo,
                    Image = MessageBoxImage.Question,
                    Result = MessageBoxResult.Yes,
                };
                messageBoxEx.ShowDialog();
                if (messageBoxEx.Result == MessageBoxResult.Yes)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    int index = DataGrid.SelectedIndex;
                    // Passing null reads the whole grid, so all rows with an Index value are
                    // written, not only edited ones.
                    foreach (LabelDefine ld in convertDataGridViewToLabelDefine(null))
                    {
                        vm.UpdateLabelDefine(ld, false);
                    }
                    vm.SaveLabelDefine();
                    DataGrid.ItemsSource = null;
                    vm.ShowTable(false);
                    DataGrid.ItemsSource = vm.DataTable.DefaultView;
                    // SelectedIndex is -1 when nothing was selected, in which case no cell is
                    // reselected.
                    if (index >= 0)
                        DataGridViewHelper.SelectCell(DataGrid, index, 0, false);
                    Mouse.OverrideCursor = null;
                }
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Asks before closing when vm.IsChangedLabelDefine reports a change; any answer other than
        /// Yes cancels the close.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // If the pick-list popup was open, popupList closes it and this handler returns at
            // once, without the unsaved-changes prompt.
            if (popupList(DataGrid, 0, 0, false))
                return;

            if (vm.IsChangedLabelDefine())
            {
                MessageBoxEx messageBoxEx = new MessageBoxEx();
                messageBoxEx = new MessageBoxEx()
                {
                    TextBlock = { Inlines = { "Are you sure you want to drop the items that have changed?", } },
                    Owner = Window.GetWindow(this),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Button = MessageBoxButton.YesNo,
                    Image = MessageBoxImage.Question,
                    Result = MessageBoxResult.Yes,
                };
                messageBoxEx.ShowDialog();
                if (messageBoxEx.Result != MessageBoxResult.Yes)
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Keyboard shortcuts (Esc Cancel, F1 Check, F4 Undo, F6 Copy, F7 Insert, F9 Delete, F10
        /// Update). Each raises the button's Click event, so it runs the same handler as a mouse
        /// click and only while the button is enabled.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    if (ButtonCancel.IsEnabled) ButtonCancel.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    break;
                case Key.F1:
                    if (ButtonCheck.IsEnabled) ButtonCheck.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    break;
                case Key.F4:
                    if (ButtonUnDo.IsEnabled) ButtonUnDo.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    break;
                case Key.F6:
                    if (ButtonCopy.IsEnabled) ButtonCopy.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    break;
                case Key.F7:
                    if (ButtonInsert.IsEnabled) ButtonInsert.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    break;
                case Key.F9:
                    if (ButtonDelete.IsEnabled) ButtonDelete.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    break;
                case Key.F10:
                    if (ButtonUpdate.IsEnabled) ButtonUpdate.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    break;
            }
        }

        /// <summary>
        /// Always closes the popup first and returns whether it was open before the call. With open
        /// set, it sizes the popup, anchors it to the cell at (row, col) and shows it. forDataName
        /// sizes the item column for long names and hides the comment column.
        /// </summary>
        private bool popupList(DataGrid dg, int row, int col, bool open, bool forDataName = false)
        {
            Popup popup = (Popup)dg.FindName("PopupList");
            bool org = popup.IsOpen;
            popup.IsOpen = false;

            if (open)
            {
                int width = vm.PopupCommentMaxLength();
                // A negative comment width returns true right away, leaving the popup closed.
                if (width < 0)
                    return true;
                DataGridRow dgr = DataGridViewHelper.GetRow(dg, row);
                if (dgr != null)
                    popup.PlacementTarget = dg.Columns[col].GetCellContent(dgr);
                // Widths grow in steps of 100 for every 10 of the view model's length value: 37
                // gives (37 / 10 + 1) * 100 = 400.
                this.PopupComment.Width = (width / 10 + 1) * 100;
                if (forDataName)
                {
                    // For the label column, the item column is sized from vm.PopupItemMaxLength by
                    // the same step rule, and the comment column is collapsed to 0.
                    this.PopupItem.Width = (vm.PopupItemMaxLength() / 10 + 1) * 100;
                    this.PopupComment.Width = 0;
                }
                else
                {
                    this.PopupItem.Width = 50;
                }
                // The total adds 30 to the two columns; for example 50 + 400 + 30 = 480.
                popup.Width = this.PopupItem.Width + this.PopupComment.Width + 30;
                popup.IsOpen = true;
            }
            return org;
        }

        /// <summary>
        /// Right-click handler. It finds the clicked cell, makes sure its row is selected, then
        /// acts on every selected row for the clicked column. It either changes the row directly
        /// (toggles, offset fill) or loads a pick list and opens the popup, and records each
        /// handled row in selectedRowColumn.
        /// </summary>
        private void DataGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            int row = 0;
            int col = 0;
            // GetValue fills row and col with the clicked cell's position; a null result (no cell
            // hit) ends the handler.
            if (DataGridViewHelper.GetValue(sender, e, ref row, ref col) == null)
                return;
            DataGrid dg = sender as DataGrid;
            DataGridRow dgr = DataGridViewHelper.GetRow(dg, row);

            if (dgr == null)
                return;
            // A right-click on an unselected row makes it the only selection; on a selected row
            // the existing multi-selection is kept.
            if (!dgr.IsSelected)
                dg.SelectedIndex = row;
            // Closing the popup and clearing the pairs first means each right-click starts a fresh
            // multi-row target list.
            popupList(dg, -1, -1, false);
            selectedRowColumn.Clear();

            int cnt = 0;
            List<LabelDefine> ChangedLDs = new List<LabelDefine>();
            foreach (DataRowView drv in dg.SelectedItems)
            {
                // From here on, row refers to each selected row in turn; col stays the clicked
                // column.
                row = drv.Row.Table.Rows.IndexOf(drv.Row);
                dgr = DataGridViewHelper.GetRow(dg, row);

                object v = drv.Row.ItemArray[0];
                int i = -1;
                int.TryParse(v.ToString(), out i);
                // The Index cell is 1-based, so i - 1 is passed, and the returned definition is
                // used only if its Index matches i; rows that fail this check are skipped and not
                // recorded.
                LabelDefine ld = vm.GetLabelDefine(i - 1);
                if (ld != null && ld.Index == i)
                {
                    bool changed = false;
                    string data = null;
                    string ident = null;
                    string convId = null;
                    try
                    {
                        data = (string)DataGridViewHelper.GetValue(dg, row, col);
                        ident = (string)DataGridViewHelper.GetValue(dg, row, 2);
                        convId = (string)DataGridViewHelper.GetValue(dg, row, 5);
                        string dataKind = (string)DataGridViewHelper.GetValue(dg, row, 10);
                    }
                    catch (Exception)
                    {
                        break;
                    }
                    // Columns 1 (Enabled) and 7 (IsDisplay) are toggled in place. The cell shows
                    // the new value and ld carries it to the update after the loop.
                    if (col == 1)
                    {
                        bool r = false;
                        bool.TryParse(data, out r);
                        DataGridViewHelper.SetValue(dg, row, col, !r);
                        ld.Enabled = !r;
                        changed = true;
                    }
                    else if (col == 2)
                    {
                        vm.SetDataIdList();
                        popupList(dg, row, col, true);
                    }
                    else if (col == 3 && cnt > 0)
                    {
                        // Offset fill applies only from the second handled row on (cnt > 0) and
                        // only when ConvId is outside 300..307. The offset becomes the offset plus
                        // bytes of the grid row just above: offset 4 with 2 bytes gives 6. A
                        // different DataId in that row ends the whole loop.
                        int i_iP = 0;
                        int.TryParse(convId, out i_iP);
                        if (i_iP < 300 || i_iP > 307)
                        {
                            if ((string)DataGridViewHelper.GetValue(dg, row - 1, 2) != ident) break;
                            string str_offset = (string)DataGridViewHelper.GetValue(dg, row - 1, col);
                            int i_offset = 0;
                            int.TryParse(str_offset, out i_offset);
                            string str_bytes = (string)DataGridViewHelper.GetValue(dg, row - 1, col + 1);
                            int i_bytes = 1;
                            int.TryParse(str_bytes, out i_bytes);
                            string next_offset = (i_offset + i_bytes).ToString();
                            DataGridViewHelper.SetValue(dg, row, col, next_offset);
                            int.TryParse(next_offset, out ld.Offset);
                            changed = true;
                        }
                    }
                    else if (col == 4)
                    {
                        // For Bytes, the pick list opens only when vm.GetFixedBytes reports
                        // setDialog as false.
                        int i_iP = 0;
                        int.TryParse(convId, out i_iP);
                        int i_dcid = 0;
                        int.TryParse(data, out i_dcid);
                        bool setDialog = false;
                        vm.GetFixedBytes(i_iP, i_dcid, out setDialog);
                        if (!setDialog)
                        {
                            vm.SetBytesList();
                            popupList(dg, row, col, true);
                        }
                    }
                    else if (col == 5)
                    {
                        vm.SetConvIdList();
                        popupList(dg, row, col, true);
                    }
                    else if (col == 6)
                    {
                        vm.SetFormatList();
                        popupList(dg, row, col, true);
                    }
                    else if (col == 7)
                    {
                        bool r = false;
                        bool.TryParse(data, out r);
                        DataGridViewHelper.SetValue(dg, row, col, !r);
                        ld.IsDisplay = !r;
                        changed = true;
                    }
                    else if (col == 8)
                    {
                        // The label column opens the popup in data-name layout, and its pick later
                        // passes the item's Comment as the LabelId.
                        vm.SetDataNameList();
                        popupList(dg, row, col, true, true);
                    }
                    else if (col == 9)
                    {
                        vm.SetGraphList();
                        popupList(dg, row, col, true);
                    }
                    else if (col == 10)
                    {
                        vm.SetADList();
                        popupList(dg, row, col, true);
                    }
                    else if (col == 11)
                    {
                        vm.SetYAxisList();
                        popupList(dg, row, col, true);
                    }
                    else if (col == 12)
                    {
                        vm.SetUAdrList();
                        popupList(dg, row, col, true);
                    }
                    else if (col == 13)
                    {
                        vm.SetBitList();
                        popupList(dg, row, col, true);
                    }
                    else if (col == 14)
                    {
                        vm.SetGroupList();
                        popupList(dg, row, col, true);
                    }
                    else if (col == 15)
                    {
                        vm.SetTypeList();
                        popupList(dg, row, col, true);
                    }
                    else if (col == 16)
                    {
                        vm.SetAppList();
                        popupList(dg, row, col, true);
                    }
                    else if (col == 17)
                    {
                        vm.SetDiagList();
                        popupList(dg, row, col, true);
                    }
                    // Directly changed definitions are collected so a single undo step covers the
                    // whole multi-row change.
                    if (changed)
                        ChangedLDs.Add(ld);

                    // Every matched row is recorded, even for toggle columns, so a later popup
                    // pick applies to all of them. Each popupList call above reanchors the popup,
                    // leaving it on the last handled row.
                    selectedRowColumn.Add(new KeyValuePair<int, DataRowView>(col, drv));
                    cnt++;
                }
            }
            // The undo snapshot is pushed before the updates below, and only when something
            // actually changed.
            if (ChangedLDs.Count > 0)
                vm.PushUnDoStack();
            foreach (LabelDefine ld in ChangedLDs)
            {
                vm.UpdateLabelDefine(ld, false);
            }
        }

        /// <summary>
        /// Runs when a text cell edit is committed. It filters the typed text, applies fixed byte
        /// sizes for the Bytes and ConvId columns, then sends the row with the new value to the
        /// view model if it differs from the stored definition.
        /// </summary>
        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            int row = e.Row.GetIndex();
            int col = e.Column.DisplayIndex;
            DataGrid dg = sender as DataGrid;
            DataGridRow dgr = DataGridViewHelper.GetRow(dg, row);
            if (dgr == null)
                return;
            // Non-TextBox cells (such as check boxes) are ignored here; those columns change
            // through the right-click toggle instead.
            if (DataGrid.Columns[col].GetCellContent(dgr).GetType() != typeof(TextBox))
                return;

            // At this event the new text exists only in the editing element, not yet in the row,
            // which is why it is passed to convertDataGridViewToLabelDefine as an override.
            string input = (string)e.EditingElement.GetValue(TextBox.TextProperty);
            string output = LabelDefine.RemoveNgChar(input);
            if (input != output)
                e.EditingElement.SetValue(TextBox.TextProperty, output);

            // For Bytes (4) and ConvId (5), the ConvId cell value and the typed number are passed
            // to vm.GetFixedBytes. When setDialog comes back true, the returned count replaces the
            // text and the model is not updated here. Otherwise a result other than -1 replaces
            // the text, so that value is what gets stored.
            if (col == 4 || col == 5)
            {
                try
                {
                    string s_iP = (string)DataGridViewHelper.GetValue(dg, row, 5);
                    int i_iP = 0;
                    int.TryParse(s_iP, out i_iP);
                    int i_dcid = 0;
                    int.TryParse(input, out i_dcid);
                    bool setDialog = false;
                    int newBytes = vm.GetFixedBytes(i_iP, i_dcid, out setDialog);
                    if (setDialog)
                    {
                        e.EditingElement.SetValue(TextBox.TextProperty, newBytes.ToString());
                        return;
                    }
                    else
                    {
                        if (newBytes != -1)
                            output = newBytes.ToString();
                        e.EditingElement.SetValue(TextBox.TextProperty, output);
                    }
                }
                catch (Exception)
                {
                    return;
                }
            }
            // A row without an Index value has its edit cleared and nothing is stored.
            object indexValue = DataGridViewHelper.GetValue(dg, row, 0);
            if (indexValue == DBNull.Value)
            {
                e.EditingElement.SetValue(TextBox.TextProperty, "");
                return;
            }
            string indexStr = (string)indexValue;
            int index = -1;
            if (int.TryParse(indexStr, out index))
            {
                // Uses the same 1-based Index to list position mapping as the right-click handler.
                LabelDefine ld = this.vm.GetLabelDefine(index - 1);

                try
                {
                    DataRowView drv = e.Row.Item as DataRowView;
                    // The edited column is overridden with the filtered or fixed output text
                    // rather than the raw input.
                    List<LabelDefine> ldefs = convertDataGridViewToLabelDefine(drv, col, output);
                    if (ldefs.Count > 0 && ld.IsChanged(ldefs[0]))
                    {
                        try
                        {
                            // Passed true here; the right-click, popup-pick and paste paths call
                            // PushUnDoStack themselves and pass false. Exceptions from the update
                            // end the handler quietly.
                            if (ldefs.Count > 0)
                                vm.UpdateLabelDefine(ldefs[0], true);
                        }
                        catch (Exception)
                        {
                            return;
                        }
                    }
                }
                catch (Exception)
                {}
            }
        }

        /// <summary>
        /// Handles a pick in the popup list. With recorded pairs, the picked Value (and, for the
        /// label column, Comment as LabelId) is written to each recorded row under one undo step.
        /// Without pairs, the Value is read as a row number and that row is selected, so "12"
        /// selects row 12. Either way the popup closes and the grid is rebuilt.
        /// </summary>
        private void ItemSelector_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ListView listView = sender as ListView;
            if (listView == null || listView.Items.CurrentPosition < 0)
                return;
            // Uses the collection view's current position, not the clicked element, to find the
            // picked PopupItem.
            PopupItem popupItem = listView.Items[listView.Items.CurrentPosition] as PopupItem;
            string newStr = popupItem.Value;
            if (selectedRowColumn.Count > 0)
            {
                this.vm.PushUnDoStack();
                foreach (KeyValuePair<int, DataRowView> rc in selectedRowColumn)
                {
                    List<LabelDefine> ldefs = convertDataGridViewToLabelDefine(rc.Value, rc.Key, newStr, popupItem.Comment);
                    if (ldefs.Count > 0)
                    {
                        vm.UpdateLabelDefine(ldefs[0], false);
                    }
                }
            }
            else
            {
                int row = 0;
                int.TryParse(newStr, out row);
                DataGridViewHelper.SelectCell(DataGrid, row, 0, false);
            }
            popupList(DataGrid, -1, -1, false);
            selectedRowColumn.Clear();
            DataGrid.ItemsSource = null;
            vm.ShowTable(false);
            DataGrid.ItemsSource = vm.DataTable.DefaultView;
            // Called after every pick, whether it edited rows or only moved the selection.
            vm.ResetDataName(LocaleIdent.Unknown);
        }

        /// <summary>
        /// Starting a text edit, a left click, losing focus or a radio button change closes the
        /// popup and drops the recorded pairs, so a later pick cannot write to rows chosen earlier.
        /// </summary>
        private void DataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            popupList(DataGrid, -1, -1, false);
            selectedRowColumn.Clear();
        }

        private void DataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            popupList(DataGrid, -1, -1, false);
            selectedRowColumn.Clear();
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            popupList(DataGrid, -1, -1, false);
            selectedRowColumn.Clear();
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            popupList(DataGrid, -1, -1, false);
            selectedRowColumn.Clear();
        }

        /// <summary>
        /// Ctrl+C and Ctrl+V copy and paste whole rows through the private clipboard format
        /// "LabelEditorData", one line per row from getClipboardDataFromLabelDefine. Plain text
        /// from other programs is not read by the paste path.
        /// </summary>
        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // The clipboard is cleared first, so a copy with no usable rows leaves an empty
                // string under the private format.
                Clipboard.Clear();
                StringBuilder sb = new StringBuilder();
                foreach (DataRowView drv in DataGrid.SelectedItems)
                {
                    List<LabelDefine> ldefs = convertDataGridViewToLabelDefine(drv);
                    if (ldefs.Count > 0)
                        sb.Append(getClipboardDataFromLabelDefine(ldefs[0]));
                }
                // Rows are appended in SelectedItems order, which follows the order of selection
                // rather than grid order.
                Clipboard.SetData("LabelEditorData", sb.ToString());
            }
            else if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
            {
                try
                {
                    if (Clipboard.ContainsData("LabelEditorData"))
                    {
                        // The undo snapshot is pushed before pasting even if no line is written;
                        // the grid is rebuilt only when the clipboard held at least one line.
                        vm.PushUnDoStack();
                        if (pasteClipboard(DataGrid) > 0)
                        {
                            DataGrid.ItemsSource = null;
                            vm.ShowTable(false);
                            DataGrid.ItemsSource = vm.DataTable.DefaultView;
                        }
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Writes clipboard lines downward from the current cell's row, each onto an existing row;
        /// lines past the last row are dropped. Returns the number of lines, or 0 when anything
        /// throws.
        /// </summary>
        private int pasteClipboard(DataGrid dg)
        {
            try
            {
                // The starting row comes from the current cell's row container, and the starting
                // column from the first selected cell, which is used only to restore the current
                // cell afterwards.
                int row = dg.ItemContainerGenerator.IndexFromContainer(dg.ItemContainerGenerator.ContainerFromItem(dg.CurrentCell.Item));
                int column = dg.SelectedCells[0].Column.DisplayIndex;
                // CRs are removed and empty lines dropped, so "a\r\n\r\nb\r\n" yields two lines.
                string[] clipElems = ((string)Clipboard.GetData("LabelEditorData")).Replace("\r", "").Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                int clipLength = clipElems.Count();

                for (int i = 0; i < clipLength && row + i < dg.Items.Count; i++)
                {
                    int r = row + i;
                    object index = DataGridViewHelper.GetValue(dg, r, 0);
                    // The first row without an Index value stops the paste.
                    if (index == DBNull.Value)
                        break;
                    LabelDefine ld = setClipboardDataToLabelDefine(clipElems[i]);
                    if (ld != null)
                    {
                        // The target row's own Index replaces the pasted one, so pasted content
                        // takes over the row's position instead of carrying the source row's
                        // number.
                        int.TryParse((string)index, out ld.Index);
                        vm.UpdateLabelDefine(ld, false);
                    }
                }
                // The current cell is moved back to the starting row so the cursor stays where the
                // paste began.
                dg.CurrentCell = new DataGridCellInfo(dg.Items[row], dg.Columns[column]);
                return clipLength;
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// The handler is empty and does not set e.Handled, so the DataGrid's default column
        /// sorting still runs.
        /// </summary>
        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {}
    }
}
