/*
 * Shows customer measurement records in a grid and lets the user open, export to CSV, inspect
 * sampling info for, or delete/compress the selected record. Each button handler reads the key
 * from column 1 and the customer ID from column 2 of the selected row's rendered cells, then
 * passes both to another window, to MainWindow.WriteCSV or to the view model taken from
 * DataContext. Afterwards it reselects the same row. Function keys and double-click reach the same
 * handlers by raising the buttons' Click events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dchecker.ViewModels;

namespace Dchecker.Views
{
	/// <summary>
	/// CustomerDataSelectWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class CustomerDataSelectWindow : Window
	{
		#region member
		/// <summary>
		/// View model taken from the XAML DataContext; the handlers use it to reload the table and
		/// remove data.
		/// </summary>
		private CustomerDataSelectWindowViewModel vm;
		#endregion

		#region constructor

		/// <summary>
		///  コンストラクタ
		/// </summary>
		public CustomerDataSelectWindow()
		{
			this.InitializeComponent();
			vm = this.DataContext as CustomerDataSelectWindowViewModel;
			// Initialize is deferred until the window has first rendered, while column setup below
			// runs immediately from ColumnDefs.
			ContentRendered += (sender, e) => vm.Initialize();
			DataGridViewHelper.SetupColumns(ref this.DataGrid, vm.ColumnDefs);
			// Keeps column 0 visible while scrolling horizontally; columns 1 and 2 are the ones
			// the handlers read keys from.
			this.DataGrid.FrozenColumnCount = 1;
			DataGridViewHelper.SelectCell(DataGrid, 0, 0, false);
		}

		#endregion

		#region event routed methods

		/// <summary>
		/// 測定データ参照処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonDataView_Click(object sender, RoutedEventArgs e)
		{
			int index = DataGrid.SelectedIndex;
			if (index < 0)
			{
				return;
			}
			// Cell text is read from the generated row, so a row whose container has not been
			// generated yields null and the click does nothing.
			DataGridRow data_row = DataGrid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
			if (data_row == null)
			{
				return;
			}
			// Column 1 holds the record key and column 2 the customer ID; changing the column
			// order in ColumnDefs would silently pass the wrong values.
			var textMapKey =
				(TextBlock)this.DataGrid.Columns[1].GetCellContent(data_row);
			string mapKey = textMapKey.Text;
			var textCustId =
				(TextBlock)this.DataGrid.Columns[2].GetCellContent(data_row);
			string custId = textCustId.Text;
			DataViewWindow win = new DataViewWindow();
			var vm = win.DataContext as DataViewWindowViewModel;
			vm.WorkingCustId = custId;
			vm.WorkingMapKey = mapKey;
			// Opens the viewer on stored data rather than a live measurement.
			vm.ViewMode = DataViewWindowViewModel.VMode.DATA;
			vm.ProcMode = DataViewWindowViewModel.PMode.OFFLINE;
			win.Owner = Window.GetWindow(this);
			// The child takes this window's maximized or normal state, and this window adopts the
			// owner's state when the dialog closes.
			win.WindowState = this.WindowState;
			win.ShowDialog();
			this.WindowState = this.Owner.WindowState;
			// Restores the selection and focus to the row the user acted on.
			DataGridViewHelper.SelectCell(DataGrid, index, 0, false);
		}

		/// <summary>
		/// 測定データCSV出力処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonDataOut_Click(object sender, RoutedEventArgs e)
		{
			int index = DataGrid.SelectedIndex;
			if (index < 0)
			{
				return;
			}
			DataGridRow data_row = DataGrid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
			if (data_row == null)
			{
				return;
			}
			var textMapKey =
				(TextBlock)this.DataGrid.Columns[1].GetCellContent(data_row);
			string mapKey = textMapKey.Text;
			var textCustId =
				(TextBlock)this.DataGrid.Columns[2].GetCellContent(data_row);
			string custId = textCustId.Text;
			MainWindow.WriteCSV(this, custId, mapKey);
			DataGridViewHelper.SelectCell(DataGrid, index, 0, false);
		}

		/// <summary>
		/// サンプリング情報参照処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonSelLabelDef_Click(object sender, RoutedEventArgs e)
		{
			int index = DataGrid.SelectedIndex;
			if (index < 0)
			{
				return;
			}
			DataGridRow data_row = DataGrid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
			if (data_row == null)
			{
				return;
			}
			var textMapKey =
				(TextBlock)this.DataGrid.Columns[1].GetCellContent(data_row);
			string mapKey = textMapKey.Text;
			var textCustId =
				(TextBlock)this.DataGrid.Columns[2].GetCellContent(data_row);
			string custId = textCustId.Text;
			var idialog = new SamplingInfoDialog();
			var vm = idialog.DataContext as SamplingInfoDialogViewModel;
			// Uses EDIT mode but with editing disabled, so the dialog only displays the sampling
			// info.
			vm.ProcMode = SamplingInfoDialogViewModel.Mode.EDIT;
			vm.Editable = false;
			vm.WorkingCustId = custId;
			vm.WorkingMapKey = mapKey;
			idialog.Owner = Window.GetWindow(this);
			idialog.ShowDialog();
			// The table is reloaded only when the dialog reports OK.
			if (vm.ProcResult == SamplingInfoDialogViewModel.Result.OK)
			{
				this.vm.ShowTable();
			}
			DataGridViewHelper.SelectCell(DataGrid, index, 0, false);
		}

		/// <summary>
		/// データ削除処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonDelete_Click(object sender, RoutedEventArgs e)
		{
			int index = DataGrid.SelectedIndex;
			if (index < 0)
			{
				return;
			}
			DataGridRow data_row = DataGrid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
			if (data_row == null)
			{
				return;
			}
			var textDataKey =
				(TextBlock)this.DataGrid.Columns[1].GetCellContent(data_row);
			string dataKey = textDataKey.Text;
			var textCustId =
				(TextBlock)this.DataGrid.Columns[2].GetCellContent(data_row);
			string custId = textCustId.Text;

			// The delete button's label decides the operation: if it matches the compress text,
			// data is compressed rather than deleted, and the confirmation text changes to match.
			bool compress = ((TextBlock)ButtonDelete.Content).Text
				== Dchecker.Properties.Resources.BtnCDataCompress;
			bool hasSampData = false;        // サンプリングテータフォルダの有無

			MessageBoxEx dialog = new MessageBoxEx();
			if (compress)
			{
				// サンプリング情報を取得
				var ci = Models.FileIO.GetInstance().ReadCustomerInfo(custId);
				var smpInfo = Models.FileIO.GetInstance().ReadSampInfo(ci, dataKey);

				var folder_path = Models.FileIO.GetInstance().GetSampInfoFolder(smpInfo);
				// Looks for sampling data files in the first subfolder of the sampling info
				// folder; only that subfolder is checked, and a missing folder leaves hasSampData
				// false.
				if (System.IO.Directory.Exists(folder_path))
				{
					var folders = System.IO.Directory.GetDirectories(folder_path);
					if (folders != null && folders.Length != 0)
					{
						// テスト日フォルダ直下にサンプリングデータの有無確認
						var files = System.IO.Directory.GetFiles(folders[0], "??????????????_SamplingData.dat");
						if (files != null && files.Length != 0)
						{
							hasSampData = true;
						}
					}
				}

				if (hasSampData)
				{
					dialog.TextBlock.Inlines.Add(Dchecker.Properties.Resources.DlgMsg026);
				}
				else
				{
					dialog.TextBlock.Inlines.Add(Dchecker.Properties.Resources.DlgMsg027);
				}
			}
			else
			{
				dialog.TextBlock.Inlines.Add(Dchecker.Properties.Resources.DlgMsg004);
			}

			dialog.Owner = Window.GetWindow(this);
			dialog.WindowStartupLocation =
				System.Windows.WindowStartupLocation.CenterOwner;
			dialog.Button = System.Windows.MessageBoxButton.OKCancel;
			dialog.Image = System.Windows.MessageBoxImage.Question;
			// Preset to No so that closing the dialog without pressing OK counts as a refusal.
			dialog.Result = MessageBoxResult.No;
			dialog.ShowDialog();
			if (dialog.Result == MessageBoxResult.OK)
			{
				Mouse.OverrideCursor = Cursors.Wait;
				// ProgressBarWindow runs the removal on a background worker, and ShowDialog
				// returns only once that work has finished, so the table reload below sees the
				// result.
				ProgressBarWindow process = new ProgressBarWindow(Dchecker.Properties.Resources.LblProcessing,
					new Action(() =>
					{
						vm.RemoveSampData(
							custId,
							dataKey,
							compress
						);
					}));
				process.Owner = Window.GetWindow(this);
				process.WindowStartupLocation =
					System.Windows.WindowStartupLocation.CenterOwner;
				process.ShowDialog();
				Mouse.OverrideCursor = null;
				// テーブル再読込
				this.vm.ShowTable();
			}
			DataGridViewHelper.SelectCell(DataGrid, index, 0, false);
		}

		/// <summary>
		/// 戻る処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonCancel_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// 画面キー押下イベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Enter:
				case Key.F1:
					// Enter and F1 are always marked handled, even when the view button is
					// disabled, so Enter never reaches the grid.
					e.Handled = true;
					if (ButtonDataView.IsEnabled)
					{
						this.ButtonDataView.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
					}
					break;


				// F2 and F9/Delete are marked handled only when their button is enabled; F3 and
				// Escape are never marked handled.
				case Key.F2:
					if (ButtonDataOut.IsEnabled)
					{
						this.ButtonDataOut.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
						e.Handled = true;
					}
					break;
				case Key.F3:
					if (ButtonSelLabelDef.IsEnabled)
					{
						this.ButtonSelLabelDef.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
					}
					break;
				case Key.F9:
				case Key.Delete:
					if (ButtonDelete.IsEnabled)
					{
						this.ButtonDelete.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
						e.Handled = true;
					}
					break;
				case Key.Escape:
					if (ButtonCancel.IsEnabled)
					{
						this.ButtonCancel.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// データグリッド ダブルクリック時のイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			this.ButtonDataView.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
		}

		/// <summary>
		/// データグリッド ソート時のイベントです
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
		{
			// Shows a wait cursor while the grid sorts; it is cleared in DataGrid_LayoutUpdated.
			Mouse.OverrideCursor = Cursors.Wait;
		}

		/// <summary>
		/// データグリッド描画完了イベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DataGrid_LayoutUpdated(object sender, EventArgs e)
		{
			// LayoutUpdated fires after every layout pass, so any cursor override, including the
			// sorting one, is cleared on the next pass.
			Mouse.OverrideCursor = null;
		}
		#endregion
	}
}
