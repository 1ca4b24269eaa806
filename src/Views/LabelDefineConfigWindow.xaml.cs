/*
 * Edits the label definitions held by LabelDefineConfigWindowViewModel in a grid whose columns
 * come from the view model's column definitions. Columns from index 6 on are styled as tri-state
 * color cells. A right-click flips the boolean value in the clicked column for all selected rows
 * and recolors the visible cells through BoolStringToBrushConverter. Renaming in column 4 needs
 * confirmation and reloads the table. Update saves through the view model after a prompt, and
 * closing with unsaved changes asks before discarding them. Sorting is done by the view model,
 * after which column 0 is renumbered; F9 and F12 act as Update and Exit.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Dchecker.ViewModels;
using System.Data;
using System.Globalization;

using System.ComponentModel;

using System.Windows.Controls.Primitives;
using System.Windows.Shell;
using System.Windows.Threading;
using System.Windows.Media.Effects;
using Dchecker.Models;

namespace Dchecker.Views
{
    /// <summary>
    /// LabelDefineConfigWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class LabelDefineConfigWindow : Window
    {
        /// <summary>
        /// Taken from DataContext in the constructor; if DataContext is not this type it is null,
        /// and the constructor's use of vm.ColumnDefs throws.
        /// </summary>
        private LabelDefineConfigWindowViewModel vm;
        private string lastSelectedName = "";
        /// <summary>
        /// Set while the rename confirmation dialog is open, so a CellEditEnding raised again
        /// during ShowDialog returns at once instead of prompting twice.
        /// </summary>
        private bool cellEditCanceled = false;

        public LabelDefineConfigWindow()
        {
             InitializeComponent();
            vm = this.DataContext as LabelDefineConfigWindowViewModel;
            // Initialize is deferred until the first render, so the window is shown before
            // loading; the wait cursor set below stays until DataGrid_LayoutUpdated clears it.
            ContentRendered += (sender, e) => vm.Initialize();
            DataGridViewHelper.SetupColumns(ref DataGrid, vm.ColumnDefs);
            DataGrid.FrozenColumnCount = 1;
            DataGrid.ColumnHeaderHeight = 40;

            for (int j = 6; j < DataGrid.Columns.Count; j++)
            {
                DataGridColumn col = DataGrid.Columns[j];
                Binding bind = new Binding();
                // The binding's source is the style resource itself, bound one-way, so every
                // tri-state column shares that style.
                bind.Source = this.FindResource("TriStateColorElementStyle");
                bind.Mode = BindingMode.OneWay;
                BindingOperations.SetBinding(col as DataGridTextColumn, DataGridTextColumn.ElementStyleProperty, bind);
            }

            DataGridViewHelper.SelectCell(DataGrid, 0, 0, false);
            Mouse.OverrideCursor = Cursors.Wait;
        }

        private void ButtonUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the view model reports changes, and the save runs only if the
            // answer is Yes.
            if (vm.IsChanged())
            {
                MessageBoxEx mbox = new MessageBoxEx() { TextBlock = { Inlines = { "Save changes?" } }, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner, Button = MessageBoxButton.YesNo, Image = MessageBoxImage.Question };
                mbox.Result = MessageBoxResult.Yes;
                mbox.ShowDialog();
                if (mbox.Result == MessageBoxResult.Yes)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    vm.UpdateDatabase();
                    Mouse.OverrideCursor = null;
                }
            }
        }

        private void ButtonExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Any answer other than Yes sets Cancel, which keeps the window open with its changes.
            if (vm.IsChanged())
            {
                var mbox0 = new MessageBoxEx();
                MessageBoxEx mbox = new MessageBoxEx() { TextBlock = { Inlines = { "Are you sure you want to drop the items that have changed?" } }, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner, Button = MessageBoxButton.YesNo, Image = MessageBoxImage.Question };
                mbox.Result = MessageBoxResult.Yes;
                mbox.ShowDialog();
                if (mbox.Result != MessageBoxResult.Yes)
                {
                    e.Cancel = true;
                }
            }
        }
 
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each key raises the same Click as the mouse and is ignored while the corresponding
            // button is disabled.
            switch (e.Key)
            {
              case Key.F9:
                   if (ButtonUpdate.IsEnabled)
                   {
                       RoutedEventArgs args = new RoutedEventArgs(ButtonBase.ClickEvent);
                       ButtonUpdate.RaiseEvent(args);
                   }
                   break;
               case Key.F12:
                   if (ButtonExit.IsEnabled)
                   {
                       RoutedEventArgs args = new RoutedEventArgs(ButtonBase.ClickEvent);
                       ButtonExit.RaiseEvent(args);
                   }
                   break;
            }
        }

        /// <summary>
        /// If the clicked row is not selected, the selection moves to it alone; otherwise every
        /// selected row is toggled in the clicked column. For example, with rows 2, 3 and 5
        /// selected, a right-click on column 8 of row 3 flips column 8 in all three rows.
        /// </summary>
        private void DataGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            int row = 0, col = 0;
            DataGridViewHelper.GetValue(sender, e, ref row, ref col);

            DataGrid dataGrid = sender as DataGrid;
            DataGridRow dataGridRow = DataGridViewHelper.GetRow((DataGrid)sender, row);

            // The pointer is not over a realized row, so nothing is toggled.
            if (dataGridRow is null) { return; }

            if (!dataGridRow.IsSelected)
            {
                dataGrid.SelectedIndex = row;
            }

            foreach(DataRowView item in dataGrid.SelectedItems)
            {
                dataGridRow = DataGridViewHelper.GetRow(dataGrid, dataGrid.Items.IndexOf(item));
                // Only columns from 7 on are toggled; hidden rows are skipped. A row with no
                // container (scrolled out of view) is still toggled.
                if ((dataGridRow == null || dataGridRow.Visibility == Visibility.Visible) && col >= 7)
                {
                    DataRow dr = item.Row;
                    
                    string value = vm.GetDataTableValue(dr, col).ToString();
                    // "null" is the third state; meeting it returns from the whole handler, so
                    // later selected rows are left untouched.
                    if (value == "null") { return; }
                    bool val;
                    // If parsing fails, val stays false and the cell is written as true.
                    bool.TryParse(value, out val);
                    vm.UpdateDataTableValue(dr, col, !val);
                    int dataGridRowIndex = dataGrid.Items.IndexOf(item);
                    // Only realized cells are recolored; rows without a container still get the
                    // data change and take the color when rendered.
                    DataGridCell dataGridCell = DataGridViewHelper.GetCell(dataGrid, dataGridRowIndex, col);
                    if (dataGridCell != null && dataGridCell.Content.GetType() == typeof(TextBlock))
                    {
                        TextBlock tb = (TextBlock)dataGridCell.Content;
                        // The same brush is used for text and background, so the cell shows a
                        // solid block and the text is hidden, for example RoyalBlue for "True".
                        SolidColorBrush scb = new BoolStringToBrushConverter().Convert((!val).ToString(), null, null, null) as SolidColorBrush;
                        tb.Foreground = scb;
                        tb.Background = scb;
                    }
                }
            }
        }

      private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (cellEditCanceled)
            {
                cellEditCanceled = false;
                return;
            }
            DataGrid dataGrid = sender as DataGrid;
            int row = e.Row.GetIndex();
            // DisplayIndex follows the current column order, so these checks refer to display
            // positions rather than the column definitions.
            int col = e.Column.DisplayIndex;
            if (col == 4)
            {
                string editedText = (string)e.EditingElement.GetValue(TextBox.TextProperty);
                // Disallowed characters are stripped by FileIO.RemoveNgChar and the text is
                // trimmed; the cleaned text is written back into the editor only if it differs.
                string newName = Dchecker.Models.FileIO.RemoveNgChar(editedText).Trim();
                if (editedText != newName)
                {
                    e.EditingElement.SetValue(TextBox.TextProperty, newName);
                }
                // The new name is compared with the value in the next column (col + 1) of the same
                // row, not with this cell's old text.
                string name = (string)DataGridViewHelper.GetValue(dataGrid, row, col + 1);
                if (name != newName)
                {
                    cellEditCanceled = true;

                    MessageBoxEx mbox = new MessageBoxEx() { TextBlock = { Inlines = { "Are you sure you want to change the file name?" } }, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner, Button = MessageBoxButton.YesNo, Image = MessageBoxImage.Question };
                    mbox.Result = MessageBoxResult.No;
                    mbox.ShowDialog();
                    MessageBoxResult result = mbox.Result;
                    cellEditCanceled = false;
                    if (result != MessageBoxResult.Yes)
                    {
                        // On any answer but Yes, the editor text is restored to that next-column
                        // value.
                        e.EditingElement.SetCurrentValue(TextBox.TextProperty, name);
                    }
                    else
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        // The table is reloaded and the edit canceled, so the editor's text is not
                        // committed over the reloaded data.
                        vm.ShowTable(true);
                        DataGrid_SelectRow(lastSelectedName);

                        e.Cancel = true;
                    }
                }

            }
            // Runs on every path except the re-entrant early return, re-enabling the buttons that
            // BeginningEdit disabled.
            Mouse.OverrideCursor = null;
            ButtonsLower.IsEnabled = true;
        }

        private void DataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            ButtonsLower.IsEnabled = false;
        }


        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        private void DataGrid_SelectRow(string name)
        {
            DataGrid dataGrid = this.DataGrid;
            for (int i = 0; i < dataGrid.Items.Count; i++)
            {
                DataRowView dataRowView = dataGrid.Items[i] as DataRowView;
                DataGridRow dataGridRow = DataGridViewHelper.GetRow(dataGrid, i);
                if (dataGridRow != null)
                {
                    string str = (string)dataRowView.Row["_Protocol"];
                }
            }
        }

        private void DataGrid_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated fires after layout passes, so the wait cursor from the constructor or
            // from sorting is cleared soon after the grid is drawn.
            Mouse.OverrideCursor = null;
        }

  
        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            // The grid is hidden while the view model reorders and column 0 is renumbered, then
            // shown again.
            DataGrid.Visibility = Visibility.Hidden;

            vm.SortDataTable(e.Column.DisplayIndex);
            DataGrid_Renumbering();

            DataGrid.Visibility = Visibility.Visible;

             // Marking the event handled stops the DataGrid's own sort, so the order comes only
             // from vm.SortDataTable.
             e.Handled = true;
        }

        private void DataGrid_Renumbering()
        {
            DataGrid dataGrid = this.DataGrid;

            int rowNumber = 1;
            for (int i = 0; i < dataGrid.Items.Count; i++)
            {
                DataRowView dataRowView = dataGrid.Items[i] as DataRowView;
                DataGridRow dataGridRow = DataGridViewHelper.GetRow(dataGrid, i);
                // Only rows with a realized container get a number, and skipped rows do not use
                // one up; three realized rows become "   1", "   2" and "   3".
                if (dataGridRow != null)
                {
                    DataGridViewHelper.SetValue(dataGrid, i, 0, rowNumber.ToString().PadLeft(4));
                    rowNumber++;
                }
            }
            // AcceptChanges marks every row unchanged, both the renumbered cells and any other
            // pending edits in the table.
            vm.DataTableSource.AcceptChanges();

        }


    }

    /// <summary>
    /// Converter Class
    /// </summary>
    [ValueConversion(typeof(string), typeof(SolidColorBrush))]
    public class BoolStringToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The comparison is with "True" and "False" and is case-sensitive, so "true" or "null"
            // map to Gainsboro; a non-string value makes the as-cast null and Equals throws.
            if ((value as string).Equals(true.ToString()))
            {
                return Brushes.RoyalBlue;
            }
            else if ((value as string).Equals(false.ToString()))
            {
                return Brushes.White;
            }
            else
            {
                return Brushes.Gainsboro;
            }
        }

        /// <summary>
        /// The inverse mapping returns "null" for any brush other than these two, and the
        /// right-click handler stops on that value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value as SolidColorBrush).Equals(Brushes.RoyalBlue))
            {
                return true.ToString();
            }
            else if ((value as SolidColorBrush).Equals(Brushes.White))
            {
                return false.ToString();
            }
            else
            {
                return "null";
            }

        }
    }
}
