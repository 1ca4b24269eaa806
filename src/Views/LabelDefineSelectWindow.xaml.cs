/*
 * Runs a window that lists label define entries from the view model's data table in a DataGrid,
 * and lets the user add, edit, rename, delete, replicate and zip them through buttons, function
 * keys, cell edits and right-clicks. Most handlers read the selected row, either from grid cells
 * (columns 2, 3, 4, 5 and 9) or from vm.DataTableSource at the same index, then call the view
 * model and refresh with vm.ShowTable(true). A wait cursor set through Mouse.OverrideCursor also
 * works as a "refresh pending" signal: DataGrid_LayoutUpdated calls ShowTable whenever it finds
 * the override set, then clears it. Zipping writes .ldd files, scans the conv folders into six
 * lists and packs each list into its own zip through a temporary folder. The static
 * SettingDialog.NeedVaccum flag set by Delete decides whether closing the window offers to
 * compress the database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Dchecker.Views
{
	public partial class LabelDefineSelectWindow : Window
	{
		/// <summary>
		/// Cast from DataContext in the constructor; every handler below reaches the data table and
		/// the database through it.
		/// </summary>
		private Dchecker.ViewModels.LabelDefineSelectWindowViewModel vm;

		/// <summary>
		/// Re-entry guard for DataGrid_CellEditEnding: it is true only while the rename
		/// confirmation box is open, so a nested end-of-edit raised meanwhile just clears it and
		/// returns.
		/// </summary>
		private bool cellEditCanceled;
		/// <summary>
		/// Name used to reselect a row after the table is rebuilt; ButtonAdd_Click sets it only
		/// after a successful insert, and the rename path in DataGrid_CellEditEnding also sets it.
		/// </summary>
		private string lastSelectedName = "";

		public LabelDefineSelectWindow()
		{
			// Must run first, because DataContext, DataGrid and the buttons come from the XAML and
			// are read on the next lines.
			InitializeComponent();

			vm = this.DataContext as Dchecker.ViewModels.LabelDefineSelectWindowViewModel;
			// The data load is deferred until the window has rendered, so it runs after the
			// columns below are set up.
			ContentRendered += (sender, e) => vm.Initialize();
			// Columns are built from vm.ColumnDefs; the hard-coded indexes used throughout (1, 2,
			// 3, 4, 5, 6 and 9) depend on this column order.
			DataGridViewHelper.SetupColumns(ref this.DataGrid, vm.ColumnDefs);

			//	Basic Settings
			DataGrid.FrozenColumnCount = 1;
			// The wait cursor set after this line is cleared by DataGrid_LayoutUpdated, which also
			// triggers the first ShowTable refresh.
			DataGridViewHelper.SelectCell(DataGrid, 0, 0);
			//	Basic Settings - end
			System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
		}

		/// <summary>
		/// Adds a new entry named by TextBoxNewName. The protocol and locale start from the view
		/// model's filter selection and are replaced by the selected row's values when that row has
		/// a generated container. The entry is checked for an invalid name, reference rules and
		/// duplicates, then confirmed, inserted, refreshed and reselected.
		/// </summary>
		private void ButtonAdd_Click(object sender, RoutedEventArgs e)
		{
			string filename = TextBoxNewName.Text;
			// An empty box does nothing and shows no message.
			if (string.IsNullOrEmpty(filename)) return;

			// Any character that Windows does not allow in a file name rejects the input; for
			// example, "a/b" or "a:b" shows the warning.
			if (filename.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
			{
				MessageBoxEx messageBox = new MessageBoxEx();
				messageBox.TextBlock.Inlines.Add("Invalid filename.");
				messageBox.Owner = Window.GetWindow(this);
				messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				messageBox.Button = MessageBoxButton.OK;
				messageBox.Image = MessageBoxImage.Warning;
				messageBox.Result = MessageBoxResult.OK;
				messageBox.ShowDialog();

				return;
			}

			string protocol = vm.GetSelectedProtocol();
			string locale = vm.GetSelectedLocale();
			// Without a usable selected row, these stay empty and the filter values above are used
			// as they are.
			string fullOrSimp = "";
			string reference = "";

			int selectedIndex = this.DataGrid.SelectedIndex;
			if (selectedIndex >= 0)
			{
				// ContainerFromIndex returns null for a row the virtualizing grid has not
				// realized; the filter defaults then stay in place.
				var dataGridRow = this.DataGrid.ItemContainerGenerator.ContainerFromIndex(selectedIndex) as DataGridRow;
				if (dataGridRow != null)
				{
					// Column 2 is the protocol, 3 the locale, 4 the full/simple flag and 9 the
					// ident, matching the ItemArray positions read in GetSelectedFilePath.
					protocol = (this.DataGrid.Columns[2].GetCellContent(dataGridRow) as TextBlock).Text;
					locale = (this.DataGrid.Columns[3].GetCellContent(dataGridRow) as TextBlock).Text;
					fullOrSimp = (this.DataGrid.Columns[4].GetCellContent(dataGridRow) as TextBlock).Text;
					reference = (this.DataGrid.Columns[9].GetCellContent(dataGridRow) as TextBlock).Text;
				}
			}

			//	Prohibited to duplicate reference stuff
			if (CheckBoxReference.IsChecked == true)
			{
				// When the reference box is checked, the add needs a concrete protocol and locale
				// and a selected row with an ident; otherwise it returns without a message.
				if (protocol == "All") return;
				if (locale == "All") return;
				if (string.IsNullOrEmpty(reference)) return;
			}
			//	Prohibited to duplicate reference stuff - end

			//	Prohibited to have same label define name
			Dchecker.Models.LabelDefineNamesDB labelDefineNamesDB = new Dchecker.Models.LabelDefineNamesDB();
			// The duplicate check is keyed on protocol, locale, name and full/simple together, so
			// the same name under another protocol or locale is accepted.
			var record = labelDefineNamesDB.SelectByProtocol(protocol, locale, filename, fullOrSimp);
			if (record != null && record.Rows.Count > 0)
			{
				MessageBoxEx messageBox = new MessageBoxEx();
				messageBox.TextBlock.Inlines.Add("Duplicated filename.");
				messageBox.Owner = Window.GetWindow(this);
				messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				messageBox.Button = MessageBoxButton.OK;
				messageBox.Image = MessageBoxImage.Warning;
				messageBox.Result = MessageBoxResult.OK;
				messageBox.ShowDialog();

				return;
			}
            //	Prohibited to have same label define name - end

            Dchecker.Models.LocaleIdent ident = Dchecker.Models.FileIO.GetLocaleIdentFromLocString(locale, fullOrSimp);

			//	Confirm
			string check = "Protocol=" + protocol + System.Environment.NewLine;
			check += "Language=" + locale;
			// A non-empty flag starting with "F" appends "(Full)", and any other non-empty flag
			// appends "(Simple)"; for example, locale "X" with "S" reads "Language=X(Simple)".
			if (string.IsNullOrEmpty(fullOrSimp)) check += "";
			else check += fullOrSimp.StartsWith("F") ? "(Full)" : "(Simple)";
			check += System.Environment.NewLine + "File name=" + filename;

			MessageBoxEx messageBox2 = new MessageBoxEx();
			messageBox2.TextBlock.Inlines.Add(check + System.Environment.NewLine + "Add this file. Proceed?");
			messageBox2.Owner = Window.GetWindow(this);
			messageBox2.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			messageBox2.Button = MessageBoxButton.OKCancel;
			messageBox2.Image = MessageBoxImage.Question;
			// Result starts as No, so any outcome other than OK left by the dialog cancels the
			// add.
			messageBox2.Result = MessageBoxResult.No;
			messageBox2.ShowDialog();

			if (messageBox2.Result != MessageBoxResult.OK) return;
			//	Confirm - end

			System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
			// A failure is reported; lastSelectedName is set only after a successful insert, so
			// the reselect below then falls back to the previous name.
			try
			{
				// The reference flag comes from the checkbox; ButtonReplicate_Click calls the same
				// method with true for both flags.
				vm.InsertNewData(protocol, locale, filename, fullOrSimp, reference, (CheckBoxReference.IsChecked==true), false);
				this.lastSelectedName = filename;
			}
			catch (Exception) { new MessageBoxEx() { TextBlock = { Inlines = { "Failed to add this file." } }, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner, Button = MessageBoxButton.OK, Image = MessageBoxImage.Hand, Result = MessageBoxResult.OK }.ShowDialog(); }

			this.vm.ShowTable(true);
			// The row is found by its four key values after the rebuild, so the new entry is
			// selected even if sorting moved it; rows that are not realized are not searched.
			this.DataGrid_SelectRow(protocol, locale, fullOrSimp, this.lastSelectedName);
		}

		/// <summary>
		/// Opens LabelDefineEditWindow for the selected visible row, then refreshes and reselects
		/// by index. It does nothing while the name cell is being edited.
		/// </summary>
		private void ButtonEdit_Click(object sender, RoutedEventArgs e)
		{
			//	Check if a target line is selected
			int selectedIndex = this.DataGrid.SelectedIndex;
			if (selectedIndex < 0) return;

			var dataGridRow = this.DataGrid.ItemContainerGenerator.ContainerFromIndex(selectedIndex) as DataGridRow;
			if (dataGridRow == null) return;

			// A collapsed or hidden row is treated as no selection.
			if (dataGridRow.Visibility != Visibility.Visible) return;
			//	Check if a target line is selected - end

			//	Get Info
			string protocol = (this.DataGrid.Columns[2].GetCellContent(dataGridRow) as TextBlock).Text;
			string region = (this.DataGrid.Columns[3].GetCellContent(dataGridRow) as TextBlock).Text;
			string fullOrSimp = (this.DataGrid.Columns[4].GetCellContent(dataGridRow) as TextBlock).Text;

			string convFileName = "";
			// A TextBox in column 5 means the name cell is in edit mode, so no edit window is
			// opened while a rename is in progress.
			if (this.DataGrid.Columns[5].GetCellContent(dataGridRow).GetType() == typeof(TextBox))
			{
				return;
			}
			else
			{
				convFileName = (this.DataGrid.Columns[5].GetCellContent(dataGridRow) as TextBlock).Text;
            }
			//	Get Info - end


			LabelDefineEditWindow newWindow = new LabelDefineEditWindow();
			Dchecker.ViewModels.LabelDefineEditWindowViewModel newVm = newWindow.DataContext as Dchecker.ViewModels.LabelDefineEditWindowViewModel;
			newVm.WorkingProtocol = protocol;
			newVm.WorkingRegion = region;
			newVm.WorkingLabelDefineName = convFileName;
			newVm.WorkingFullSimple = fullOrSimp;

			// Index -1 selects the grid's current row; checkedOnly is false, so the checkbox state
			// does not matter, and lddFile is false, so the path ends in ".txt".
			newVm.WorkingFilePath = GetSelectedFilePath(-1, false, false);

			//	For table update
			newVm.WorkingIdent = (this.DataGrid.Columns[9].GetCellContent(dataGridRow) as TextBlock).Text;

			newWindow.Owner = Window.GetWindow(this);
			// Copies the window state so that a maximized window opens a maximized editor.
			newWindow.WindowState = this.WindowState;
			newWindow.ShowDialog();

			this.vm.ShowTable(true);
			// Reselection is by index, not by name, so it lands on whatever row now holds that
			// position.
			DataGridViewHelper.SelectCell(this.DataGrid, selectedIndex, 0);
		}

		private void ButtonZipAll_Click(object sender, RoutedEventArgs e)
		{
			// all = true packages every row that has a file name, whatever its checkbox state.
			Zipping(true);
		}

		private void ButtonZipSel_Click(object sender, RoutedEventArgs e)
		{
			// all = false limits the package to rows whose checkbox status is set, because Zipping
			// passes !all as checkedOnly.
			Zipping(false);
		}

		/// <summary>
		/// Deletes the selected visible row after confirmation. Unlike Edit, it also accepts a row
		/// whose name cell is being edited and uses the text typed so far.
		/// </summary>
		private void ButtonDelete_Click(object sender, RoutedEventArgs e)
		{
			//	Check if a target line is selected
			int selectedIndex = this.DataGrid.SelectedIndex;
			if (selectedIndex < 0) return;

			var dataGridRow = this.DataGrid.ItemContainerGenerator.ContainerFromIndex(selectedIndex) as DataGridRow;
			if (dataGridRow == null) return;

			if (dataGridRow.Visibility != Visibility.Visible) return;
			//	Check if a target line is selected - end

			//	Get Info
			string protocol = (this.DataGrid.Columns[2].GetCellContent(dataGridRow) as TextBlock).Text;
			string region = (this.DataGrid.Columns[3].GetCellContent(dataGridRow) as TextBlock).Text;
			string fullOrSimp = (this.DataGrid.Columns[4].GetCellContent(dataGridRow) as TextBlock).Text;

			string convFileName;
			// In edit mode the cell holds a TextBox, so the name is read from it instead of a
			// TextBlock.
			if (this.DataGrid.Columns[5].GetCellContent(dataGridRow).GetType() == typeof(TextBox))
			{
				convFileName = (this.DataGrid.Columns[5].GetCellContent(dataGridRow) as TextBox).Text;
			}
			else
			{
				convFileName = (this.DataGrid.Columns[5].GetCellContent(dataGridRow) as TextBlock).Text;
			}
			//	Get Info - end


			//	Confrim
			string msg = "Protocol=" + protocol;
			msg += " Region=" + region;
			if (string.IsNullOrEmpty(fullOrSimp)) msg += "";
			else msg += fullOrSimp.StartsWith("F") ? "(Full)" : "(Simple)";
			msg += System.Environment.NewLine + "[" + convFileName + "]";

			MessageBoxEx messageBox = new MessageBoxEx();
			messageBox.TextBlock.Inlines.Add("Deletes the selected data. Proceed?" + System.Environment.NewLine + msg);
			messageBox.Owner = Window.GetWindow(this);
			messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			messageBox.Button = MessageBoxButton.OKCancel;
			messageBox.Image = MessageBoxImage.Question;
			messageBox.Result = MessageBoxResult.No;
			messageBox.ShowDialog();

			if (messageBox.Result == MessageBoxResult.OK)
			{
				try
				{
					string filePath = GetSelectedFilePath(-1, false, false);
					// The row is removed by its four key values, not by index.
					vm.RemoveDataTableRow(protocol, region, convFileName, fullOrSimp);
					// A static flag that Window_Closing reads to offer compressing the database
					// file.
					SettingDialog.NeedVaccum = true;
				}
				catch (Exception) { }

				if (this.DataGrid != null) this.vm.ShowTable(true);
			}
			// Runs whether or not the delete was confirmed; after a delete, the same index selects
			// the row that moved into that place.
			DataGridViewHelper.SelectCell(this.DataGrid, selectedIndex, 0);
			//	Confrim - end
		}

		private void ButtonExit_Click(object sender, RoutedEventArgs e)
		{
			// Closing goes through Window_Closing, so the exit confirmation also applies to the
			// Exit button and F12.
			this.Close();
		}

		/// <summary>
		/// Asks to exit, and cancels the close unless the answer is OK. After a delete it then
		/// offers to compress the database.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			//	Confirm
			MessageBoxEx messageBox = new MessageBoxEx();
			messageBox.TextBlock.Inlines.Add("Exit Application?");
			messageBox.Owner = Window.GetWindow(this);
			messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			messageBox.Button = MessageBoxButton.OKCancel;
			messageBox.Image = MessageBoxImage.Question;
			// Unlike the other confirmations, this one starts as OK, so a dialog that leaves
			// Result untouched lets the window close.
			messageBox.Result = MessageBoxResult.OK;
			messageBox.ShowDialog();

			if (messageBox.Result != MessageBoxResult.OK)
			{
				e.Cancel = true;
				return;
			}
			//	Confirm - end

			if (SettingDialog.NeedVaccum == true)
			{
				MessageBoxEx messageBox2 = new MessageBoxEx();
				messageBox2.TextBlock.Inlines.Add("Do you want to compress the LabelDefine.db file?");
				messageBox2.Owner = Window.GetWindow(this);
				messageBox2.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				messageBox2.Button = MessageBoxButton.YesNo;
				messageBox2.Image = MessageBoxImage.Question;
				// With Yes/No buttons, the preset OK never equals Yes, so only an explicit Yes
				// starts the compaction.
				messageBox2.Result = MessageBoxResult.OK;
				messageBox2.ShowDialog();

				if (messageBox2.Result == MessageBoxResult.Yes)
				{
					Dchecker.Models.LabelDefineDB labelDefineDB = new Dchecker.Models.LabelDefineDB();
					labelDefineDB.ExecuteVaccum();
				}
			}
		}

		private void ButtonConfig_Click(object sender, RoutedEventArgs e)
		{
			// No ShowTable refresh follows this dialog, unlike the settings dialog below.
			LabelDefineConfigWindow newWindow = new LabelDefineConfigWindow();

			newWindow.Owner = Window.GetWindow(this);
			newWindow.WindowState = this.WindowState;
			newWindow.ShowDialog();
		}

		private void ButtonSetting_Click(object sender, RoutedEventArgs e)
		{
			SettingDialog dlg = new SettingDialog();
			dlg.Owner = Window.GetWindow(this);
			dlg.WindowState = this.WindowState;
			dlg.ShowDialog();

			// Settings can change what the table shows, so it is rebuilt after the dialog closes.
			this.vm.ShowTable(true);
		}

		/// <summary>
		/// Copies the checked rows into the replication region chosen in the view model. All
		/// checked rows must share one source region, which may be neither the AU(S) region nor the
		/// target region; the first failing check is reported and stops the copy.
		/// </summary>
		private void ButtonReplicate_Click(object sender, RoutedEventArgs e)
		{
			System.Collections.Generic.List<string> idList = new List<string>();
			System.Collections.Generic.List<string> regionList = new List<string>();
			System.Collections.Generic.List<string> fileList = new List<string>();

			int rowCount = vm.DataTableSource.Rows.Count;
			for (int row = 0; row < rowCount; row++)
			{
				string ident = "";
				string region = "";
				// checkedOnly is true, so only rows whose checkbox status is set return a path;
				// the others return null and are skipped.
				string filePath = GetSelectedFilePath(row, ref ident, ref region, true, false);
				if (!string.IsNullOrEmpty(filePath))
				{
					var assumedIdent = Dchecker.Models.FileIO.GetLocaleIdentFromPathString(filePath);
					// A path identified as AuSimp has its region replaced by the AuSimp region, so
					// the check below can reject it.
					if (assumedIdent == Dchecker.Models.LocaleIdent.AuSimp)
					{
						region = Dchecker.Models.FileIO.GetRegionFromLocaleIdent(Dchecker.Models.LocaleIdent.AuSimp, false);
                    }

					// idList and fileList stay parallel, one entry per checked row at the same
					// index; the loop below depends on that.
					idList.Add(ident);
					fileList.Add(filePath);
					// regionList holds distinct regions only; for example, three checked rows in
					// regions A, A and B give [A, B] and fail with "Multiple region selected."
					if (!regionList.Contains(region)) regionList.Add(region);
				}
			}
			//	AU(F) and AU(S) uses the same standard for replication. So Convert it into one reference (AU(S))
			string result = "";
			// Each later check runs only while result is still empty, so only the first problem
			// found is reported.
			if (idList.Count == 0) result = "Not selected.";
			if (string.IsNullOrEmpty(result) && regionList.Contains(Dchecker.Models.FileIO.GetRegionFromLocaleIdent(Dchecker.Models.LocaleIdent.AuSimp, false))) result = "AU(S) selected.";
			if (string.IsNullOrEmpty(result) && regionList.Count != 1) result = "Multiple region selected.";
			// With exactly one source region left, copying into that same region is refused.
			if (string.IsNullOrEmpty(result) && regionList[0] == vm.GetSelectedReplication()) result = "Same replication region.";

			MessageBoxEx messageBox = new MessageBoxEx();

			if (!string.IsNullOrEmpty(result))
			{
				messageBox.TextBlock.Inlines.Add(result);
				messageBox.Owner = Window.GetWindow(this);
				messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				messageBox.Button = MessageBoxButton.OK;
				messageBox.Image = MessageBoxImage.Hand;
				messageBox.Result = MessageBoxResult.OK;
				messageBox.ShowDialog();

				return;
			}

			messageBox.TextBlock.Inlines.Add("Repliate the selected data. Proceed?");
			messageBox.Owner = Window.GetWindow(this);
			messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			messageBox.Button = MessageBoxButton.OKCancel;
			messageBox.Image = MessageBoxImage.Question;
			messageBox.Result = MessageBoxResult.No;
			messageBox.ShowDialog();

			if (messageBox.Result == MessageBoxResult.OK)
			{
				try 
				{
					for (int i = 0; i < fileList.Count; i++)
					{
						string filePath = fileList[i];
						string fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
						string ident = idList[i];

						string protocol = "";
						string locale = "";
						// The protocol is derived from the file path, not from the table row; the
						// locale filled through ref is not used afterwards.
						protocol = Dchecker.Models.FileIO.GetProtocolFromPathString(filePath, ref locale);
						string fullOrSimp = "";

						string newRegion = vm.GetSelectedReplication();
						// A target region of "AU" gets the full flag "F", and every other region
						// keeps an empty flag.
						if (newRegion == "AU") fullOrSimp = "F";

						// The source ident is passed as the reference, and both flags are true
						// here, unlike the single add in ButtonAdd_Click.
						vm.InsertNewData(protocol, newRegion, fileName, fullOrSimp, ident, true, true);
					}
				}
				// The rows before the failing one stay replicated.
				catch (Exception) { new MessageBoxEx() { TextBlock = { Inlines = { "Replication failed. Some of the selected data was not replicated." } }, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner, Button = MessageBoxButton.OK, Image = MessageBoxImage.Hand, Result = MessageBoxResult.OK }.ShowDialog(); }

				this.vm.ShowTable(true);
			}
		}

		/// <summary>
		/// Convenience overload that discards the ident and region outputs.
		/// </summary>
		public string GetSelectedFilePath(int row, bool checkedOnly = false, bool lddFile = false)
		{
			string ident = "";
			string region = "";
			return GetSelectedFilePath(row, ref ident, ref region, checkedOnly, lddFile);
		}
		/// <summary>
		/// Builds the conv file path for a row of vm.DataTableSource, not of the grid cells, and
		/// also returns the row's ident (column 9) and region (column 3). Returns null when there
		/// is no table, when the row is past the end or unselected, when the name is empty, or when
		/// checkedOnly is set and the row's checkbox status is off.
		/// </summary>
		public string GetSelectedFilePath(int row, ref string ident, ref string region, bool checkedOnly = false, bool lddFile = false)
		{
			if (vm.DataTableSource == null) return null;
			// The bound is checked before -1 is mapped to the selection, so index -1 always passes
			// this test.
			if (row >= vm.DataTableSource.Rows.Count) return null;
			// -1 means "use the grid's selection"; with nothing selected SelectedIndex is -1 and
			// the next line returns null.
			if (row == -1) row = this.DataGrid.SelectedIndex;
			if (row < 0) return null;

			string protocol = vm.GetSelectedProtocol();
			string locale = vm.GetSelectedLocale();
			string convFileName = "";
			string fullOrSimp = "";
			var dataRow = vm.DataTableSource.Rows[row];
			protocol = dataRow.ItemArray[2].ToString();
			locale = dataRow.ItemArray[3].ToString();
			convFileName = dataRow.ItemArray[5].ToString();
			fullOrSimp = dataRow.ItemArray[4].ToString();
			ident = dataRow.ItemArray[9].ToString();

			region = dataRow.ItemArray[3].ToString();

			// A row without a name never yields a path, even when it is not filtered by its
			// checkbox.
			if (string.IsNullOrEmpty(convFileName) || (checkedOnly && !vm.GetCheckBoxStatus(ident))) return null;

            Dchecker.Models.LocaleIdent localeIdent = Dchecker.Models.FileIO.GetLocaleIdentFromLocString(locale, fullOrSimp);
			// The full/simple flag overrides the locale: any value starting with "F" forces AuFull
			// and "S" forces AuSimp, whatever the locale column says.
			if (fullOrSimp.StartsWith("F")) localeIdent = Dchecker.Models.LocaleIdent.AuFull;
			else if (fullOrSimp.StartsWith("S")) localeIdent = Dchecker.Models.LocaleIdent.AuSimp;
			// For example, a row named "n1" with lddFile false gives "<conv folder>" + separator +
			// "n1.txt", and with lddFile true gives "n1.ldd".
			return Dchecker.Models.FileIO.GetInstance().GetConvFolderForLabelEditor(localeIdent, protocol, Dchecker.Models.FileIO.GetLocStringFromLocaleIdent(localeIdent)) + System.IO.Path.DirectorySeparatorChar + convFileName + (lddFile ? ".ldd" : ".txt");
		}

		/// <summary>
		/// Maps function keys to buttons: F1 Add, F2 Edit, F4 zip all, F5 zip selected, F9 Delete
		/// and F12 Exit. Raising ClickEvent runs the same handlers as a mouse click, and a disabled
		/// button (for example, during a cell edit) ignores its key; other keys pass through
		/// unhandled.
		/// </summary>
		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case System.Windows.Input.Key.F1:
					if (!this.ButtonAdd.IsEnabled) break;
					this.ButtonAdd.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
					break;

				case System.Windows.Input.Key.F2:
					if (!this.ButtonEdit.IsEnabled) break;
					this.ButtonEdit.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
					break;

				case System.Windows.Input.Key.F4:
					if (!this.ButtonZipAll.IsEnabled) break;
					this.ButtonZipAll.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
					break;

				case System.Windows.Input.Key.F5:
					if (!this.ButtonZipSel.IsEnabled) break;
					this.ButtonZipSel.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
					break;

				case System.Windows.Input.Key.F9:
					if (!this.ButtonDelete.IsEnabled) break;
					this.ButtonDelete.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
					break;

				case System.Windows.Input.Key.F12:
					if (!this.ButtonExit.IsEnabled) break;
					this.ButtonExit.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
					break;
			}
		}

		/// <summary>
		/// A right-click on a cell acts on every selected row: column 1 toggles the checkbox value,
		/// column 4 flips "F" and "S", and column 5 copies the clicked name into the new-name box.
		/// An unselected clicked row is selected first, so a click outside the selection acts on
		/// that row alone.
		/// </summary>
		private void DataGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			int rowIndex = 0;
			int columnIndex = 0;
			DataGridViewHelper.GetValue(sender, e, ref rowIndex, ref columnIndex);

			var dataGrid = sender as DataGrid;
			var row = DataGridViewHelper.GetRow(dataGrid, rowIndex);
			if (row == null) return;

			// Assigning SelectedIndex replaces a multi-row selection with the clicked row only.
			if (!row.IsSelected) dataGrid.SelectedIndex = rowIndex;

			foreach (System.Data.DataRowView aRow in dataGrid.SelectedItems)
			{
				row = DataGridViewHelper.GetRow(dataGrid, dataGrid.Items.IndexOf(aRow));
				// Rows with no generated container still count, and only realized but hidden rows
				// are skipped.
				if (row == null || row.Visibility == Visibility.Visible)
				{
					if (columnIndex == 1)
					{
						DataRow dataRow = aRow.Row;
						var paraOldValue = vm.GetDataTableValue(dataRow, columnIndex).ToString();
						bool paraOldValueAsBool = false;
						// A value that fails to parse counts as false; for example, "True" becomes
						// false and an empty value becomes true.
						Boolean.TryParse(paraOldValue, out paraOldValueAsBool);
						vm.UpdateDataTableValue(dataRow, columnIndex, !paraOldValueAsBool);

						var id = dataRow["_Ident"].ToString();
						// The view model keeps a separate checkbox status by ident, and
						// GetSelectedFilePath reads that status; both are updated together.
						vm.SetCheckBoxStatus(id, !paraOldValueAsBool);
					}
					else if (columnIndex == 4)
					{
						DataRow dataRow = aRow.Row;
						var paraOldValue = vm.GetDataTableValue(dataRow, columnIndex).ToString();
						// An empty flag (a locale without full/simple) is left unchanged.
						if (!string.IsNullOrEmpty(paraOldValue))
						{
							paraOldValue = paraOldValue == "F" ? "S" : "F";
							vm.UpdateDataTableValue(dataRow, columnIndex, paraOldValue);
						}
					}
					else if (columnIndex == 5)
					{
						var paraOldValue = (string)DataGridViewHelper.GetValue(dataGrid, rowIndex, columnIndex);
						// The value comes from the clicked row, not from aRow, so every selected
						// row writes the same text.
						TextBoxNewName.Text = "copy - " + paraOldValue;
					}
				}
			}
		}

		/// <summary>
		/// Finishes a rename in the name column. The text is cleaned and trimmed. A name already
		/// used under the same protocol, locale and flag is silently reverted. A new name is
		/// confirmed, written to the table and the grid is rebuilt, and e.Cancel stops the grid's
		/// own commit. Every path past the re-entry guard re-enables the buttons.
		/// </summary>
		private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
            if (this.cellEditCanceled)
            {
                this.cellEditCanceled = false;
                return;
            }
            var dataGrid = sender as DataGrid;

			int rowIndex = e.Row.GetIndex();
			// DisplayIndex is used, so moving columns in the UI changes which column counts as 5.
			int columnIndex = e.Column.DisplayIndex;

			if (columnIndex == 5)
			{
				var originalGridValue = (string)e.EditingElement.GetValue(TextBox.TextProperty);
				// RemoveNgChar and Trim clean the name; the cleaned text is written back into the
				// editor only when it differs.
				var rowName = Dchecker.Models.FileIO.RemoveNgChar(originalGridValue).Trim();
				if (originalGridValue != rowName)
				{
					e.EditingElement.SetValue(TextBox.TextProperty, rowName);
				}

				// The comparison value is read from the cell one column to the right (index 6); an
				// unchanged name skips the database check and the dialog.
				var oldValue = (string)DataGridViewHelper.GetValue(dataGrid, rowIndex, columnIndex + 1);
				if (oldValue != rowName)
				{
					var oldProtocol = (string)DataGridViewHelper.GetValue(dataGrid, rowIndex, 2);
					var oldLocale = (string)DataGridViewHelper.GetValue(dataGrid, rowIndex, 3);
					var oldFullOrSimp = (string)DataGridViewHelper.GetValue(dataGrid, rowIndex, 4);
					Dchecker.Models.LabelDefineNamesDB labelDefineNamesDB = new Dchecker.Models.LabelDefineNamesDB();

					var record = labelDefineNamesDB.SelectByProtocol(oldProtocol, oldLocale, rowName, oldFullOrSimp);
					if (record != null && record.Rows.Count > 0)
					{
						// The name clashes with an existing entry, so the editor text goes back to
						// the comparison value without any message.
						e.EditingElement.SetValue(TextBox.TextProperty, oldValue);
					}
					else
					{
						// Set before the modal box because showing it can end the edit again; that
						// nested call then returns at the guard at the top.
						this.cellEditCanceled = true;

						MessageBoxEx messageBox2 = new MessageBoxEx();
						messageBox2.TextBlock.Inlines.Add("Are you sure you want to change the file name?");
						messageBox2.Owner = Window.GetWindow(this);
						messageBox2.WindowStartupLocation = WindowStartupLocation.CenterOwner;
						messageBox2.Button = MessageBoxButton.YesNo;
						messageBox2.Image = MessageBoxImage.Question;
						messageBox2.Result = MessageBoxResult.No;
						messageBox2.ShowDialog();
						var resultMessage = messageBox2.Result;

						this.cellEditCanceled = false;

						if (resultMessage != MessageBoxResult.Yes)
						{
							// On No, the editor text is restored and the edit ends normally.
							e.EditingElement.SetCurrentValue(TextBox.TextProperty, oldValue);
						}
						else
						{
							// The path is taken before the table update on the next lines, so it
							// still reflects the row's current name in the data table.
							string convFullPath = GetSelectedFilePath(-1);
							try
							{
								//	Update DB table
								DataGridRow dataGridRow = DataGridViewHelper.GetRow(dataGrid, rowIndex);
								var rowView = dataGridRow.Item as DataRowView;
								vm.UpdateDataTableValue(rowView.Row, columnIndex, rowName);
								this.lastSelectedName = System.IO.Path.GetFileNameWithoutExtension(convFullPath);
							}
							catch (Exception) { }

							if (this.DataGrid != null) this.vm.ShowTable(true);
							DataGridViewHelper.SelectCell(this.DataGrid, rowIndex, 0);
							// The table already holds the new name and the grid was rebuilt, so
							// the grid's own commit of the edit is cancelled.
							e.Cancel = true;
						}
					}
				}
			}
			Mouse.OverrideCursor = null;

			// The toolbar button groups are disabled by DataGrid_BeginningEdit and re-enabled
			// here; the re-entry return above leaves them to the outer call.
			ButtonsUpper.IsEnabled = true;
			ButtonsLower.IsEnabled = true;
		}

		/// <summary>
		/// Disabling the buttons also disables their function keys, because Window_PreviewKeyDown
		/// checks IsEnabled.
		/// </summary>
		private void DataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
		{
			ButtonsUpper.IsEnabled = false;
			ButtonsLower.IsEnabled = false;
		}

		private void DataGrid_MouseDoubleClick(Object sender, MouseButtonEventArgs e)
		{
		}

		private void ComboBoxSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// DataGrid can be null while InitializeComponent is still building the tree and raises
			// this event early.
			if (this.DataGrid != null)
			{
				// The grid template's first child is a Decorator that holds the ScrollViewer; the
				// view is scrolled to the top before the table is rebuilt for the new filter.
				Decorator decor = VisualTreeHelper.GetChild(this.DataGrid, 0) as Decorator;
				if (decor != null)
				{
					ScrollViewer scrollViewer = decor.Child as ScrollViewer;
					if (scrollViewer != null) scrollViewer.ScrollToTop();
				}
				this.vm.ShowTable(true);
			}
		}

		/// <summary>
		/// Selects the first realized row whose protocol, locale, flag and name all match; with no
		/// match the selection is left unchanged.
		/// </summary>
		private void DataGrid_SelectRow(string protocol, string locale, string fullOrSimp, string name)
		{
			DataGrid dataGrid = this.DataGrid;
			for (int i = 0; i < dataGrid.Items.Count; i++)
			{
				var rowData = dataGrid.Items[i] as DataRowView;
				var dataGridRow = DataGridViewHelper.GetRow(dataGrid, i);
				if (dataGridRow == null) continue;
				var rowDataProtocol = (string)rowData.Row["_Protocol"];
				var rowDataLocale = (string)rowData.Row["_Locale"];
				var rowDataFullOrSimp = (string)rowData.Row["_FullOrSimple"];
				var rowDataName = (string)rowData.Row["_LabelDefineName"];
				if (rowDataProtocol == protocol && rowDataLocale == locale && rowDataFullOrSimp == fullOrSimp && rowDataName == name)
				{
					DataGridViewHelper.SelectCell(this.DataGrid, i, 0);
					return;
				}
			}
		}

		/// <summary>
		/// Builds up to six zip packages in a chosen folder. It collects the rows' paths (checked
		/// rows only unless all is set), writes .ldd files from them, scans the conv folders into
		/// six lists and zips each list into its own target. Every early exit jumps to FINALIZE so
		/// the wait cursor is always cleared.
		/// </summary>
		private void Zipping(bool all)
		{
			System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

			#region define all lists
			List<string> selectedList = new List<string>();
			List<string> selectedListAuFull = new List<string>();
			List<string> selectedListAuSimp = new List<string>();
			List<string> selectedListApp = new List<string>();
			List<string> selectedListAppAuFull = new List<string>();
			List<string> selectedListAppAuSimp = new List<string>();
			#endregion
			List<string> idList = new List<string>();
			List<string> fileList = new List<string>();

			int rowCount = this.vm.DataTableSource.Rows.Count;
			for (int row = 0; row < rowCount; row++)
			{
				string ident = "";
				string region = "";
				// checkedOnly is !all, so a zip of the selection skips rows whose checkbox status
				// is off.
				var convFilePath = GetSelectedFilePath(row, ref ident, ref region, !all, false);
				if (!string.IsNullOrEmpty(convFilePath))
				{
					idList.Add(ident);
					fileList.Add(convFilePath);
				}
			}

			// With no usable rows, no folder dialog is shown.
			if (idList.Count == 0) goto FINALIZE;

			System.Windows.Forms.FolderBrowserDialog objDialog = new System.Windows.Forms.FolderBrowserDialog();
			objDialog.Description = "Please select the destination folder.";
			objDialog.Description += System.Environment.NewLine + "Dchecker3_LabelDefines.zip file will be created.";
			objDialog.SelectedPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
			// Anything but OK in the folder picker leaves without writing files.
			if (objDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) goto FINALIZE;


			var filename = "Dchecker3_LabelDefines";
			Dchecker.Models.FileIO.GetInstance();

			// The plain name, plus one suffix per locale kind from
			// GetAdditionalStringForLabelEditor, gives six target paths in the chosen folder.
			string targetFile = objDialog.SelectedPath + "\\" + filename + ".zip";
			string targetFileAuFull = objDialog.SelectedPath + "\\" + filename + Dchecker.Models.FileIO.GetAdditionalStringForLabelEditor(Dchecker.Models.LocaleIdent.AuFull) + ".zip";
			string targetFileAuSimp = objDialog.SelectedPath + "\\" + filename + Dchecker.Models.FileIO.GetAdditionalStringForLabelEditor(Dchecker.Models.LocaleIdent.AuSimp) + ".zip";
			string targetFileApp = objDialog.SelectedPath + "\\" + filename + Dchecker.Models.FileIO.GetAdditionalStringForLabelEditor(Dchecker.Models.LocaleIdent.EnShort) + ".zip";
			string targetFileAppAuFull = objDialog.SelectedPath + "\\" + filename + Dchecker.Models.FileIO.GetAdditionalStringForLabelEditor(Dchecker.Models.LocaleIdent.AuFullShort) + ".zip";
			string targetFileAppAuSimp = objDialog.SelectedPath + "\\" + filename + Dchecker.Models.FileIO.GetAdditionalStringForLabelEditor(Dchecker.Models.LocaleIdent.AuSimpShort) + ".zip";


			// If any of the six targets exists, one prompt covers overwriting all of them.
			if (System.IO.File.Exists(targetFile) || System.IO.File.Exists(targetFileAuFull) || System.IO.File.Exists(targetFileAuSimp)
					|| System.IO.File.Exists(targetFileApp) || System.IO.File.Exists(targetFileAppAuFull) || System.IO.File.Exists(targetFileAppAuSimp))
			{
				MessageBoxEx messageBox = new MessageBoxEx();
				messageBox.TextBlock.Inlines.Add("Target file already exists. Are you sure you want to overwrite it?");
				messageBox.Owner = Window.GetWindow(this);
				messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				messageBox.Button = MessageBoxButton.OKCancel;
				messageBox.Image = MessageBoxImage.Question;
				messageBox.Result = MessageBoxResult.No;
				messageBox.ShowDialog();

				if (messageBox.Result != MessageBoxResult.OK) goto FINALIZE;
			}
			//	Confirm while the same file has already existing - end

			new ProgressBarWindow("Generating Files ...", () =>
			{
				// The folders are cleaned before the .ldd files are generated from the parallel id
				// and path lists, and GetFileList then lists what the folders contain.
				this.vm.CleaningFolder();
				this.vm.GenerateLddFiles(idList, fileList);
			}) { Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();

			// The packaged lists come from scanning the conv folders, not from fileList, so they
			// hold whatever files are present there.
			var tempConvList = GetFileList(all);
			selectedList = tempConvList["All"];
			selectedListAuFull = tempConvList["AuFull"];
			selectedListAuSimp = tempConvList["AuSimp"];
			selectedListApp = tempConvList["App"];
			selectedListAppAuFull = tempConvList["AppAuFull"];
			selectedListAppAuSimp = tempConvList["AppAuSimp"];

			// The cursor is set again after the first progress window.
			Mouse.OverrideCursor = Cursors.Wait;

			var util = new Dchecker.Models.DataConvModel(new Dchecker.Models.SamplingInfo(""));
			// Packages that failed or lack a file; the worker fills this, and it is shown once the
			// worker ends.
			var failed = new HashSet<string>();
			new ProgressBarWindow("Zipping Files ...", () =>
			{
				// convList and targetFileList are parallel: list i is packed into target i.
				List<List<string>> convList = new List<List<string>>() { selectedList, selectedListAuFull, selectedListAuSimp, selectedListApp, selectedListAppAuFull, selectedListAppAuSimp };
				string[] targetFileList = new string[] { targetFile, targetFileAuFull, targetFileAuSimp, targetFileApp, targetFileAppAuFull, targetFileAppAuSimp };

				// The temporary folder sits under the process's current directory; it is cleared
				// before the loop and again after each package, so each zip holds only its own
				// list's files.
				string exPathTemp = System.IO.Directory.GetCurrentDirectory() + "\\~temp";
				if (System.IO.Directory.Exists(exPathTemp)) System.IO.Directory.Delete(exPathTemp, true);
				System.IO.Directory.CreateDirectory(exPathTemp);
				for (int i = 0; i < convList.Count; i++)
				{
					List<string> currentList = convList[i];
					try
					{
						string topFolder = "";
						foreach (string aFile in currentList)
						{
							var splittedFolders = aFile.Split(System.IO.Path.DirectorySeparatorChar);
							// For "C:\x\y\z\A\B\f.ldd" the segments are [C:, x, y, z, A, B,
							// f.ldd]: A and B name the locale folder inside Conv, and topFolder
							// becomes x; a path with fewer than six segments throws, and the outer
							// catch marks that package as failed.
							string localeFolder = exPathTemp + "\\Storage\\DataModule\\Conv\\" + splittedFolders[splittedFolders.Length - 3] + "\\" + splittedFolders[splittedFolders.Length - 2];
							string convFileName = System.IO.Path.GetFileName(aFile);
							// topFolder is overwritten for each file, so the last file in the list
							// decides it, and it stays empty for an empty list.
							topFolder = splittedFolders[splittedFolders.Length - 6];

							if (!System.IO.Directory.Exists(localeFolder)) System.IO.Directory.CreateDirectory(localeFolder);

							try
							{
								// A file that is missing or fails to copy is skipped; the package
								// is still written without it, and a failed copy is reported.
								if (System.IO.File.Exists(aFile)) System.IO.File.Copy(aFile, localeFolder + "\\" + convFileName);
							}
							catch (Exception) { failed.Add(targetFileList[i]); }
						}
						// Compress runs for each list, including an empty one, and packs the
						// temporary Storage folder into the target.
						Dchecker.Models.FileIO.Compress(exPathTemp + "\\Storage", targetFileList[i], this, "Dchecker3_resources", topFolder);
					}
					catch (Exception) { failed.Add(targetFileList[i]); }
					finally
					{
						if (System.IO.Directory.Exists(exPathTemp)) System.IO.Directory.Delete(exPathTemp, true);
					}
				}
			}) { Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
			// Shown only after the zipping window has closed, with one line per failed target.
			if (failed.Count > 0)
				new MessageBoxEx() { TextBlock = { Inlines = { "The zip file could not be written completely." + System.Environment.NewLine + string.Join(System.Environment.NewLine, failed) } }, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner, Button = MessageBoxButton.OK, Image = MessageBoxImage.Hand, Result = MessageBoxResult.OK }.ShowDialog();

		// Shared exit for the early jumps and the normal end, so the cursor override is always
		// removed.
		FINALIZE:
			Mouse.OverrideCursor = null;
		}

		/// <summary>
		/// Returns six lists of files found recursively in the conv folders: .ldd files for the En,
		/// AuFull and AuSimp folders, and .txt files for their short variants. A missing folder
		/// gives an empty list. The keys must match the ones Zipping reads, and the argument is not
		/// used in the scan.
		/// </summary>
		private Dictionary<string, List<string>> GetFileList(bool all)
		{
			List<string> selectedList = new List<string>();
			List<string> selectedListAuFull = new List<string>();
			List<string> selectedListAuSimp = new List<string>();

			List<string> selectedListApp = new List<string>();
			List<string> selectedListAppAuFull = new List<string>();
			List<string> selectedListAppAuSimp = new List<string>();

			string convFolderEn = Dchecker.Models.FileIO.GetInstance().GetConvFolderForLabelEditor(Dchecker.Models.LocaleIdent.En, null, null);
			if (System.IO.Directory.Exists(convFolderEn))
			{
				string[] files = System.IO.Directory.GetFiles(convFolderEn, "*.ldd", System.IO.SearchOption.AllDirectories);
				selectedList.AddRange(files);
			}

			string convFolderAuFull = Dchecker.Models.FileIO.GetInstance().GetConvFolderForLabelEditor(Dchecker.Models.LocaleIdent.AuFull, null, null);
			if (System.IO.Directory.Exists(convFolderAuFull))
			{
				string[] files = System.IO.Directory.GetFiles(convFolderAuFull, "*.ldd", System.IO.SearchOption.AllDirectories);
				selectedListAuFull.AddRange(files);
			}

			string convFolderAuSimp = Dchecker.Models.FileIO.GetInstance().GetConvFolderForLabelEditor(Dchecker.Models.LocaleIdent.AuSimp, null, null);
			if (System.IO.Directory.Exists(convFolderAuSimp))
			{
				string[] files = System.IO.Directory.GetFiles(convFolderAuSimp, "*.ldd", System.IO.SearchOption.AllDirectories);
				selectedListAuSimp.AddRange(files);
			}

			string convFolderEnShort = Dchecker.Models.FileIO.GetInstance().GetConvFolderForLabelEditor(Dchecker.Models.LocaleIdent.EnShort, null, null);
			if (System.IO.Directory.Exists(convFolderEnShort))
			{
				string[] files = System.IO.Directory.GetFiles(convFolderEnShort, "*.txt", System.IO.SearchOption.AllDirectories);
				selectedListApp.AddRange(files);
			}

			string convFolderAuFullShort = Dchecker.Models.FileIO.GetInstance().GetConvFolderForLabelEditor(Dchecker.Models.LocaleIdent.AuFullShort, null, null);
			if (System.IO.Directory.Exists(convFolderAuFullShort))
			{
				string[] files = System.IO.Directory.GetFiles(convFolderAuFullShort, "*.txt", System.IO.SearchOption.AllDirectories);
				selectedListAppAuFull.AddRange(files);
			}

			string convFolderAuSimpShort = Dchecker.Models.FileIO.GetInstance().GetConvFolderForLabelEditor(Dchecker.Models.LocaleIdent.AuSimpShort, null, null);
			if (System.IO.Directory.Exists(convFolderAuSimpShort))
			{
				string[] files = System.IO.Directory.GetFiles(convFolderAuSimpShort, "*.txt", System.IO.SearchOption.AllDirectories);
				selectedListAppAuSimp.AddRange(files);
			}


			return new Dictionary<string, List<string>>() { { "All", selectedList }, { "AuFull", selectedListAuFull }, { "AuSimp", selectedListAuSimp }, { "App", selectedListApp }, { "AppAuFull", selectedListAppAuFull }, { "AppAuSimp", selectedListAppAuSimp } };
		}

		private void DataGrid_LayoutUpdated(object sender, EventArgs e)
		{
			// Layout passes happen often, so the wait cursor works as the "refresh pending" flag.
			// Clearing it on the next line makes the layout pass that follows the refresh skip
			// ShowTable, which stops the loop.
			if (System.Windows.Input.Mouse.OverrideCursor != null) this.vm.ShowTable(true);

			System.Windows.Input.Mouse.OverrideCursor = null;
		}

		/// <summary>
		/// Sorting is done by the view model on its data table by column display index, and
		/// e.Handled stops the DataGrid's built-in sort. The wait cursor makes the next layout pass
		/// rebuild the table and then clears it.
		/// </summary>
		private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
		{
			System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
			this.vm.SortDataTable(e.Column.DisplayIndex);
			e.Handled = true;
		}
	}
}
