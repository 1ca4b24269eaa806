/*
 * Builds WPF DataGrids from column definitions and reads or writes single cell values through the
 * row items' bound properties. A grid is created with its ItemsSource bound to a DataContext path.
 * SetupColumns then turns each DataGridColumnDefine into a checkbox or extended text column with
 * header, width, resize, read-only and sort settings. Cell access goes from an index or a mouse
 * click to the realized DataGridRow and DataGridCell. It scrolls and updates layout when
 * virtualization has not yet created those containers, then uses the column's binding path to get
 * or set the value on the row item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Data;
using System.ComponentModel;

namespace Dchecker.Views
{
    public static class DataGridViewHelper
    {
        /// <summary>
        /// This is the prefix of the resource keys for default headers: a column with Keyword
        /// "Name" and no header text looks up "GridClmHeadName" in the application resources.
        /// </summary>
        const string resKeyHeader = "GridClmHead";

        public static DataGrid CreateDataGrid(string name, string itemSource)
        {
            var dg = new DataGrid();
            dg.Name = name;
            BindDataTable(ref dg, itemSource);

            return dg;
        }

        public static void BindDataTable(ref DataGrid dg, string itemSource)
        {
            //データソースをバインドする
            if (!string.IsNullOrEmpty(itemSource))
            {
                // A Binding with only a path takes its source from the grid's inherited
                // DataContext, so itemSource names a property of that context, not the data
                // itself.
                Binding dtBinding = new Binding(itemSource);
                BindingOperations.SetBinding(dg, DataGrid.ItemsSourceProperty, dtBinding);
            }
            else
            {   // データバインドを解除し、[手動]設定に
                // A null or empty path removes the binding, so the caller can fill Items or
                // ItemsSource directly.
                BindingOperations.ClearBinding(dg, DataGrid.ItemsSourceProperty);
            }
        }

        public static void SetupColumns(ref DataGrid dg, DataGridColumnDefine[] columnDefs)
        {
            // A null definition array leaves the existing columns untouched. Any non-null array
            // clears them first, even an empty one.
            if (columnDefs == null)
            {
                return;
            }

            dg.Columns.Clear();

            foreach (var colDef in columnDefs)
            {
                DataGridColumn dgc;
                // Any type starting with "Check", in any letter case, such as "CheckBox" or
                // "checkbox", yields a checkbox column. Every other type yields an extended text
                // column.
                if (colDef.Type.StartsWith("Check",StringComparison.OrdinalIgnoreCase))
                {
                    dgc = new DataGridCheckBoxColumn();
                    (dgc as DataGridCheckBoxColumn).Binding = new Binding(colDef.Keyword);
                    (dgc as DataGridCheckBoxColumn).IsReadOnly = true;
                }
                else
                {   // System.Windows.Controls.DataGridTextColumn:
                    dgc = new DataGridTextColumnEx();
                    (dgc as DataGridTextColumnEx).Binding = new Binding(colDef.Keyword);
                    (dgc as DataGridTextColumnEx).HorizontalAlignment = colDef.HAlignment;
                    // Zero or negative lengths are skipped, which leaves the column default of 0,
                    // meaning no limit.
                    if (colDef.MaxLength > 0)
                    {
                        (dgc as DataGridTextColumnEx).MaxLength = colDef.MaxLength;
                    }
                }

                // Without explicit header text, the header comes from the resources for the
                // current resource culture. A missing key gives a null header.
                if (string.IsNullOrEmpty(colDef.HeaderString))
                {
                    dgc.Header = Properties.Resources.ResourceManager.GetString( resKeyHeader+colDef.Keyword,Properties.Resources.Culture);
                }
                else
                {
                    dgc.Header = colDef.HeaderString;
                }

                // Non-negative widths are pixel widths, and 0 is special. A non-resizable column
                // keeps width 0 with MinWidth 0, so it takes no space. A resizable one sizes
                // itself to its header.
                if (colDef.Width >= 0) 
                {   // Fixed Width ならば
                    dgc.Width = colDef.Width;
                    if (colDef.Width == 0) 
                    {
                        if (!colDef.CanResize)
                        {   // resize不可で, Width == 0なら
                            dgc.MinWidth = 0;   // Min長を最短に
                        }
                        else
                        {   // resize可能で, Width == 0ならhederサイズにあわせて
                            dgc.Width = DataGridLength.SizeToHeader;
                        }
                    }
                }
                else
                { // 自動 もしくは 比例サイズでリサイズ( width=-2, -1 )
                    // Negative widths become star weights: -1 gives 1* and -2 gives 2*, so a -2
                    // column gets twice the leftover width of a -1 column.
                    dgc.Width = new DataGridLength(Math.Abs(colDef.Width), DataGridLengthUnitType.Star);
                }
                
                dgc.CanUserResize = colDef.CanResize;
                dgc.IsReadOnly = colDef.ReadOnly;
                // The grid-level flag is only ever turned off here, never on. One editable column
                // makes the whole grid editable, while a set of all read-only columns keeps the
                // grid's existing setting. Column sorting below follows the same rule.
                if (!colDef.ReadOnly)
                {
                    dg.IsReadOnly = false;
                }

                dgc.CanUserSort = colDef.CanSort;
                if (colDef.CanSort)
                {
                    dg.CanUserSortColumns = true;
                }

                // 列の追加
                dg.Columns.Add(dgc);
            }
        }
        

        /// <summary>
        /// マウスをクリックした位置のセルの値を取得する
        /// </summary>
        /// <param name="sender">DataGrid</param>
        /// <param name="e">押したマウスボタンの情報</param>
        /// <param name="rowIndex">マウスクリック位置の行番号</param>
        /// <param name="colIndex">マウスクリック位置の列番号</param>
        /// <returns>セルの値. 見つからない場合は null を返す.</returns>
        public static object GetValue(object sender, MouseButtonEventArgs e, ref int rowIndex, ref int colIndex)
        {
            // Both ref indexes also act as an input guard. A negative value on entry returns null
            // without any lookup, so callers must pass 0 or more. On success both are overwritten.
            if (sender == null || e == null)
            {
                return null;
            }

            if (rowIndex < 0 || colIndex < 0)
            {
                return null;
            }

            //--セルを特定-- >
            //押したマウスボタンの位置(e.OriginalSource)を探す．DataGridCell 型の要素が見つかると,
            //VisualTreeHelper.GetParent で 1 つ上の階層の要素を取得できなくなり, 結果的に while 文が抜ける.
            
            // e.OriginalSourceでDataGridCellが見つかるだろう
            System.Windows.DependencyObject dep = (DependencyObject)e.OriginalSource;
            // ヘッダーか DataGridCell でない場合
            while (dep != null && !(dep is DataGridCell) && !(dep is DataGridColumnHeader))
            {
                // The loop walks up from the clicked visual until it reaches a cell or a column
                // header. A click anywhere else climbs to the tree root and ends with null.
                dep = VisualTreeHelper.GetParent(dep);
            }

            if (dep == null)
            {
                return null;
            }
            
            // A header click stops here and returns null; only a cell goes on to locate its row.
            if (!(dep is DataGridColumnHeader) && dep is DataGridCell)
            {
                //見つけた要素が DataGridCell ならば, 対象のセルと, 対象の行と, DataGrid を変数に格納しておく.
                DataGridCell cell = dep as DataGridCell;

                //--⾏を特定-- >
                while (dep != null && !(dep is DataGridRow))
                {
                    // The cell sits inside its DataGridRow, so climbing further from the cell
                    // finds the row that holds the clicked item.
                    dep = VisualTreeHelper.GetParent(dep);
                }
                if (dep == null)
                {
                    return null;
                }
                DataGridRow row = dep as DataGridRow;
                if (row == null)
                {
                    return null;
                }

                //--DataGridを特定-- >
                DataGrid dataGrid = sender as DataGrid;

                //--呼び出し-- >
                if (dataGrid != null)
                {
                    // colIndex is the column's display position, which differs from its index in
                    // Columns once the user has reordered columns. rowIndex is the item index of
                    // the row container.
                    colIndex = cell.Column.DisplayIndex;
                    rowIndex = dataGrid.ItemContainerGenerator.IndexFromContainer(row);
                    return GetValue(row, cell);
                }
            }
            return null;
        }
       
        /// <summary>
        /// 指定した位置のセルの値を取得する
        /// </summary>
        /// <param name="rowIndex">行のインデックス</param>
        /// <param name="colIndex">列のインデックス</param>
        /// <returns>セルの値</returns>
        public static object GetValue(DataGrid dg, int rowIndex, int colIndex)
        {
            if (dg == null)
            {
                return null;
            }

            if (rowIndex < 0 || colIndex < 0)
            {
                return null;
            }

            // Both lookups may scroll the grid so that virtualized containers exist. GetCell finds
            // the row again internally.
            System.Windows.Controls.DataGridRow targetRow = GetRow(dg, rowIndex);
            System.Windows.Controls.DataGridCell targetCell = GetCell(dg, rowIndex, colIndex);
            return GetValue(targetRow, targetCell);
        }
        
        /// <summary>
        /// 指定した位置のセルの値を設定する
        /// </summary>
        /// <param name="rowIndex">行のインデックス</param>
        /// <param name="colIndex">列のインデックス</param>
        public static void SetValue(DataGrid dg, int rowIndex, int colIndex, object value)
        {
            if (dg == null)
            {
                return;
            }

            if (rowIndex < 0 || colIndex < 0)
            {
                return;
            }

            System.Windows.Controls.DataGridRow targetRow = GetRow(dg, rowIndex);
            System.Windows.Controls.DataGridCell targetCell = GetCell(dg, rowIndex, colIndex);

            // set Value
            SetValue(targetRow, targetCell, value);
        }

        /// <summary>
        /// 指定した位置のセルの値を取得する
        /// </summary>
        /// <param name="dgRow">行</param>
        /// <param name="dgCell">列</param>
        /// <returns>指定したセルの値</returns>
        public static object GetValue(System.Windows.Controls.DataGridRow dgRow, System.Windows.Controls.DataGridCell dgCell)
        {
            if (dgRow == null || dgCell == null)
            {
                return null;
            }

            // Only bound columns, such as the text and checkbox columns made by SetupColumns,
            // carry a Binding. Any other column type yields null.
            System.Windows.Controls.DataGridBoundColumn col = dgCell.Column as System.Windows.Controls.DataGridBoundColumn;
            if (col == null)
            {
                return null;
            }

            // The binding path is used as a single property name on the row item through
            // TypeDescriptor, which also reaches the column properties a DataRowView exposes. A
            // nested path such as "A.B" is looked up as that whole name.
            string targetPathName = (col.Binding as System.Windows.Data.Binding).Path.Path;
            object rowItem = dgRow.Item;
            return TypeDescriptor.GetProperties(rowItem)[targetPathName].GetValue(rowItem);
        }
        
        /// <summary>
        /// 指定した位置のセルの値を設定する
        /// </summary>
        /// <param name="dgRow">行</param>
        /// <param name="dgCell">列</param>
        /// <param name="value">セルに設定する値</param>
        public static void SetValue(System.Windows.Controls.DataGridRow dgRow, System.Windows.Controls.DataGridCell dgCell, object value)
        {
            if (dgRow == null || dgCell == null)
            {
                return;
            }

            // This uses the same path lookup as reading. The value is written to the row item's
            // property, not to the cell's visual element.
            var targetPathName = ((dgCell.Column as System.Windows.Controls.DataGridBoundColumn).Binding as System.Windows.Data.Binding).Path.Path;
            object rowItem = dgRow.Item;
            TypeDescriptor.GetProperties(rowItem)[targetPathName].SetValue(rowItem, value);
        }
        
        /// <summary>
        /// 指定した位置のセルを取得する
        /// </summary>
        /// <param name="rowIndex">行のインデックス</param>
        /// <param name="colIndex">列のインデックス</param>
        /// <returns>セル</returns>
        public static DataGridCell GetCell(DataGrid dg, int rowIndex, int colIndex)
        {
            if (dg == null)
            {
                return null;
            }

            if (rowIndex < 0 || colIndex < 0)
            {
                return null;
            }

            DataGridRow row = GetRow(dg, rowIndex);
            if (row != null)
            {
                // The cells presenter exists only after the row's template has been applied. A row
                // that has not yet been laid out has none.
                DataGridCellsPresenter presenter = getVisualChild<DataGridCellsPresenter>(row);
                if (presenter == null)
                {   // 仮想化モードができていない場合は、スクロールして表示さい
                    // Scrolling the row and column into view forces layout of the row, after which
                    // the presenter is searched again.
                    dg.ScrollIntoView(row, dg.Columns[colIndex]);
                    presenter = getVisualChild<DataGridCellsPresenter>(row);
                    if (presenter == null)
                    {
                        return null;
                    }
                }

                // 指定された位置のデータセルをリストから入手
                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(colIndex);
                // With column virtualization, the cell container may not exist yet. Scrolling to
                // the column realizes it before the second lookup.
                if (cell == null)
                {
                    // コンテナが見つからなければ列までスクロールしてもう一度取得
                    dg.ScrollIntoView(row.Item, dg.Columns[colIndex]);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(colIndex);
                }
                
                // The result may still be null when the column cannot be realized.
                return cell;
            }
            return null;
        }

        /// <summary>
        /// 指定した位置に行を取得する
        /// </summary>
        /// <param name="rowIndex">行のインデックス</param>
        /// <returns>行</returns>
        public static DataGridRow GetRow(DataGrid dg, int rowIndex)
        {
            if (dg == null)
            {
                return null;
            }

            if (rowIndex < 0)
            {
                return null;
            }

            //仮想化を使っているので、下記の行をやると
            // 普通はrowが返らない
            DataGridRow row = (DataGridRow)dg.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            // Rows outside the visible area are not generated under virtualization, so
            // ContainerFromIndex returns null for them.
            if (row == null)
            {
                try
                { 
                  // A layout pass may generate pending containers. Any exception it throws is
                  // ignored and the lookup continues.
                  dg.UpdateLayout();
                }
                catch( Exception )
                {
                // 何もしない 
                }

                // The index is checked against the item count only on this slow path, before Items
                // is indexed, so an index that is too large returns null instead of throwing.
                if (dg.Items.Count == 0 || rowIndex >= dg.Items.Count )
                {   // 要素がゼロである
                    return null;
                }

                // 特定の行にスクロールする

                // これだけでも、一時的にrowを設定する
                dg.ScrollIntoView(dg.Items[rowIndex]);
                // ScrollIntoView generates the row container, so the second lookup normally
                // succeeds. The grid is left scrolled to that row.
                row = (DataGridRow) dg.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            }
            return row;
        }

        /// <summary>
        /// ビジュアルツリーから指定されたタイプと子の可視要素を取得する
        /// </summary>
        /// <typeparam name="T">取得したい要素のタイプ</typeparam>
        /// <param name="parent">ビジュアルエレメント</param>
        /// <returns>子の可視エレメント</returns>
        private static T getVisualChild<T>(Visual parent) where T : Visual
        {
            // The search is depth first and in child order. Each child is tested, then its own
            // subtree is searched before the next sibling, and the first match is returned. The
            // result is null when there is no match.
            T child = default(T);
            int numChildren = VisualTreeHelper.GetChildrenCount(parent as DependencyObject);

            for (int childLoop = 0; childLoop < numChildren; childLoop++)
            {
                System.Windows.Media.Visual v = (Visual)(VisualTreeHelper.GetChild(parent as DependencyObject, childLoop));
                child = v as T;
                if (child == null)
                {
                    child = getVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        /// <summary>
        /// セルにフォーカスを合わせ選択する
        /// </summary>
        /// <param name="dg">対象DataGrid</param>
        /// <param name="rowIndex">行のインデックス</param>
        /// <param name="colIndex">列のインデックス</param>
        public static void SelectCell( DataGrid dg, int rowIndex, int colIndex, bool scrollIntoView = false) 
        {
            // 範囲にあるときだけ、指定可能にする
            if (dg == null)
            {
                return;
            }

            // Indexes are clamped into range: with 5 items, -3 becomes 0, 2 stays 2 and 9 becomes
            // 4. Every value below 1 becomes 0.
            rowIndex = (rowIndex < 1 ? 0 : rowIndex < dg.Items.Count ? rowIndex : dg.Items.Count - 1);
            colIndex = (colIndex < 1 ? 0 : colIndex < dg.Columns.Count ? colIndex : dg.Columns.Count - 1);
            
            // Exceptions are swallowed, so steps already done, such as focus and selection, stay
            // applied when a later step fails. For example, with an empty grid, Items[rowIndex]
            // has no element to return.
            try
            {
                dg.Focus();
                dg.SelectedIndex = rowIndex;
                // Setting CurrentCell moves the current cell to the given column of the selected
                // row; SelectedIndex only selects the row.
                dg.CurrentCell = new DataGridCellInfo(dg.Items[rowIndex], dg.Columns[colIndex]);
                if (scrollIntoView)
                {   // 必要な場合だけ
                    dg.UpdateLayout();  // 失敗で落ちる場合がある
                    dg.ScrollIntoView(dg.SelectedItem);
                }
            }
            catch (Exception)
            {}
        }

        /// <summary>
        /// Marginを変更した行の見えない場合がある（2017/6/6）その場合は
        /// スクロールビュアーを参照して行の位置を移動する
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public static ScrollViewer GetScrollViewer(UIElement elem)
        {
            if (elem == null)
            {
                return null;
            }

            ScrollViewer sv = null;
            // The loop stops as soon as a ScrollViewer is found, so it returns the first one in
            // depth-first order. A child that is not a UIElement ends that branch with null.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(elem) && sv==null ; i++)
            {
                if (VisualTreeHelper.GetChild(elem, i) is ScrollViewer)
                {
                    sv = (ScrollViewer)VisualTreeHelper.GetChild(elem, i);
                }
                else
                {
                    sv = GetScrollViewer(VisualTreeHelper.GetChild(elem, i) as UIElement);
                }
            }
            return sv;
        }
    }

    /// <summary>
    /// Plain data describing one column for SetupColumns. Width follows that method's convention:
    /// positive for pixels, 0 for hidden or header-sized, negative for a star weight.
    /// </summary>
    public class DataGridColumnDefine
    {
        public string Keyword;
        public string Type;
        public int Width;
        public bool CanResize;
        public bool ReadOnly;
        public bool CanSort;
        public int MaxLength;
        public HorizontalAlignment HAlignment;
        public string HeaderString;

        /// <summary>
        /// The defaults give a left-aligned, resizable, read-only, unsortable column with no length
        /// limit. Its width of 0 is turned into a header-sized column by SetupColumns. An empty
        /// headerStr means the header comes from resources.
        /// </summary>
        public DataGridColumnDefine(
            string key,
            string type,
            int width = 0,
            bool resize = true,
            bool readOnly = true,
            bool sort = false,
            int maxLength = 0,
            HorizontalAlignment alignment = HorizontalAlignment.Left,
            string headerStr = ""
            )
        {
            Keyword = key;
            Type = type;
            Width = width;
            CanResize = resize;
            ReadOnly = readOnly;
            CanSort = sort;
            MaxLength = maxLength;
            HAlignment = alignment;
            HeaderString = headerStr;
        }

    }
}
