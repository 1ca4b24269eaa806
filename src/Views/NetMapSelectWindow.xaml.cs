/*
 * Lists the stored maps for the working customer in a DataGrid and lets the user select, create,
 * edit or delete one. The view model taken from the XAML DataContext supplies the column
 * definitions, the mode, the customer id and table reloads through ShowTable, and a row's map key
 * is read from the grid's second column. Select and New first open a SamplingInfoDialog, then open
 * a modal DataViewWindow again and again while the shared DataProcModel reports Logging, and
 * finally remove the customer's sampling data through FileIO. Each handler ends by reselecting the
 * row index that was selected before it ran, and function keys and double-click raise the same
 * button click events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dchecker.ViewModels;
using Dchecker.Models;

namespace Dchecker.Views
{
    /// <summary>
    /// NetMapSelectWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class NetMapSelectWindow : Window
    {
        /// <summary>
        /// Cached view model; it is cast with as, so it is null if the DataContext is of another
        /// type, and every handler below dereferences it.
        /// </summary>
        ViewModels.NetMapSelectWindowViewModel vm;

        public NetMapSelectWindow()
        {
            // InitializeComponent must run before the DataContext is read, because the XAML builds
            // the view model.
            InitializeComponent();
            vm = this.DataContext as ViewModels.NetMapSelectWindowViewModel;
            // Initialize is deferred to ContentRendered, so it runs only after the window has
            // first been drawn.
            ContentRendered += (sender, e) => vm.Initialize();
            //DataGridの初期化
            DataGridViewHelper.SetupColumns(ref DataGrid, vm.ColumnDefs);
            // The first column stays fixed while the grid scrolls horizontally.
            DataGrid.FrozenColumnCount = 1;
            //Cell選択機能
            DataGridViewHelper.SelectCell(DataGrid, 0, 0, false);
        }

        #region ---------------- View 関連 ----------------

        /// <summary>
        /// 起動イベント
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The customer id is appended in parentheses, so a title of Map with id C01 becomes
            // Map (C01).
            Title = Title + " (" + vm.WorkingCustId + ")";
            // The same Select button records in REC mode and plays back in any other mode, so only
            // its caption is switched here.
            if(vm.ProcMode == ViewModels.NetMapSelectWindowViewModel.Mode.REC)
            {
                (ButtonSelect.Content as TextBlock).Text = Dchecker.Properties.Resources.BtnNMapRecord;
            }
            else
            {
                (ButtonSelect.Content as TextBlock).Text = Dchecker.Properties.Resources.BtnNMapPlay;
            }
        }

        /// <summary>
        /// 「選択」ボタン
        /// </summary>
        private void ButtonSelect_Click(object sender, RoutedEventArgs e)
        {
            ViewModels.SamplingInfoDialogViewModel smpVM;

            // SelectedIndex is -1 when no row is selected, and then nothing happens.
            int li_index = DataGrid.SelectedIndex;
            if (li_index < 0)
            {
                return;
            }
            // ContainerFromIndex returns null when no row container exists for the index, and the
            // click is then ignored.
            DataGridRow lo_rowItem = DataGrid.ItemContainerGenerator.ContainerFromIndex(li_index) as DataGridRow;
            if (lo_rowItem == null)
            {
                return;
            }
            // The map key is the displayed text of column index 1, so this relies on that column's
            // cell content being a TextBlock.
            string mapKey = (DataGrid.Columns[1].GetCellContent(lo_rowItem) as TextBlock).Text;
            // REC mode asks for sampling information first and then opens an ONLINE MAP view.
            if (vm.ProcMode == ViewModels.NetMapSelectWindowViewModel.Mode.REC)
            {
                SamplingInfoDialog lo_samp = new SamplingInfoDialog();
                smpVM = lo_samp.DataContext as ViewModels.SamplingInfoDialogViewModel;
                smpVM.ProcMode = ViewModels.SamplingInfoDialogViewModel.Mode.REC;
                smpVM.Editable = true;
                smpVM.WorkingCustId = vm.WorkingCustId;
                smpVM.WorkingMapKey = mapKey;
                lo_samp.Owner = Window.GetWindow(this);
                lo_samp.ShowDialog();
                // Viewing starts only when the dialog ends with OK; any other result shows the
                // DlgMsg007 error message instead.
                if (smpVM.ProcResult == ViewModels.SamplingInfoDialogViewModel.Result.OK)
                {
                    // A fresh modal view window is built on each pass with the same settings, so
                    // closing it while DataProcModel is still Logging reopens the view instead of
                    // returning here.
                    do
                    {
                        DataViewWindow lo_datView = new DataViewWindow();
                        ViewModels.DataViewWindowViewModel datVM = lo_datView.DataContext as ViewModels.DataViewWindowViewModel;
                        datVM.WorkingCustId = vm.WorkingCustId;
                        datVM.WorkingMapKey = mapKey;
                        datVM.ViewMode = ViewModels.DataViewWindowViewModel.VMode.MAP;
                        datVM.ProcMode = ViewModels.DataViewWindowViewModel.PMode.ONLINE;
                        lo_datView.Owner = Window.GetWindow(this);
                        // The view window opens with this window's state, for example maximized.
                        lo_datView.WindowState = this.WindowState;
                        lo_datView.ShowDialog();
                        // A forced full collection of all generations runs after each view window
                        // closes, before the next pass or the return.
                        GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                    } while (DataProcModel.GetInstance().LoggingStatus == Dchecker.Models.DataProcModel.EnumLoggingStatus.Logging);
                    // After the loop this window takes its owner's state, and the customer's
                    // sampling data is then removed.
                    this.WindowState = this.Owner.WindowState;
                    //DB削除
                    FileIO.GetInstance().RemoveSamplingData(smpVM.WorkingCustId);
                }
                else
                {
                    // Result is preset to No before the box is shown.
                    MessageBoxEx mbox1 = new MessageBoxEx()
                    {
                        TextBlock = { Inlines = { Dchecker.Properties.Resources.DlgMsg007 } },
                        Owner = Window.GetWindow(this),
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Button = MessageBoxButton.OK,
                        Image = MessageBoxImage.Error,
                        Result = MessageBoxResult.No
                    };
                    mbox1.ShowDialog();
                }
            }
            else
            {
                // Any mode other than REC skips the dialog and opens an OFFLINE DATA view for the
                // selected key, with the same reopen-while-Logging loop but no data removal
                // afterwards.
                do
                {
                    DataViewWindow lo_datView = new DataViewWindow();
                    ViewModels.DataViewWindowViewModel datVM = lo_datView.DataContext as ViewModels.DataViewWindowViewModel;
                    datVM.WorkingCustId = vm.WorkingCustId;
                    datVM.WorkingMapKey = mapKey;
                    datVM.ViewMode = ViewModels.DataViewWindowViewModel.VMode.DATA;
                    datVM.ProcMode = ViewModels.DataViewWindowViewModel.PMode.OFFLINE;
                    lo_datView.Owner = Window.GetWindow(this);
                    lo_datView.WindowState = this.WindowState;
                    lo_datView.ShowDialog();
                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                } while (DataProcModel.GetInstance().LoggingStatus == Dchecker.Models.DataProcModel.EnumLoggingStatus.Logging);
                this.WindowState = this.Owner.WindowState;
            }
            // The table is reloaded and the old index is reselected; if rows were added or
            // removed, that index may point at a different map.
            vm.ShowTable();
            DataGridViewHelper.SelectCell(DataGrid, li_index, 0, false);
        }

        /// <summary>
        /// 「新規登録」ボタン
        /// </summary>
        private void ButtonNew_Click(object sender, RoutedEventArgs e)
        {
            // New does not need a selection, so li_index may be -1 and is still passed to
            // SelectCell at the end.
            int li_index = DataGrid.SelectedIndex;

            SamplingInfoDialog lo_samp = new SamplingInfoDialog();
            ViewModels.SamplingInfoDialogViewModel smpVM = lo_samp.DataContext as ViewModels.SamplingInfoDialogViewModel;
            // NEW mode sets no map key; the key for the view comes from WorkingSampInfo.DataKey,
            // which the dialog fills in.
            smpVM.ProcMode = ViewModels.SamplingInfoDialogViewModel.Mode.NEW;
            smpVM.Editable = true;
            smpVM.WorkingCustId = vm.WorkingCustId;
            lo_samp.Owner = Window.GetWindow(this);
            lo_samp.ShowDialog();
            if (smpVM.ProcResult == ViewModels.SamplingInfoDialogViewModel.Result.OK)
            {
                do
                {
                    DataViewWindow lo_datView = new DataViewWindow();
                    ViewModels.DataViewWindowViewModel datVM = lo_datView.DataContext as ViewModels.DataViewWindowViewModel;
                    datVM.WorkingCustId = vm.WorkingCustId;
                    datVM.WorkingMapKey = smpVM.WorkingSampInfo.DataKey;
                    datVM.ViewMode = ViewModels.DataViewWindowViewModel.VMode.MAP;
                    datVM.ProcMode = ViewModels.DataViewWindowViewModel.PMode.ONLINE;
                    lo_datView.Owner = Window.GetWindow(this);
                    lo_datView.WindowState = this.WindowState;
                    lo_datView.ShowDialog();
                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                } while (DataProcModel.GetInstance().LoggingStatus == Dchecker.Models.DataProcModel.EnumLoggingStatus.Logging);
                this.WindowState = this.Owner.WindowState;
                //DB削除
                FileIO.GetInstance().RemoveSamplingData(smpVM.WorkingCustId);
            }
            // The table is reloaded whether the dialog was confirmed or cancelled.
            vm.ShowTable();
            DataGridViewHelper.SelectCell(DataGrid, li_index, 0, false);
        }

        /// <summary>
        /// 「編集」ボタン
        /// </summary>
        private void ButtonEdit_Click(object sender, RoutedEventArgs e)
        {
            ViewModels.SamplingInfoDialogViewModel smpVM;

            int li_index = DataGrid.SelectedIndex;
            if (li_index < 0)
            {
                return;
            }
            DataGridRow lo_rowItem = DataGrid.ItemContainerGenerator.ContainerFromIndex(li_index) as DataGridRow;
            if (lo_rowItem == null)
            {
                return;
            }
            string mapKey = (DataGrid.Columns[1].GetCellContent(lo_rowItem) as TextBlock).Text;
            SamplingInfoDialog lo_samp = new SamplingInfoDialog();
            smpVM = lo_samp.DataContext as ViewModels.SamplingInfoDialogViewModel;
            // EDIT mode passes the selected key so the dialog works on the existing entry.
            smpVM.ProcMode = ViewModels.SamplingInfoDialogViewModel.Mode.EDIT;
            smpVM.Editable = true;
            smpVM.WorkingCustId = vm.WorkingCustId;
            smpVM.WorkingMapKey = mapKey;
            lo_samp.Owner = Window.GetWindow(this);
            lo_samp.ShowDialog();
            // Only a confirmed edit reloads the table; a cancelled one just reselects the row.
            if (smpVM.ProcResult == ViewModels.SamplingInfoDialogViewModel.Result.OK)
            {
                vm.ShowTable();
            }
            DataGridViewHelper.SelectCell(DataGrid, li_index, 0, false);
        }

        /// <summary>
        /// 「削除」ボタン
        /// </summary>
        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            string mapKey;

            int li_index = DataGrid.SelectedIndex;
            if (li_index < 0)
            {
                return;
            }
            // Result is preset to No, so the deletion goes ahead only if the box reports OK.
            MessageBoxEx mbox1 = new MessageBoxEx()
            {
                TextBlock = { Inlines = { Dchecker.Properties.Resources.DlgMsg004 } },
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Button = MessageBoxButton.OKCancel,
                Image = MessageBoxImage.Question,
                Result = MessageBoxResult.No
            };
            mbox1.ShowDialog();
            if (mbox1.Result == MessageBoxResult.OK)
            {
                // The row and its key are looked up only after confirmation; a missing row
                // container silently skips the deletion.
                DataGridRow lo_rowItem = DataGrid.ItemContainerGenerator.ContainerFromIndex(li_index) as DataGridRow;
                if (lo_rowItem != null)
                {
                    mapKey = (DataGrid.Columns[1].GetCellContent(lo_rowItem) as TextBlock).Text;
                    // The deletion is wrapped in an Action and handed to ProgressBarWindow, which
                    // shows the LblProcessing caption while it runs.
                    Action hand = () =>
                    {
                        vm.RemoveSampData(mapKey);
                    };
                    // The wait cursor covers the whole modal progress window and is cleared only
                    // after it closes.
                    Mouse.OverrideCursor = Cursors.Wait;
                    new ProgressBarWindow(Dchecker.Properties.Resources.LblProcessing, hand) { Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
                    Mouse.OverrideCursor = null;
                    vm.ShowTable();
                }
            }
            DataGridViewHelper.SelectCell(DataGrid, li_index, 0, false);
        }

        /// <summary>
        /// 「閉じる」ボタン
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// アクセスキー
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown runs before the focused control sees the key, so the keys below work
            // wherever focus is.
            switch (e.Key)
            {
                // Enter is marked handled, so it goes no further to the focused control.
                case Key.Return:
                    e.Handled = true;
                    break;
                case Key.F1:
                    // Each shortcut fires its button's click only while that button is enabled.
                    if (ButtonSelect.IsEnabled)
                    {
                        ButtonSelect.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    break;
                // Insert and F2 both mean New, and further down Delete and F9 both mean Delete.
                case Key.Insert:
                case Key.F2:
                    if (ButtonNew.IsEnabled)
                    {
                        ButtonNew.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    break;
                case Key.F3:
                    if (ButtonEdit.IsEnabled)
                    {
                        ButtonEdit.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    break;
                case Key.Delete:
                case Key.F9:
                    if (ButtonDelete.IsEnabled)
                    {
                        ButtonDelete.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    break;
                case Key.Escape:
                    if (ButtonCancel.IsEnabled)
                    {
                        ButtonCancel.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    break;
            }
        }

        /// <summary>
        /// ロードされた行ごとに通し番号を表示
        /// </summary>
        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row headers count from 1 and are padded to four characters, so row index 0 shows as
            // three spaces followed by 1.
            e.Row.Header = (e.Row.GetIndex() + 1).ToString().PadLeft(4);
        }
        /// <summary>
        /// 行ダブルクリック動作
        /// </summary>
        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click raises Select without checking IsEnabled, unlike the F1 shortcut.
            ButtonSelect.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // The wait cursor shows while a column sort is in progress.
            Mouse.OverrideCursor = Cursors.Wait;
        }

        private void DataGrid_LayoutUpdated(object sender, EventArgs e)
        {
            // Every layout pass clears the cursor override, which ends the sort's wait cursor once
            // the re-sorted grid is laid out.
            Mouse.OverrideCursor = null;
        }
        #endregion

    }
}
