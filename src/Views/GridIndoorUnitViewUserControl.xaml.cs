/*
 * Displays the parent view model's DataTableIndoorUnit in DataGridIndoorUnit and rebuilds its
 * columns when the view model raises "SamplingDataChanged" or "LabelDefineChanged". The model is
 * attached and subscribed through SetParentViewModel, and Dispose removes the subscription and the
 * reference; every handler does nothing while no model is attached. Rebuilds are posted to a
 * scheduler captured at construction, so they run on the control's UI thread. Row headers are
 * filled from the first column of the matching table row as each row loads.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dchecker.Views
{
    /// <summary>
    /// GridIndoorUnitViewUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class GridIndoorUnitViewUserControl : UserControl, IDisposable
    {
        /// <summary>
        /// Set by SetParentViewModel and cleared by Dispose; a null value makes each handler return
        /// without touching the grid.
        /// </summary>
        private ViewModels.DataViewWindowViewModel parentVM { get; set; }

        public void SetParentViewModel(ViewModels.DataViewWindowViewModel vm)
        {
            parentVM = vm;
            parentVM.PropertyChanged += DataViewWindowViewModel_PropertyChanged;
        }

        /// <summary>
        /// Captured while the control is being constructed, so queued work runs on that thread's
        /// synchronization context; creation on a thread without one throws.
        /// </summary>
        private TaskScheduler uiContext = TaskScheduler.FromCurrentSynchronizationContext();

        public GridIndoorUnitViewUserControl()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            if (parentVM != null)
            {
                parentVM.PropertyChanged -= DataViewWindowViewModel_PropertyChanged;
                parentVM = null;
            }
        }

        public void DataViewWindowViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (parentVM == null)
            {
                Dispose();
                return;
            }

            // Only these two names trigger a rebuild; any other change notification is ignored.
            if (e.PropertyName.Equals("SamplingDataChanged") || e.PropertyName.Equals("LabelDefineChanged"))
            {
                // Rather than running inline, the rebuild is queued to run later on uiContext;
                // exceptions from it are caught inside the task.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        ShowGridData();
                    }
                    catch (Exception)
                    {
                    }
                }, default(System.Threading.CancellationToken), TaskCreationOptions.None, uiContext);
            }
        }

        /// <summary>
        /// Returns false only when no model is attached; a missing or empty-column table still
        /// returns true without changing the grid.
        /// </summary>
        public bool ShowGridData()
        {
            if (parentVM == null)
            {
                return false;
            }
            System.Data.DataTable dt = parentVM.DataTableIndoorUnit;
            if (dt != null && dt.Columns.Count > 0)
            {
                DataGridColumnDefine[] colDef = new DataGridColumnDefine[dt.Columns.Count];
                // Column 0 uses the default width and every later column uses 60, so a 4-column
                // table yields one default column and three columns of width 60.
                colDef[0] = new DataGridColumnDefine(dt.Columns[0].ColumnName, "Text");
                for (int i = 1; i < colDef.Length; i++)
                {
                    colDef[i] = new DataGridColumnDefine(dt.Columns[i].ColumnName, "Text", 60);
                }
                // The grid field is passed by ref and may be replaced by the helper, which is why
                // it is read again below.
                DataGridViewHelper.SetupColumns(ref DataGridIndoorUnit, colDef);

                DataGrid grid = DataGridIndoorUnit;
                // Index 0 is skipped, leaving the first column's header as SetupColumns set it.
                for (int c = 1; c < colDef.Length; c++)
                {
                    grid.Columns[c].Header = dt.Columns[c].ColumnName;
                }

            }
            return true;
        }

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            if (parentVM == null)
            {
                return;
            }
            System.Data.DataTable dt = parentVM.DataTableIndoorUnit;
            if (dt != null && dt.Rows.Count > 0 && dt.Columns.Count > 0)
            {
                // The row's item position indexes the DataTable directly; for example, grid row 2
                // shows dt.Rows[2][0] as its header.
                e.Row.Header = dt.Rows[e.Row.GetIndex()][0];
            }
        }
    
        private void DataGridRange_Loaded(object sender, RoutedEventArgs e)
        {
            // Removes any application-wide cursor override once the grid has finished loading.
            Mouse.OverrideCursor = null;
        }
    }
}
