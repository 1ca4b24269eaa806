/*
 * Builds the grid data for a customer list window. ShowTable asks the FileIO singleton for every
 * stored customer and leaves out entries whose Id is "(REC_ONLY)". It fills a string-only
 * DataTable whose columns come from ColumnDefs and then publishes it through the DataTable
 * property, so bound views refresh. Initialize only runs ShowTable. IsEmptyCustomer looks at a
 * customer's folder on disk and reports whether it has any subfolders.
 */
using System;
using System.Data;
using System.IO;
using System.Windows;
using Dchecker.Models;
using Dchecker.Views;
using Livet;
using Livet.Messaging;
using Livet.Messaging.Windows;
using System.Windows.Controls;

namespace Dchecker.ViewModels
{
    public class CustomerInfoWindowViewModel : ViewModel
    {
        #region Declaration
        public const string Sequence = "Sequence";
        public const string CustomerID = "CustomerId";
        public const string CustomerName = "CustomerName";
        public const string SSPerson = "SSPerson";
        public const string SSName = "SSName";

        private DataTable _dataTable;
        #endregion

        #region Properties
        /// <summary>
        /// A change notification is raised only when a different table instance is assigned;
        /// editing rows of the same instance raises nothing here.
        /// </summary>
        public DataTable DataTable
        {
            get
            {
                return _dataTable;
            }
            set
            {
                if (this._dataTable == value)
                    return;
                this._dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }

        private bool _EnableRecOnlyFunction;
        public bool EnableRecOnlyFunction
        {
            get
            {
                return this._EnableRecOnlyFunction;
            }
            set
            {
                if (this._EnableRecOnlyFunction == value)
                    return;
                this._EnableRecOnlyFunction = value;
                RaisePropertyChanged("EnableRecOnlyFunction");
            }
        }
        #endregion

        #region Initializer
        public void Initialize()
        {
            ShowTable();
        }
        #endregion

        #region Table Handlers

        /// <summary>
        /// Array order sets the column order of the table ShowTable builds. Each definition's
        /// Keyword becomes that column's name, and the same constants are used as row indexers when
        /// rows are filled.
        /// </summary>
        public DataGridColumnDefine[] ColumnDefs = new DataGridColumnDefine[] {
            new DataGridColumnDefine(Sequence, "Text", 40, false, true, true,
                0, System.Windows.HorizontalAlignment.Left,""),
            new DataGridColumnDefine(CustomerID, "Text", 120, true, true, true,
                0, System.Windows.HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(CustomerName, "Text", 200, true, true, true,
                0, System.Windows.HorizontalAlignment.Left,""),
            new DataGridColumnDefine(SSPerson, "Text", 100, true, true, true,
                0, System.Windows.HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(SSName, "Text", 100, true, true, true,
                0, System.Windows.HorizontalAlignment.Left, "")
        };


        public void ShowTable()
        {
            // The previous table is disposed before a new one is built, so a holder of the old
            // reference must not use it after a refresh.
            if(DataTable != null)
                DataTable.Dispose();
            DataTable table = new DataTable();
            foreach (var colDef in this.ColumnDefs)
            {
                table.Columns.Add(new DataColumn(colDef.Keyword, typeof(string)));
            }

            DataProcModel dataProc = DataProcModel.GetInstance();
            CustomerInfo[] customers = FileIO.GetInstance().GetCustomerList();

            // seq counts only rows actually added, so skipped customers leave no gaps. Numbers are
            // padded to width 4 (1 gives "   1", 10 gives "  10"), so as text they sort in numeric
            // order up to 9999.
            int seq = 0;

            foreach (CustomerInfo cust in customers)
            {
                // Customers with exactly this Id never appear in the grid.
                if(cust.Id.Equals("(REC_ONLY)"))
                {
                    continue;
                }

                DataRow row = table.NewRow();
                row[Sequence] = (seq + 1).ToString().PadLeft(4);
                row[CustomerID] = cust.Id;
                row[CustomerName] = cust.Name;
                row[SSPerson] = cust.SSPerson;
                row[SSName] = cust.SSName;
                table.Rows.Add(row);

                seq++;
            }

            // Assigning through the property after the table is filled raises one change
            // notification for the whole rebuild.
            this.DataTable = table;
        }

        /// <summary>
        /// Judge a customer folder holds no data folders
        /// </summary>
        /// <returns>true: empty, false: not empty</returns>
        public bool IsEmptyCustomer(string id)
        {

            // Only subdirectories count, so a folder holding files but no subfolders still yields
            // true.
            string folder = FileIO.GetInstance().GetCustomerFolder(id);
            var subFolders = Directory.GetDirectories(folder);
            if (subFolders != null && subFolders.Length != 0)
                return false;

            return true;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
        }
    }
}
