/*
 * Code-behind for a WPF window that lists customers in a DataGrid whose columns and rows come from
 * CustomerInfoWindowViewModel. Most button handlers read the selected row's customer id from
 * column 1 and open a modal dialog configured through that dialog's view model. Afterwards they
 * refresh the table with vm.ShowTable and reselect the row index captured before the dialog
 * opened. Keyboard shortcuts raise the same buttons' Click events, so keys and mouse share one
 * path. Customer files are removed, imported and exported through the FileIO singleton, with a
 * wait cursor around the work and the longer tasks run inside ProgressBarWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Win32;


using Dchecker.Models;
using Dchecker.Properties;
using Dchecker.ViewModels;


namespace Dchecker.Views
{
    /// <summary>
    /// CustomerInfoWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CustomerInfoWindow : Window
    {
        /// <summary>
        /// View model taken from the DataContext that XAML sets. The `as` cast yields null if the
        /// DataContext is another type, and the constructor would then throw on vm.ColumnDefs.
        /// </summary>
        private CustomerInfoWindowViewModel vm;


        public CustomerInfoWindow()
        {
            InitializeComponent();

            // The DataContext must already be set by InitializeComponent, because ColumnDefs is
            // read from it immediately below.
            vm = this.DataContext as CustomerInfoWindowViewModel;
            // vm.Initialize is deferred to ContentRendered, which is raised after the window's
            // content has first been drawn, instead of running in the constructor.
            ContentRendered += (sender, e) => vm.Initialize();
            // Grid columns are built from the view model's column definitions before any selection
            // is made.
            DataGridViewHelper.SetupColumns(ref DataGrid, vm.ColumnDefs);
            // Keeps the first column fixed while scrolling horizontally.
            DataGrid.FrozenColumnCount = 1;
            // Starts with the cell at row 0, column 0 selected.
            DataGridViewHelper.SelectCell(DataGrid, 0, 0, false);
        }


        #region Controls event

        /// <summary>
        /// Opens SamplingInfoDialog in REC_ONLY mode. On OK it shows the map view for the new
        /// sampling data, then deletes that data for WorkingCustId. The deletion runs whether or
        /// not the dialog returned OK.
        /// </summary>
        private void ButtonRecOnly_Click(object sender, RoutedEventArgs e)
        {
            // Captured before any dialog opens, because ShowTable reloads the rows and this index
            // is used to restore the selection afterwards.
            int rowIndex = DataGrid.SelectedIndex;

            var childWindow1 = new SamplingInfoDialog();
            var dataContext1 = childWindow1.DataContext as SamplingInfoDialogViewModel;
            dataContext1.ProcMode = SamplingInfoDialogViewModel.Mode.REC_ONLY;
            dataContext1.Editable = true;
            childWindow1.Owner = Window.GetWindow(this);
            childWindow1.ShowDialog();
            if (dataContext1.ProcResult == SamplingInfoDialogViewModel.Result.OK)
            {
                // The map view is shown at least once. It is reopened each time it closes while
                // DataProcModel still reports Logging.
                do
                {
                    // 選択データ表示
                    var window = new DataViewWindow();
                    var dataContext = window.DataContext as DataViewWindowViewModel;
                    dataContext.WorkingCustId = dataContext1.WorkingCustId;
                    dataContext.WorkingMapKey = dataContext1.WorkingSampInfo.DataKey;
                    dataContext.ProcMode = DataViewWindowViewModel.PMode.ONLINE;
                    dataContext.ViewMode = DataViewWindowViewModel.VMode.MAP;
                    window.Owner = Window.GetWindow(this);
                    // The child view opens in this window's state, for example maximized if this
                    // window is maximized.
                    window.WindowState = this.WindowState;
                    window.ShowDialog();
                    // A forced, blocking collection of all generations runs after each view window
                    // closes.
                    System.GC.Collect(System.GC.MaxGeneration, System.GCCollectionMode.Forced);
                } while (DataProcModel.GetInstance().LoggingStatus == DataProcModel.EnumLoggingStatus.Logging);
                // Copies the owner's window state back to this window. This requires Owner to be
                // set, otherwise it throws.
                this.WindowState = this.Owner.WindowState;
            }
            FileIO.GetInstance().RemoveSamplingData(dataContext1.WorkingCustId);

            vm.ShowTable();
            DataGridViewHelper.SelectCell(DataGrid, rowIndex, 0, false);
        }

        /// <summary>
        /// Opens NetMapSelectWindow for the selected customer. Its mode is REC when
        /// vm.EnableRecOnlyFunction is true and PLAY otherwise. The table is not refreshed
        /// afterwards.
        /// </summary>
        private void ButtonSelect_Click(object sender, RoutedEventArgs e)
        {
            int rowIndex = DataGrid.SelectedIndex;
            // SelectedIndex is -1 when no row is selected.
            if (rowIndex < 0) return;
            // ContainerFromIndex returns null when no row container has been generated for that
            // index, for example a row virtualized out of view. The handler then does nothing.
            var row = DataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            if (row == null) return;
            // The id is read from the text shown in column 1. The cast throws if that cell's
            // content is not a TextBlock.
            var customerId = ((TextBlock)DataGrid.Columns[1].GetCellContent(row)).Text;
            var window = new NetMapSelectWindow();
            var dataContext = window.DataContext as NetMapSelectWindowViewModel;
            dataContext.ProcMode = (vm.EnableRecOnlyFunction ? NetMapSelectWindowViewModel.Mode.REC : NetMapSelectWindowViewModel.Mode.PLAY);
            dataContext.WorkingCustId = customerId;
            window.Owner = Window.GetWindow(this);
            window.WindowState = this.WindowState;
            window.ShowDialog();
            DataGridViewHelper.SelectCell(DataGrid, rowIndex, 0, false);

        }

        /// <summary>
        /// Add needs no selection. The table is reloaded only when the dialog reports OK. A
        /// rowIndex of -1 is still passed on to SelectCell.
        /// </summary>
        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            int rowIndex = DataGrid.SelectedIndex;
            var childWindow = new CustomerInfoDialog(
);
            var dataContext = childWindow.DataContext as CustomerInfoDialogViewModel;
            dataContext.ProcMode = CustomerInfoDialogViewModel.Mode.ADD;
            childWindow.Owner = Window.GetWindow(this);
            childWindow.ShowDialog();
            if (dataContext.ProcResult == CustomerInfoDialogViewModel.Result.OK)
            {
                vm.ShowTable();
            }
            DataGridViewHelper.SelectCell(DataGrid, rowIndex, 0, false);
        }


        /// <summary>
        /// Same flow as Add, but the dialog runs in EDIT mode and receives the selected customer's
        /// id.
        /// </summary>
        private void ButtonEdit_Click(object sender, RoutedEventArgs e)
        {
            int rowIndex = DataGrid.SelectedIndex;
            if (rowIndex < 0) return;
            var row = DataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            if (row == null) return;
            var customerId = ((TextBlock)DataGrid.Columns[1].GetCellContent(row)).Text;

            var childWindow = new CustomerInfoDialog();
            var dataContext = childWindow.DataContext as CustomerInfoDialogViewModel;
            dataContext.ProcMode = CustomerInfoDialogViewModel.Mode.EDIT;
            dataContext.WorkingCustId = customerId;
            childWindow.Owner = Window.GetWindow(this);
            childWindow.ShowDialog();
            if (dataContext.ProcResult == CustomerInfoDialogViewModel.Result.OK)
            {
                vm.ShowTable();
            }
            DataGridViewHelper.SelectCell(DataGrid, rowIndex, 0, false);
        }


        /// <summary>
        /// Deletes the selected customer after confirmation. The removal runs inside a progress
        /// window, then the table is reloaded.
        /// </summary>
        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            int rowIndex = DataGrid.SelectedIndex;
            if (rowIndex < 0) return;
            var row = DataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            if (row == null) return;
            var customerId = ((TextBlock)DataGrid.Columns[1].GetCellContent(row)).Text;

            // Result starts as No, so the deletion is skipped unless the dialog changes it to OK.
            var dialog = new MessageBoxEx()
            {
                TextBlock = { Inlines = { Properties.Resources.DlgMsg003 } },     // データが削除されます。
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Button = MessageBoxButton.OKCancel,
                Image = MessageBoxImage.Question,
                Result = MessageBoxResult.No,
            };
            dialog.ShowDialog();
            if (dialog.Result == MessageBoxResult.OK)
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // RemoveCustomer is handed to ProgressBarWindow as its action. It executes while
                // that window is shown modally below, with the wait cursor already set.
                var window = new ProgressBarWindow(
                    Properties.Resources.LblProcessing,
                    () =>
                    {
                        FileIO.GetInstance().RemoveCustomer(customerId);
                    }
                );
                window.Owner = Window.GetWindow(this);
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.ShowDialog();

                // The cursor is restored only after the progress window closes, then the list is
                // rebuilt without the removed customer.
                Mouse.OverrideCursor = null;
                vm.ShowTable();
            }
            DataGridViewHelper.SelectCell(DataGrid, rowIndex, 0, false);
        }


        /// <summary>
        /// Imports a zip chosen by the user into FileIO's DATA_FOLDER. The table is refreshed
        /// whenever a file was chosen, even if the import failed.
        /// </summary>
        private void ButtonImport_Click(object sender, RoutedEventArgs e)
        {
            var selectedFile = "";
            var openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            openFileDialog.FilterIndex = 0;
            openFileDialog.Filter = "zip file(.zip)|*.zip|All Files (*.*)|*.*";
            if (openFileDialog.ShowDialog() == true)
            {
                selectedFile = openFileDialog.FileName;
                Mouse.OverrideCursor = Cursors.Wait;
                string targetFolder = FileIO.GetInstance().DATA_FOLDER;
                string topFolder;
                // ZipDecompress returns a bool?. Null shows DlgMsg017 and false shows DlgMsg018.
                // True shows no message.
                var result = FileIO.ZipDecompress( selectedFile, targetFolder, this, "Dchecker3_data", out topFolder );
                Mouse.OverrideCursor = null;

                if( !result.HasValue ) {
                    new MessageBoxEx()
                    {
                        TextBlock = { Inlines = { Properties.Resources.DlgMsg017 } },     // 取込に失敗しました。
                        Owner = Window.GetWindow(this),
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Button = MessageBoxButton.OK,
                        Image = MessageBoxImage.Asterisk,
                        Result = MessageBoxResult.OK,
                    }.ShowDialog();
                }
                else if( result == false ) {
                    new MessageBoxEx()
                    {
                        TextBlock = { Inlines = { Properties.Resources.DlgMsg018 } },     // バージョン不整合
                        Owner = Window.GetWindow(this),
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Button = MessageBoxButton.OK,
                        Image = MessageBoxImage.Asterisk,
                        Result = MessageBoxResult.OK,
                    }.ShowDialog();
                }
                vm.ShowTable();
            }
            // Reselects using the grid's current SelectedIndex read after the refresh, since no
            // index was captured beforehand.
            DataGridViewHelper.SelectCell(DataGrid, DataGrid.SelectedIndex, 0, false);
        }


        /// <summary>
        /// Exports the selected customer's folder as &lt;customerId&gt;.zip into a folder chosen by
        /// the user.
        /// </summary>
        private void ButtonExport_Click(object sender, RoutedEventArgs e)
        {
            int rowIndex = DataGrid.SelectedIndex;
            if (rowIndex < 0) return;
            var row = DataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            if (row == null) return;
            var customerId = ((TextBlock)DataGrid.Columns[1].GetCellContent(row)).Text;

            var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowserDialog.Description = Properties.Resources.DlgMsg013 + System.Environment.NewLine + customerId + ".zip file will be created.";
            folderBrowserDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // For example, folder C:\Out and id 0012 give C:\Out\0012.zip.
                var targetFile = folderBrowserDialog.SelectedPath + "\\" + customerId + ".zip";
                // An existing file of that name needs confirmation. On anything but OK, the
                // selection is restored and the export is abandoned.
                if ( System.IO.File.Exists( targetFile ) ) {
                    var dialog = new MessageBoxEx()
                    {
                        TextBlock = { Inlines = { Properties.Resources.DlgMsg015 } },     // 同名のファイルがある場合上書きされます、
                        Owner = Window.GetWindow(this),
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Button = MessageBoxButton.OKCancel,
                        Image = MessageBoxImage.Question,
                        Result = MessageBoxResult.No,
                    };
                    dialog.ShowDialog();
                    if (dialog.Result != MessageBoxResult.OK) {
                        DataGridViewHelper.SelectCell(DataGrid, rowIndex, 0, false);
                        return;
                    }
                }
                Mouse.OverrideCursor = Cursors.Wait;
                // The source folder path is resolved before the progress window starts, and the
                // lambda captures it.
                var sourcePath = FileIO.GetInstance().GetCustomerFolder( customerId );
                var window = new ProgressBarWindow(
                    Properties.Resources.LblExporting,

                        () =>
                    {
                        FileIO.Compress( sourcePath, targetFile, this, "Dchecker3_data", null );
                    }
                );
                window.Owner = Window.GetWindow(this);
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.ShowDialog();

                Mouse.OverrideCursor = null;
            }
            DataGridViewHelper.SelectCell(DataGrid, rowIndex, 0, false);
        }


        /// <summary>
        /// Closes this window. Escape reaches this handler through the key mapping below.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion


        #region KeyDown event

        /// <summary>
        /// PreviewKeyDown is raised on the window before the focused control receives the key.
        /// e.Handled is never set, so the key still reaches the focused control afterwards.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F1:    // New Data
                    // Each mapping raises the button's Click event rather than calling the handler
                    // directly. The IsEnabled check makes a key do nothing when the button is
                    // disabled, the same as clicking it.
                    if (ButtonRecOnly.IsEnabled) ButtonRecOnly.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    break;
                case Key.F2:    // Select Data
                case Key.Return:
                    if (ButtonSelect.IsEnabled) ButtonSelect.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    break;
                case Key.F3:    // Add customer
                case Key.Insert:
                    if (ButtonAdd.IsEnabled) ButtonAdd.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    break;
                case Key.F4:    // Edit customer
                    if (ButtonEdit.IsEnabled) ButtonEdit.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    break;
                case Key.F7:    // Import
                    if (ButtonImport.IsEnabled) ButtonImport.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    break;
                case Key.F8:    // Export
                    if (ButtonExport.IsEnabled) ButtonExport.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    break;
                case Key.F9:    // Remove customer
                case Key.Delete:
                    if (ButtonDelete.IsEnabled) ButtonDelete.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    break;
                case Key.Escape:    // Cancel
                    if (ButtonCancel.IsEnabled) ButtonCancel.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    break;
            }
        }

        #endregion


        #region DataGrid event

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row headers show a 1-based index padded to width 4. For example, GetIndex 0 gives "
            // 1" and GetIndex 41 gives "  42".
            e.Row.Header = (e.Row.GetIndex() + 1).ToString().PadLeft(4);
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click anywhere on the grid raises Select's Click without the IsEnabled
            // check that the key mappings use.
            this.ButtonSelect.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // The wait cursor is shown as soon as a column header starts a sort.
            Mouse.OverrideCursor = Cursors.Wait;
        }

        private void DataGrid_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated is raised after every layout pass, so any override cursor is cleared
            // on the next pass, such as the one that lays out the sorted rows.
            Mouse.OverrideCursor = null;
        }

        #endregion

    }
}
