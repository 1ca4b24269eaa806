/*
 * Shows label rows of a shared view model in several DataGrids laid out in two panels, GridOut and
 * GridIn, binding grid i of each panel by path to DataTableOut[i] or DataTableIn[i].
 * SetParentViewModel has to come first: it stores the view model in a static property, subscribes
 * to its PropertyChanged and picks the column set for the view mode. Matching notifications queue
 * ShowGridData on the UI task scheduler captured at construction. Its first run binds the grids,
 * and each run can ask the view model to build the table data. Right-clicks and label edits change
 * a LabelDefine fetched from the view model, write the new value into the cell and enqueue a clone
 * for the view model's update.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Data;
using Dchecker.Models;
using Dchecker.ViewModels;
using System.Threading.Tasks;

namespace Dchecker.Views {
    /// <summary>
    /// ラベル編集用シート部分パーツ
    /// </summary>
    public partial class GridSingleViewUserControl : UserControl, IDisposable {
        /// <summary>
        /// SHOW_SELECTED zero-heights unselected rows in LoadingRow. EDIT_MODE picks the edit
        /// columns and stops ShowGridData before any build. SHOW_ALL is the only mode that toggles
        /// the lower row.
        /// </summary>
        public enum VMode {
            SHOW_ALL,
            SHOW_SELECTED,
            EDIT_MODE,
        }
        public VMode ViewMode {
            get;
            set;
        }
        /// <summary>
        /// Static, so every instance shares one view model and IndexToBrushConverter reads it from
        /// here; the last SetParentViewModel call wins and Dispose of an instance subscribed to it
        /// clears it for all.
        /// </summary>
        public static DataViewWindowViewModel ParentVM {
            get;
            set;
        }
         ///<summary>
         ///使用するリストの列定義
         ///</summary>
        public DataGridColumnDefine[] ColumnDefs;
        /// <summary>
        /// Set by setupGrids and never reset, so grids are bound once per instance; later changes
        /// to MaxColumnCount do not rebind or unhide grids.
        /// </summary>
        private bool gridSetup = false;
        // The view model this instance subscribed to, which Dispose unsubscribes from.
        private DataViewWindowViewModel subscribedVM;

        /// <summary>
        /// Must run before ShowGridData, which reads ParentVM, and before the grids are set up,
        /// since setupDataGrid hands ColumnDefs to the helper. ColumnDefs then refers to the same
        /// array as ColumnDefsForEdit or ColumnDefsForShow, so later width edits change that array
        /// itself.
        /// </summary>
        public void SetParentViewModel(DataViewWindowViewModel vm, VMode mode) {
            ParentVM = vm;
            subscribedVM = vm;
            subscribedVM.PropertyChanged += DataViewWindowViewModel_PropertyChanged;
            ViewMode = mode;
            if (ViewMode == VMode.EDIT_MODE) {
                ColumnDefs = ColumnDefsForEdit;
            } else {
                ColumnDefs = ColumnDefsForShow;
            }

        }

        /// <summary>
        /// Sets Width to 0 on each definition whose Keyword is in targetKeys. It does nothing
        /// before SetParentViewModel has chosen ColumnDefs, and a null targetKeys makes
        /// Array.IndexOf throw ArgumentNullException.
        /// </summary>
        public void SetColumnsHide(string[] targetKeys) {
            if (ColumnDefs != null) {
                foreach (DataGridColumnDefine item in ColumnDefs) {
                    if (Array.IndexOf(targetKeys, item.Keyword) >= 0) {
                        item.Width = 0;
                    }
                }
            }
        }

        /// <summary>
        /// True hides the row by capping its height at 0; false lets it grow to 100.
        /// </summary>
        public void IndoorRowVisibility(bool isHide) {
            this.IndoorRow.MaxHeight = (isHide ? 0 : 100);
        }

        /// <summary>
        /// Compared with a grid's position among all children of its panel, not its count among
        /// DataGrids; grids at or past this position are collapsed.
        /// </summary>
        public int MaxColumnCount = 3;

        /// <summary>
        /// Both arrays list the same nine keywords in the same order, and the code reaches columns
        /// by position: setupDataGrid styles columns 2 and 7, and the handlers read 0, 1, 2, 3, 5
        /// and 8. Reordering entries in either array shifts those meanings.
        /// </summary>
        public DataGridColumnDefine[] ColumnDefsForShow = new DataGridColumnDefine[] {
            new DataGridColumnDefine("Index", "Text", 36, false, true, false, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine("Selected", "CheckBox", 0, false, true, false, 0, HorizontalAlignment.Left, ""),
            new DataGridColumnDefine("ShowChart", "Text", 18, false, true, false, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine("YAxis", "Text", 15, false, true, false, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine("DataKind", "Text", 15, false, true, false, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine("DataLabelOriginal", "Text", 0, false, true, false, 0, HorizontalAlignment.Left, ""),
            new DataGridColumnDefine("DataLabel", "Text", -160, true, true, false, 0, HorizontalAlignment.Left, ""),
            new DataGridColumnDefine("DataValue", "Text", -63, true, true, false, 0, HorizontalAlignment.Left, ""),
            new DataGridColumnDefine("DataLabelEdit", "Text", 0, false, true, false, 0, HorizontalAlignment.Left, ""),
        };

        /// <summary>
        /// Differs from the show array only in the per-column numbers and flags; the keyword order
        /// must stay identical.
        /// </summary>
        public DataGridColumnDefine[] ColumnDefsForEdit = new DataGridColumnDefine[] {
            new DataGridColumnDefine("Index", "Text", 36, false, true, false, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine("Selected", "CheckBox", 15, false, true, false, 0, HorizontalAlignment.Left, ""),
            new DataGridColumnDefine("ShowChart", "Text", 18, false, true, false, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine("YAxis", "Text", 15, false, true, false, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine("DataKind", "Text", 15, false, true, false, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine("DataLabelOriginal", "Text", -160, true, true, false, 128, HorizontalAlignment.Left, ""),
            new DataGridColumnDefine("DataLabel", "Text", 0, false, true, false, 0, HorizontalAlignment.Left, ""),
            new DataGridColumnDefine("DataValue", "Text", 0, false, true, false, 0, HorizontalAlignment.Left, ""),
            new DataGridColumnDefine("DataLabelEdit", "Text", -160, true, false, false, 128, HorizontalAlignment.Left, ""),
        };

        /// <summary>
        /// Captured during construction, so tasks run on that thread's context;
        /// FromCurrentSynchronizationContext throws InvalidOperationException if the control is
        /// built on a thread without one.
        /// </summary>
        private TaskScheduler uiContext = TaskScheduler.FromCurrentSynchronizationContext();

        public GridSingleViewUserControl() {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the static ParentVM only while it still points at this instance's view model, so
        /// one set later by another instance survives. A second call finds subscribedVM null and
        /// does nothing.
        /// </summary>
        public void Dispose() {
            if (subscribedVM != null) {
                subscribedVM.PropertyChanged -= DataViewWindowViewModel_PropertyChanged;
                if (ParentVM == subscribedVM) ParentVM = null;
                subscribedVM = null;
            }
        }

        /// <summary>
        /// The loop index is both the table index in the binding path and the index into the
        /// panel's ColumnDefinitions, so child i must be the grid in column i. Grids that already
        /// have an ItemsSource are skipped. With MaxColumnCount 3 and five grids, grids 0 to 2 get
        /// DataTableOut[0] to [2], and grids 3 and 4 are collapsed with zero-width columns.
        /// </summary>
        private void setupGrids() {
            for (int i = 0; i < GridOut.Children.Count; i++) {
                if (GridOut.Children[i].GetType() == typeof(DataGrid)) {
                    DataGrid dg = GridOut.Children[i] as DataGrid;
                    if (dg.ItemsSource == null) {
                        if (i < MaxColumnCount) {
                            // A binding path string, e.g. "DataTableOut[1]" for i = 1, handed to
                            // DataGridViewHelper.BindDataTable.
                            string dtName = "DataTableOut[" + i.ToString() + "]";
                            setupDataGrid(ref dg, dtName);
                            dg.Visibility = Visibility.Visible;
                        } else {
                            GridOut.ColumnDefinitions[i].Width = new GridLength(0);
                            dg.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            // Same steps for the lower panel, bound to DataTableIn.
            for (int i = 0; i < GridIn.Children.Count; i++) {
                if (GridIn.Children[i].GetType() == typeof(DataGrid)) {
                    DataGrid dg = GridIn.Children[i] as DataGrid;
                    if (dg.ItemsSource == null) {
                        if (i < MaxColumnCount) {
                            string dtName = "DataTableIn[" + i.ToString() + "]";
                            setupDataGrid(ref dg, dtName);
                            dg.Visibility = Visibility.Visible;
                        } else {
                            GridIn.ColumnDefinitions[i].Width = new GridLength(0);
                            dg.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }

            gridSetup = true;
        }

        /// <summary>
        /// Starts true so the first ShowGridData asks for a full build. It is cleared only after
        /// BuildGridData returns, and in EDIT_MODE ShowGridData always returns earlier, so there it
        /// stays set.
        /// </summary>
        private bool gridMaxChanged = true;

        ///<summary>
        ///ViewModelのプロパティ変更を監視
        ///</summary>
        public void DataViewWindowViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Events can still arrive after the shared view model was cleared by another instance;
            // this instance then unsubscribes from its own view model and stops.
            if (ParentVM == null) {
                this.Dispose();
                return;
            }
            // Other property names are ignored; only MaxGridsChanged forces a full build on the
            // next run.
            if (e.PropertyName.Equals("SamplingDataChanged") || e.PropertyName.Equals("LabelDefineChanged") || e.PropertyName.Equals("MaxGridsChanged")) {
                if (e.PropertyName.Equals("MaxGridsChanged")) {
                    //グリッド数変更時にグリッド更新要求
                    gridMaxChanged = true;
                }
                //UIスレッド消費対策
                Task.Factory.StartNew(() => {
                        try {
                            // NeedGridRefresh is read when the task runs on the UI scheduler, not
                            // when the event fires. Any exception from ShowGridData, including one
                            // caused by ParentVM being cleared in the meantime, is caught and
                            // dropped, leaving the refresh flags as they were.
                            ShowGridData(ParentVM.NeedGridRefresh);
                        } catch (Exception) {
                        }
                        return;
                    }
                    , new CancellationToken()
                    , TaskCreationOptions.None
                    , uiContext);
            }
        }

        ///<summary>
        ///表示用データをバインドデータに反映する呼び出し元
        ///</summary>
        public void ShowGridData(bool rebuild = false) {
            // Binds the grids on the first call even in EDIT_MODE, since this runs before the
            // early return below.
            if (!gridSetup) {
                setupGrids();
            }
            //ParentVMにローカルに保持しているデータグリッドサイズチェック
            int gridSize = 0;
            // Only whether the total is zero matters below.
            foreach (DataTable dt in ParentVM.DataTableOut) {
                gridSize += dt.Rows.Count;
            }
            foreach (DataTable dt in ParentVM.DataTableIn) {
                gridSize += dt.Rows.Count;
            }
            // Returning here leaves gridMaxChanged and NeedGridRefresh set, so the next call that
            // gets past this check still builds fully. For example, while LabelEditting is true,
            // tables holding 0 rows still reach BuildGridData, but tables holding 5 rows do not.
            if (ViewMode == VMode.EDIT_MODE || (ParentVM.LabelEditting && gridSize > 0)) {
                return;
            }
            //データグリッドビルド呼び出し
            ParentVM.BuildGridData(rebuild || gridMaxChanged);
            if (VMode.SHOW_ALL.Equals(this.ViewMode) && this.MaxColumnCount > 1) {
                // The lower row is shown only when indoor or boost tables hold rows, e.g. 0 + 3
                // rows shows it; the argument means hide.
                this.IndoorRowVisibility(0 == ParentVM.DataTableIndoorUnit.Rows.Count + ParentVM.DataTableBoostUnit.Rows.Count);
            }
            // Reached only after BuildGridData returns without throwing.
            gridMaxChanged = false;
            ParentVM.NeedGridRefresh = false;
        }

        ///<summary>
        ///表示の更新
        ///</summary>
        public void Refresh() {
            // Items.Refresh regenerates the rows of each grid that has items, which raises
            // LoadingRow again and reapplies its height and blanking rules.
            for (int i = 0; i < GridOut.Children.Count; i++) {
                if (GridOut.Children[i].GetType() == typeof(DataGrid)) {
                    DataGrid dg = GridOut.Children[i] as DataGrid;
                    if (dg.HasItems) {
                        dg.Items.Refresh();
                    }
                }
            }
            for (int i = 0; i < GridIn.Children.Count; i++) {
                if (GridIn.Children[i].GetType() == typeof(DataGrid)) {
                    DataGrid dg = GridIn.Children[i] as DataGrid;
                    if (dg.HasItems) {
                        dg.Items.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Positions 2 and 7 are ShowChart and DataValue in both column arrays. The as-casts yield
        /// null unless the helper built those columns as DataGridTextColumn, and FindResource
        /// throws if a style key is missing. Handlers are attached here once per grid, because
        /// setupGrids runs once.
        /// </summary>
        private void setupDataGrid(ref DataGrid dg, string dtName) {
            DataGridViewHelper.BindDataTable(ref dg, dtName);
            DataGridViewHelper.SetupColumns(ref dg, ColumnDefs);
            DataGridColumn dgc = (dg.Columns[2]);
            Binding bin = new Binding();
            bin.Source = this.FindResource("ShowChartElementStyle");
            bin.Mode = BindingMode.OneWay;
            BindingOperations.SetBinding(dgc as DataGridTextColumn, DataGridTextColumn.ElementStyleProperty, bin);
            DataGridColumn dgIndex = (dg.Columns[7]);
            Binding binIndex = new Binding();
            binIndex.Source = this.FindResource("IndexElementStyle");
            binIndex.Mode = BindingMode.OneWay;
            BindingOperations.SetBinding(dgIndex as DataGridTextColumn, DataGridTextColumn.ElementStyleProperty, binIndex);
            // グリッドの描画設定
            dg.EnableColumnVirtualization = false;  //表示フリーズ対策
            dg.EnableRowVirtualization = true;  //表示フリーズ対策
            dg.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;  //表示フリーズ対策
            dg.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;  //表示フリーズ対策
            dg.SelectionMode = DataGridSelectionMode.Extended;
            // Column 0 is Index in both column arrays.
            dg.FrozenColumnCount = 1;   //水平スクロール時にタグ名列を固定表示
            dg.PreviewMouseRightButtonDown += DataGrid_PreviewMouseRightButtonDown;
            dg.CellEditEnding += DataGrid_CellEditEnding;
            dg.LoadingRow += DataGrid_LoadingRow;
        }

        ///<summary>
        ///右クリックでラベルのグラフ表示を切り替えする
        ///</summary>
        private void DataGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            // Filled by the helper from the click position; colIndex then selects which of the
            // actions below applies.
            int rowIndex = 0; int colIndex = 0;
            DataGridViewHelper.GetValue(sender, e, ref rowIndex, ref colIndex);
            DataGrid dg = sender as DataGrid;
            DataGridRow dgr = DataGridViewHelper.GetRow(dg, rowIndex);
            if (dgr == null) {
                return;
            }
            //未選択セルの場合は選択する
            if (!dgr.IsSelected) {
                dg.SelectedIndex = rowIndex;
            }
            // The clicked column's action is applied to every selected row in turn, so a multi-row
            // selection toggles each row separately. rowIndex is reassigned to the row's position
            // within its DataTable.
            foreach (DataRowView drv in dg.SelectedItems) {
                rowIndex = drv.Row.Table.Rows.IndexOf(drv.Row);
                // Column 0 holds a one-based number: "12" gives label index 11, and a non-numeric
                // cell makes TryParse yield 0, giving -1.
                object target = drv.Row.ItemArray[0];
                int targetInt = -1;
                int.TryParse(target.ToString(), out targetInt);
                targetInt--;
                string value = (string)DataGridViewHelper.GetValue(dg, rowIndex, colIndex);
                bool isUpdate = false;
                LabelDefine ld = ParentVM.GetLabelDefine(targetInt, null);
                if (ld != null) {
                    //編集表示切替
                    if (colIndex == 1 && ViewMode == VMode.EDIT_MODE) {
                        // Column 1 is Selected. The cell text is parsed back into IsDisplay and
                        // negated: "True" becomes false, and unparsable text yields false, which
                        // becomes true.
                        bool.TryParse(value, out ld.IsDisplay);
                        ld.IsDisplay = !ld.IsDisplay;
                        isUpdate = true;
                        //値判定
                        bool val = ld.Clone().IsDisplay;
                        DataGridViewHelper.SetValue(dg, rowIndex, colIndex, val);
                    }
                    //グリッド表示切替
                    if (colIndex == 2) {
                        if (ld.DataKind == "A" || ld.DataKind == "D") {
                            int rgbIndex = -1;
                            // Numeric text parses, including the padded form written below such as
                            // " 3"; empty or non-numeric text stays -1. A cell of -1 gets the next
                            // colour index from the view model, and any other index is replaced by
                            // -1.
                            if (!string.IsNullOrEmpty(value) && !int.TryParse(value, out rgbIndex)) {
                                rgbIndex = -1;
                            }
                            if (rgbIndex == -1) {
                                ld.IsDispGraph = ParentVM.GetNextColorIndex(ld.DataKind);
                            } else {
                                ld.IsDispGraph = -1;
                            }
                            // No cell write and no queue entry when the value is unchanged, e.g.
                            // -1 staying -1.
                            if (rgbIndex != ld.IsDispGraph) {
                                isUpdate = true;
                                //値判定
                                string val = ld.Clone().IsDispGraph.ToString().PadLeft(2);
                                DataGridViewHelper.SetValue(dg, rowIndex, colIndex, val);
                                // The old index is released only after the row has been given its
                                // new value.
                                if (rgbIndex >= 0) {
                                    ParentVM.ReleaseColorIndex(ld.DataKind, rgbIndex);
                                }
                            }
                        }
                    }
                    //グラフ軸設定
                    if (colIndex == 3 && ld.DataKind == "A") {
                        // Steps the axis: empty gives 0, "0" gives 1, "1" gives 2, "2" gives 3 and
                        // "3" wraps back to 1, so after the first click it cycles 1, 2, 3.
                        // Unparsable text counts as 0, so it moves to 1.
                        int yAxis = -1;
                        if (!string.IsNullOrEmpty(value)) {
                            int.TryParse(value, out yAxis);
                        }
                        yAxis++;
                        ld.YAxis = (yAxis > 3 ? 1 : yAxis);
                        isUpdate = true;
                        //値判定
                        string val = ld.Clone().YAxis.ToString();
                        DataGridViewHelper.SetValue(dg, rowIndex, colIndex, val);
                    }
                    //ラベル変更用初期値設定
                    if (colIndex == 5 || colIndex == 8) {
                        // Clicking DataLabelOriginal or DataLabelEdit copies the original label
                        // into an empty edit cell. This marks an update and enqueues the label
                        // definition even though no field of ld changed.
                        string labelEdit = (string)DataGridViewHelper.GetValue(dg, rowIndex, 8); //DataLabelEdit
                        if (string.IsNullOrEmpty(labelEdit)) {
                            labelEdit = (string)DataGridViewHelper.GetValue(dg, rowIndex, 5); //DataLabelOriginal
                            isUpdate = true;
                            DataGridViewHelper.SetValue(dg, rowIndex, 8, labelEdit); //DataLabelEdit
                        }
                    }
                    //キューに登録してバックグラウンド更新呼び出し（DB負荷軽減の為のキューイング機能）
                    if (isUpdate) {
                        // One entry per changed row; each is followed by an
                        // UpdateLabelDefine(false) call and a chart refresh request.
                        ParentVM.LabelDefineUpdateQueue.Enqueue(ld.Clone());
                        ParentVM.UpdateLabelDefine(false);
                        ParentVM.NeedChartRefresh = true;
                    }
                }
            }
        }

        ///<summary>
        ///ラベル名の手動変更
        ///</summary>
        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e) {
            int rowIndex = e.Row.GetIndex();
            // DisplayIndex is the column's current on-screen position, compared with 8, the
            // DataLabelEdit slot.
            if (e.Column.DisplayIndex == 8) { //ラベル編集
                string textStr = (string)e.EditingElement.GetValue(TextBox.TextProperty);
                // The cleaned text is written back into the editor before the commit, so the cell
                // keeps the cleaned form.
                string cleanStr = LabelDefine.RemoveNgChar(textStr);
                if (textStr != cleanStr) {
                    e.EditingElement.SetValue(TextBox.TextProperty, cleanStr);
                }
                bool isUpdate = false;
                object target = DataGridViewHelper.GetValue(sender as DataGrid, rowIndex, 0); //No.→Index
                int targetInt = -1;
                // Same one-based to zero-based step as the right-click handler: "12" gives 11.
                int.TryParse(target.ToString(), out targetInt);
                targetInt--;
                LabelDefine ld = ParentVM.GetLabelDefine(targetInt, null);
                if (ld != null) {
                    //編集表示切替
                    if (ViewMode == VMode.EDIT_MODE) {
                        string old = ld.LabelStr;
                        // Empty cleaned text restores OriginalLabelStr, so text made only of
                        // removed characters reverts the label. Outside EDIT_MODE nothing is
                        // stored.
                        ld.LabelStr = (!string.IsNullOrEmpty(cleanStr) ? cleanStr : ld.OriginalLabelStr);
                        if (old != ld.LabelStr) {
                            isUpdate = true;
                        }
                    }
                    //キューに登録してバックグラウンド更新呼び出し（DB負荷軽減の為のキューイング機能）
                    if (isUpdate) {
                        ParentVM.LabelDefineUpdateQueue.Enqueue(ld.Clone());
                        ParentVM.UpdateLabelDefine(false);
                        ParentVM.NeedChartRefresh = true;
                    }
                }
            }
        }

        /// <summary>
        /// ロード後処理
        /// </summary>
        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e) {
            DataGrid dg = sender as DataGrid;
            int index = e.Row.GetIndex();
            //選択データ表示モードはSELECTED=Trueのデータグリッドを表示する
            if (ViewMode == VMode.SHOW_SELECTED && (string)(dg.Items[index] as DataRowView).Row["Selected"] != "True") {
                e.Row.Height = 0;
            }
            //ラベル編集モードの時のみ、変更ラベルと同じ場合は、表示を空とする
            if (null != ParentVM &&  ViewMode == VMode.EDIT_MODE && ( ParentVM.LabelEditting && 0 == ParentVM.LabelDefineUpdateQueue.Count)) {
                string labelEdit = (string)(dg.Items[index] as DataRowView).Row["DataLabel"]; //編集ラベル
                string labelOriginal = (string)(dg.Items[index] as DataRowView).Row["DataLabelOriginal"]; //元ラベル
                if (labelEdit == labelOriginal) {
                    (dg.Items[index] as DataRowView).Row["DataLabel"] = "";
                }
            }
        }

        /// <summary>
        /// Width is the sum of each column's ActualWidth truncated to whole pixels, plus the left
        /// and right borders and the system scroll bar width. With columns of 36.6 and 18, borders
        /// of 1 and a scroll bar of 17, the width is 36 + 18 + 1 + 1 + 17 = 73. Zero-width columns
        /// add nothing.
        /// </summary>
        private void DataGrid_Loaded(object sender, RoutedEventArgs e) {
            DataGrid dg = sender as DataGrid;
            int width = 0;
            for (int i = 0; i < dg.Columns.Count; i++) {
                width += (int)dg.Columns[i].ActualWidth;
            }
            dg.Width = width + dg.BorderThickness.Left + dg.BorderThickness.Right + SystemParameters.VerticalScrollBarWidth;
        }
    }
}
