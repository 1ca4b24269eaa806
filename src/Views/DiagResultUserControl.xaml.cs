/*
 * Shows one group of diagnosis results as a grid inside the diagnosis window. The owner calls
 * SetupDiagResultUserControl once, then calls ShowTable whenever results change. ShowTable copies
 * a sorted result dictionary into a DataTable that is built from ColumnDefs and bound as the
 * grid's DataContext. As each row loads, its Judge cell is rewritten to the OK or NG label.
 * Clicking a cell that holds the graph label sends that row's column 1 value to the view model's
 * chart update, and StringToBrushConverter maps judge text to a color name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Dchecker.Models.DiagProcModel;
using Dchecker.ViewModels;
using System.Data;
using Dchecker.Models;

namespace Dchecker.Views
{
    /// <summary>
    /// DiagResultUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class DiagResultUserControl : UserControl , IDisposable
    {
        /// <summary>
        /// Set by SetupDiagResultUserControl and cleared by Dispose; the click and row-loading
        /// handlers dereference it, so it must be set between those calls.
        /// </summary>
        public DiagnosisWindowViewModel ParentViewModel { get; private set; }

        // コントロールが持つカラム情報（各カラムの名称、キーワード、サイズ、スタイル等）
        public DataGridColumnDefine[] ColumnDefs = 
                {
                    new DataGridColumnDefine(ClmDiagName, "Text", 150, true, true, false, 0, HorizontalAlignment.Left, ""),
                    new DataGridColumnDefine(ClmDiagTime, "Text", 140, false, true, false, 0, HorizontalAlignment.Left, ""),
                    new DataGridColumnDefine(ClmValStr, "Text",  70, true, true, false, 0, HorizontalAlignment.Left, ""),
                    new DataGridColumnDefine(ClmJudge, "Text", 60, false, true, false, 0, HorizontalAlignment.Left, ""),
                    new DataGridColumnDefine(ClmJudgeCond, "Text", 150, true, true, false, 0, HorizontalAlignment.Left, ""),
                    new DataGridColumnDefine(ClmJudgeCond2, "Text", 150, true, true, false, 0, HorizontalAlignment.Left, ""),
                    new DataGridColumnDefine(ClmCount, "Text", 40, false, true, false, 0, HorizontalAlignment.Left, ""),
                    new DataGridColumnDefine(ClmGraph, "Text", 40, false, true, false, 0, HorizontalAlignment.Left, ""),
                    new DataGridColumnDefine(ClmValue, "Text", 0, false, true, false, 0, HorizontalAlignment.Left, ""),
                };

        //カラムのキー宣言
        private const string ClmDiagName = "DiagName";
        /// <summary>
        /// These keys are also the DataTable column names made from ColumnDefs, so row cells are
        /// addressed by these strings.
        /// </summary>
        public const string ClmDiagTime = "DiagTime";
        public const string ClmValStr = "ValStr";
        public const string ClmJudge = "Judge";
        public const string ClmJudgeCond = "JudgeCond";
        public const string ClmJudgeCond2 = "JudgeCond2";
        public const string ClmCount = "Count";
        public const string ClmGraph = "Graph";
        public const string ClmValue = "Value";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DiagResultUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call this before any rows load, since the row and click handlers read ParentViewModel. A
        /// null or empty subtitle collapses the subtitle text, so no blank line is left.
        /// </summary>
        public void SetupDiagResultUserControl(DiagnosisWindowViewModel parent, string subTitle)
        {
            InitializeComponent();

            ParentViewModel = parent;

            if (!string.IsNullOrEmpty(subTitle))
                TextSubTitle.Text = subTitle;
            else
                TextSubTitle.Visibility = Visibility.Collapsed;

            if (ParentViewModel.IsOnlineMode)
            {
                DataGridResult.Columns[6].Visibility = Visibility.Hidden;
                DataGridResult.Columns[7].Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 引数に指定した内容でグリッドを再設定する
        /// </summary>
        public void ShowTable(SortedDictionary<string, DiagResult> results, bool append = false)
        {
            // The DataTable is created only on the first call, or when the DataContext holds
            // something else, and is reused afterwards, so the column set is fixed by that call.
            DataTable dt;
            if (DataGridResult.DataContext == null ||
                DataGridResult.DataContext.GetType() != typeof (DataTable))
            {
                dt = new DataTable();
                foreach (var def in ColumnDefs)
                {
                    // Each column is a string column named by its Keyword, in ColumnDefs order;
                    // LoadingRow reads Judge by index 3, which depends on this order.
                    dt.Columns.Add(new DataColumn(def.Keyword, typeof (string)));
                }
                DataGridResult.DataContext = dt;
            }
            else
            {
                dt = (DataTable) DataGridResult.DataContext;
            }

            if (!append)
            {
                // Old rows are dropped unless appending, so ShowTable(null) empties the grid.
                dt.Rows.Clear();
            }

            if (results != null)
            {
                // Rows are added in the dictionary's sorted key order; the keys themselves are not
                // stored.
                foreach (var key in results.Keys)
                {
                    var result = results[key];
                    var row = dt.NewRow();
                    {
                        row[ClmDiagName] = result.DiagName;
                        row[ClmDiagTime] = result.DiagTime;
                        row[ClmValStr] = result.ValStr;
                        row[ClmJudge] = result.Judge.ToString();
                        row[ClmJudgeCond] = result.JudgeCond;
                        row[ClmJudgeCond2] = result.JudgeCond2;
                        row[ClmCount] = result.Count;
                        // This is the same resource text the click handler compares against, which
                        // is what makes the cell open the chart.
                        row[ClmGraph] = Properties.Resources.GridClmHeadGraph;
                    }

                    dt.Rows.Add(row);
                }
            }

            // 纏めて描画処理
            if (dt.Rows.Count > 0)
            {
                DataGridResult.DataContext = dt;
                DataGridResult.Items.Refresh();
                // With rows present the control can grow to fit them; an empty table gets
                // MaxHeight 0, which hides the whole control, subtitle included, until rows come
                // back.
                MaxHeight =  Double.PositiveInfinity;
            }
            else
            {
                MaxHeight = 0;
            }
        }

        //データ部分のみ判定
        private void DataGridResult_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //クリックセル取得
            var rowIdx = 0;
            var clmIdx = 0;
            // GetValue returns the clicked cell's content and fills rowIdx and clmIdx through the
            // ref arguments. Any cell whose text equals the graph label triggers the update,
            // whatever its column.
            var cellValue = DataGridViewHelper.GetValue(sender, e, ref rowIdx, ref clmIdx);
            if (Properties.Resources.GridClmHeadGraph.Equals(cellValue))
            {
                // 診断項目のキーワードを取得
                var key = (string)DataGridViewHelper.GetValue((DataGrid) sender, rowIdx, 1);
                // 呼び出し元に項目キーワードを伝え、グラフを更新してもらう
                ParentViewModel.UpdateParentChart(key);
            }
        }

        /// <summary>
        /// Runs for each row as the grid creates it, and can run again for a recycled row; that is
        /// why the check below also accepts the OK label.
        /// </summary>
        private void DataGridResult_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            var idx = e.Row.GetIndex();
            // The item is a DataRowView because ShowTable binds a DataTable, so these writes
            // change the shared table itself.
            var rowView = (sender as DataGrid).Items[idx] as DataRowView;

            // 判定列から判定値を取得
            var judge = (string)rowView.Row[3];

            // 表示用の文字列に変換
            // Judge is overwritten with the display label, so a row loaded again (for example
            // after scrolling) holds the OK label instead of "True".
            if ("True".Equals(judge) || Properties.Resources.GridValueOK.Equals(judge))
            {
                rowView.Row[ClmJudge] = Properties.Resources.GridValueOK;
                // オフライン処理の場合専用。結果に合わせたヘッダを表示
                if (ParentViewModel.IsOfflineMode)
                {
                    // An offline OK row keeps only its name and conditions; with Graph blanked,
                    // clicking that row no longer opens a chart.
                    rowView.Row[ClmDiagTime] = "";
                    rowView.Row[ClmValStr] = "";
                    rowView.Row[ClmCount] = "";
                    rowView.Row[ClmGraph] = "";
                }

            }
            else
            {
                // Every other value, "False" included, becomes NG, and NG rows always get the
                // graph label so their chart can be opened.
                rowView.Row[ClmJudge] = Properties.Resources.GridValueNG;
                rowView.Row[ClmGraph] = Properties.Resources.GridClmHeadGraph;
            }
        }
        
        public void Dispose()
        {
          ParentViewModel = null;
        }
    }

    //表示列(Viewに表示する文字列)が「OK」になっているとき、文字色を緑系に設定する
    public class StringToBrushConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// A non-null parameter replaces the bound value. Both the raw "True"/"False" strings and
        /// the OK/NG labels are matched, so the color is the same before and after LoadingRow
        /// rewrites the cell. A non-string or empty value gives "Black".
        /// </summary>
        public object Convert(object value,
                              System.Type targetType,
                              object parameter,
                              System.Globalization.CultureInfo culture)
        {
            if (parameter != null)
            {
                value = parameter;
            }

            // 色指定
            if (value is string && !string.IsNullOrEmpty((string)value))
            {
                if ("True".Equals(value) || Properties.Resources.GridValueOK.Equals(value))
                    return "DarkGreen";

                if ("False".Equals(value) || Properties.Resources.GridValueNG.Equals(value))
                    return "Red";
            }
            return "Black";
        }

        /// <summary>
        /// One-way only: a two-way binding through this converter throws here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
    }
}
