/*
 * Shows the parent view model's range table in a data grid, with one time-stamp column and one
 * column per label number. The parent view model is supplied through SetParentViewModel, and its
 * property-change events are expected to be routed to DataViewWindowViewModel_PropertyChanged. On
 * "SamplingDataChanged" or "LabelDefineChanged", that handler queues ShowRangeData on the UI
 * scheduler captured when the control was built. ShowRangeData has the parent rebuild
 * DataTableRange, recreates the grid columns from it, and clears the parent's NeedRangeRefresh
 * flag.
 */
using Dchecker.ViewModels;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dchecker.Views
{
    /// <summary>
    /// GridRangeView.xaml の相互作用ロジック
    /// </summary>
    public partial class GridRangeViewUserControl : UserControl , IDisposable
    {
        #region 変数・プロパティー

        /// <summary>
        /// 親VM：D-check再生画面
        /// </summary>
        private DataViewWindowViewModel parentVM { get; set; }
        /// <summary>
        /// 親VM設定用メソッド
        /// </summary>
        /// <param name="vm"></param>
        public void SetParentViewModel(DataViewWindowViewModel vm)
        {
            this.parentVM = vm;
        }

        /// <summary>
        /// データ表示用カラム定義セット
        /// LabelKind:Mのラベル用項目
        /// </summary>
        public DataGridColumnDefine[] ColumnDefsForShow = new DataGridColumnDefine[]{ 
            new DataGridColumnDefine("Index", "Text", 40, false, true, false, 0, HorizontalAlignment.Center, ""),  // 1
            new DataGridColumnDefine("Selected", "CheckBox", 0, false, true, false, 0, HorizontalAlignment.Left, ""), // 1
            new DataGridColumnDefine("ShowChart", "Text", 20, false, true, false, 0, HorizontalAlignment.Center,""), // 2
            new DataGridColumnDefine("YAxis", "Text", 16, false, true, false, 0, HorizontalAlignment.Center, ""), // 3
            new DataGridColumnDefine("DataKind", "Text", 16, false, true, false, 0, HorizontalAlignment.Center, ""), // 4
            new DataGridColumnDefine("DataLabelOriginal", "Text", 0, false, true, false, 128, HorizontalAlignment.Left, ""), // 5
            new DataGridColumnDefine("DataLabel", "Text", 200, true, true, false, 0, HorizontalAlignment.Left, ""), // 6
            new DataGridColumnDefine("DataValue", "Text", 150, true, true, false, 0, HorizontalAlignment.Left, "")  // 7
        };

        /// <summary>
        /// Captured when the field initializer runs, so the control must be constructed on a thread
        /// with a synchronization context (normally the UI thread);
        /// FromCurrentSynchronizationContext throws InvalidOperationException when there is none.
        /// </summary>
        private TaskScheduler uiContext = TaskScheduler.FromCurrentSynchronizationContext();
        #endregion


        #region 初期化・開放

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GridRangeViewUserControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 開放
        /// </summary>
        public void Dispose()
        {
            // Only the parent reference is dropped, which makes every later property-change call
            // take the early-return path.
            this.parentVM = null;
        }

        #endregion
        #region イベント処理

        /// <summary>
        /// 親VMのイベント処理
        /// -----------------------------------------------------
        /// プロパティ変更イベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DataViewWindowViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //親VMが破棄されていた時は自分も破棄する
            if (this.parentVM == null)
            {
                // This also covers events that arrive before SetParentViewModel is called.
                this.Dispose();
                return;
            }

            //レンジデータ更新イベント
            if (e.PropertyName.Equals("SamplingDataChanged") || e.PropertyName.Equals("LabelDefineChanged"))
            {
                // Running on uiContext keeps grid and column changes on the UI thread, and the
                // work is queued rather than run inside the event. Any exception from the rebuild
                // is swallowed, which leaves the grid as it was.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        this.ShowRangeData();
                    }
                    catch (Exception) { }
                }
                 , new CancellationToken(),
                 TaskCreationOptions.None,
                 this.uiContext);
            }
        }
        /// <summary>
        /// レンジデータのデータグリッド表示を実行
        /// <br />
        /// DataTableRangeにデータを作成してデータグリッドに表示する
        /// </summary>
        public bool ShowRangeData()
        {
            // When the build fails, the grid is left untouched, but NeedRangeRefresh is still
            // cleared below.
            bool result = this.parentVM.BuildRangeData();
            if (result == true)
            {
                //レンジビューを初期化する
                var dt = this.parentVM.DataTableRange;
                // One definition per table column; column 0 is always treated as the log time, so
                // the table needs at least one column.
                DataGridColumnDefine[] colDefs = new DataGridColumnDefine[dt.Columns.Count];
                colDefs[0] = new DataGridColumnDefine("LogDateTime", "Text", 140, true, true, false, 0, HorizontalAlignment.Center, "");
                for (int i = 1; i < colDefs.Length; i++)
                {
                    colDefs[i] = new DataGridColumnDefine(dt.Columns[i].ColumnName, "Text", 0, true, true, false, 0, HorizontalAlignment.Center, "");
                }
                DataGridViewHelper.SetupColumns(ref this.DataGridRange, colDefs);
                var grid = this.DataGridRange;
                grid.Columns[0].Header = Properties.Resources.GridClmHeadLogTime;
                for (int i=1;i<colDefs.Length;i++)
                {
                    // Every column after the first must be named with an integer label number,
                    // which is used one-based. For example, column "3" looks up GetLabelDefine(2)
                    // and gets the header "3:" plus that definition's LabelStr. When no definition
                    // is found, the column keeps its default header and width.
                    int labelNo = int.Parse(dt.Columns[i].ColumnName);
                    var define = this.parentVM.GetLabelDefine(labelNo-1);
                    if (define == null) continue;
                    grid.Columns[i].Header = dt.Columns[i].ColumnName+":"+define.LabelStr;
                    colDefs[i] = new DataGridColumnDefine(dt.Columns[i].ColumnName, "Text", 100, true, true, false, 0, HorizontalAlignment.Center, "");
                    grid.Columns[i].Width = colDefs[i].Width;
                }

            }
            // This runs whether or not the build succeeded, so a failed build is not retried
            // through this flag.
            this.parentVM.NeedRangeRefresh = false;
            return result;
        }

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row headers are one-based and right-aligned to four characters: row index 0 shows as
            // "   1". PadLeft never truncates, so rows past 9999 just grow wider.
            e.Row.Header = (e.Row.GetIndex() + 1).ToString().PadLeft(4);
        }

        private void DataGridRange_Loaded(object sender, RoutedEventArgs e)
        {
            // Clears any cursor override, such as a wait cursor, once the grid has loaded.
            Mouse.OverrideCursor = null;
        }
        #endregion

    }
}
