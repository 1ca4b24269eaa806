/*
 * Lists every recorded sampling data set of every customer in a grid for a selection window, and
 * deletes a chosen data set. ShowTable gets the customer list from the FileIO singleton, then each
 * customer's data keys and the sampling info for each key. It turns each readable data set into
 * one all-string row whose columns follow ColumnDefs. The finished table replaces DataTable, which
 * raises a change notification. Initialize only calls ShowTable. RemoveSampData does not rebuild
 * the table, so ShowTable must run again before a removal shows in the grid.
 */
using System;
using Livet;
using Livet.Commands;
using Livet.Messaging;
using Livet.Messaging.Windows;

using System.Windows;
using System.Windows.Controls;
using Dchecker.Models;
using Dchecker.Views;
using System.Data;


namespace Dchecker.ViewModels
{
    public class CustomerDataSelectWindowViewModel : ViewModel
    {
        /// <summary>
        /// These keywords are both the DataColumn names created in ShowTable and the indexer keys
        /// used when rows are filled, so each value must stay unique and match between the two
        /// uses.
        /// </summary>
        public const string Sequence = "Sequence";
        public const string DataKey = "DataKey";
        public const string CustomerID = "CustomerId";
        public const string CustomerName = "CustomerName";
        public const string MapName = "MapName";
        public const string SystemName = "SystemName";
        public const string RecStarted = "RecStarted";
        public const string RecEnded = "RecEnded";
        public const string Period = "Period";
        public const string SSPerson = "SSPerson";
        public const string SSName = "SSName";
        public const string Protocol = "Protocol";
      
        private DataProcModel dataProc = DataProcModel.GetInstance();

        public string WorkingMapName { get; set; }

        /// <summary>
        /// The order of entries sets the column order of the table built in ShowTable. There is one
        /// entry per keyword constant except RecEnded, so the table has no RecEnded column and
        /// ShowTable never writes one.
        /// </summary>
        public DataGridColumnDefine[] ColumnDefs = {
            new DataGridColumnDefine(
                                        CustomerDataSelectWindowViewModel.Sequence,
                                        "Text", 40, false, true, true, 0,
                                        System.Windows.HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(
                                        CustomerDataSelectWindowViewModel.DataKey,
                                        "Text", 0, false, true, false, 0,
                                        System.Windows.HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(
                                        CustomerDataSelectWindowViewModel.CustomerID,
                                        "Text", 120, true, true, true, 0,
                                        System.Windows.HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(
                                        CustomerDataSelectWindowViewModel.CustomerName,
                                        "Text", 200, true, true, true, 0,
                                        System.Windows.HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(
                                        CustomerDataSelectWindowViewModel.MapName,
                                        "Text",150, true, true, true, 0,
                                        System.Windows.HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(
                                        CustomerDataSelectWindowViewModel.SystemName,
                                        "Text",150, true, true, true, 0,
                                        System.Windows.HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(
                                        CustomerDataSelectWindowViewModel.RecStarted,
                                        "Text",140, true, true, true, 0,
                                        System.Windows.HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(
                                        CustomerDataSelectWindowViewModel.Period,
                                        "Text", 85, true, true, true, 0,
                                        System.Windows.HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(
                                        CustomerDataSelectWindowViewModel.SSPerson,
                                        "Text", 100, true, true, true, 0,
                                        System.Windows.HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(
                                        CustomerDataSelectWindowViewModel.SSName,
                                        "Text", 100, true, true, true, 0,
                                        System.Windows.HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(
                                        CustomerDataSelectWindowViewModel.Protocol,
                                        "Text", 0, false, true, false, 0,
                                        System.Windows.HorizontalAlignment.Left, "")
        };

        private DataTable _dataTable;
        public DataTable DataTable
        {
            get { return _dataTable; }
            // Assigning the same reference returns early, so no change notification is raised for
            // it.
            set { if (_dataTable == value) return;
                _dataTable = value;
                RaisePropertyChanged("DataTable"); }
        }

        public void Initialize()
        {
            ShowTable();
        }
        public void ShowTable()
        {
            // The previous table is disposed before the new one is built, but the property keeps
            // pointing at the disposed table until the assignment at the end of this method.
            if (DataTable != null) DataTable.Dispose();

            DataTable table = new DataTable();

            foreach (DataGridColumnDefine dc in ColumnDefs)
            {
                // Every column is typed string, so numbers and times are stored as preformatted
                // text.
                table.Columns.Add(new DataColumn(dc.Keyword, typeof(string)));
            }

            CustomerInfo[] customersList = FileIO.GetInstance().GetCustomerList();

            // i counts only rows actually added, so sequence numbers stay consecutive when a data
            // key's sampling info is null and skipped.
            int i = 0;
            foreach (CustomerInfo customerInfo in customersList)
            {
                string[] dataKeys = FileIO.GetInstance().GetSampDataList(customerInfo);
                foreach (string dataKey in dataKeys)
                {
                    SamplingInfo samplingInfo = FileIO.GetInstance().ReadSampInfo(customerInfo, dataKey);
                    if (samplingInfo == null) continue;

                    DataRow row = table.NewRow();

                    // The sequence is 1-based and left-padded to width 4, so the seventh row gets
                    // "   7". Padded values keep numeric order under text sorting up to 9999.
                    row[Sequence] = (i + 1).ToString().PadLeft(4);
                    row[DataKey] = samplingInfo.DataKey;
                    row[CustomerID] = samplingInfo.CustomerInfo.Id;
                    row[CustomerName] = samplingInfo.CustomerInfo.Name;
                    row[MapName] = samplingInfo.MapName;
                    row[SystemName] = samplingInfo.SystemName;
                    row[RecStarted] = FileIO.DateTimeFormatter(samplingInfo.LogStartTime);
                    DateTime startTime = FileIO.GetDateTime(samplingInfo.LogStartTime);
                    DateTime endTime = FileIO.GetDateTime(samplingInfo.LogEndTime);
                    // Elapsed time is truncated to whole seconds, and an end before the start is
                    // clamped to zero. For a start at 10:00:00 and an end at 11:30:05, totalSec is
                    // 5405 and Period shows "00.01:30:05".
                    int totalSec = (int)endTime.Subtract(startTime).TotalSeconds;
                    if (totalSec < 0) totalSec = 0;
                    row[Period] = new TimeSpan(0, 0, totalSec).ToString(@"dd\.hh\:mm\:ss");
                    row[SSPerson] = samplingInfo.CustomerInfo.SSPerson;
                    row[SSName] = samplingInfo.CustomerInfo.SSName;
                    row[Protocol] = samplingInfo.Protocol;

                    table.Rows.Add(row);

                    i++; // 登録実施したら順番をインクリメント
                }
            }
            // A new table is always a different reference, so this assignment always raises the
            // change notification.
            DataTable = table;
        }
        /// <summary>
        /// The customer is read by id and its sampling info by key. If that info cannot be read,
        /// nothing is removed and no error is reported. The compress flag, true by default, is
        /// passed through to FileIO, while the second argument is fixed at false.
        /// </summary>
        public void RemoveSampData(string id, string key, bool compress=true)
        {
            CustomerInfo customer = FileIO.GetInstance().ReadCustomerInfo(id);
            SamplingInfo sampinfo = FileIO.GetInstance().ReadSampInfo(customer, key);
            if (sampinfo != null)
                FileIO.GetInstance().RemoveSamplingData(sampinfo,false, compress);
        }
        protected override void Dispose(bool disposing)
        {

        }
    }
}
