/*
 * Lists the sampling data stored for one customer and lets one entry be removed. ShowTable looks
 * up the customer named by WorkingCustId through the FileIO singleton and reads the sampling info
 * for each key in that customer's list. It fills a string DataTable shaped by ColumnDefs,
 * including a formatted start time and a recording length, then publishes it through DataTable.
 * While filling, it sets IsNotOldData when any entry is not flagged as old. WorkingCustId has to
 * be set before Initialize, which only calls ShowTable.
 */
using System;
using System.Data;
using System.Windows;
using Dchecker.Models;
using Dchecker.Views;
using Livet;
using Livet.Messaging;
using Livet.Messaging.Windows;
using System.Windows.Controls;

namespace Dchecker.ViewModels
{
    public class NetMapSelectWindowViewModel : ViewModel
    {
        #region Declaration
        public enum Mode { REC, PLAY }
        public const string Sequence = "Sequence";
        public const string DataKey = "DataKey";
        public const string MapName = "MapName";
        public const string Protocol = "Protocol";
        public const string Model = "Model";
        public const string RecStarted = "RecStarted";
        public const string Period = "Period";

        private DataTable _dataTable;
        #endregion

        #region Properties

        public Mode ProcMode { get; set; }
        public string WorkingCustId { get; set; }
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

        private bool _IsNotOldData;
        /// <summary>
        /// ShowTable raises this to true when any listed entry is new data, and never lowers it.
        /// </summary>
        public bool IsNotOldData
        {
            get
            {
                return this._IsNotOldData;
            }
            set
            {
                if (this._IsNotOldData == value)
                    return;
                this._IsNotOldData = value;
                RaisePropertyChanged("IsNotOldData");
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
        /// Column order here is the order of the table's columns. Each Keyword names a column and
        /// is the indexer used when rows are filled. DataKey is declared with a width of 0.
        /// </summary>
        public DataGridColumnDefine[] ColumnDefs = new DataGridColumnDefine[] {
            new DataGridColumnDefine(Sequence, "Text", 40, false, true, true,
                0, System.Windows.HorizontalAlignment.Left,""),
            new DataGridColumnDefine(DataKey, "Text", 0, false, true, true,
                0, System.Windows.HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(MapName, "Text", 180, true, true, true,
                0, System.Windows.HorizontalAlignment.Left,""),
            new DataGridColumnDefine(Protocol, "Text", 60, false, true, false,
                0, System.Windows.HorizontalAlignment.Center, ""),
            new DataGridColumnDefine(Model, "Text", 120, true, true, true,
                0, System.Windows.HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(RecStarted, "Text", 140, true, true, true,
                0, System.Windows.HorizontalAlignment.Left, ""),
            new DataGridColumnDefine(Period, "Text", 85, true, true, true,
                0, System.Windows.HorizontalAlignment.Left,"")
        };


        public void ShowTable()
        {
            // The old table is disposed before rebuilding, so references to it go stale after each
            // refresh.
            if(this.DataTable != null)
                this.DataTable.Dispose();

            DataTable table = new DataTable();
            foreach (var colDef in this.ColumnDefs)
            {
                table.Columns.Add(new DataColumn(colDef.Keyword, typeof(string)));
            }

            DataProcModel dataProc = DataProcModel.GetInstance();
            CustomerInfo cust = FileIO.GetInstance().ReadCustomerInfo(WorkingCustId);

            // An unknown customer id yields an empty table rather than an error.
            if (cust != null)
            {
                string[] sampDataList = FileIO.GetInstance().GetSampDataList(cust);
                for(int idx = 0; idx < sampDataList.Length; idx++)
                {
                    string dataKey = sampDataList[idx];
                    SamplingInfo sampInfo = FileIO.GetInstance().ReadSampInfo(cust, dataKey);
                    // Keys whose info cannot be read are skipped. The sequence number still comes
                    // from the key's position in the list, so if the first key is skipped the
                    // first row shown is numbered "   2".
                    if (sampInfo == null)
                        continue;

                    DataRow row = table.NewRow();
                    row[Sequence] = (idx + 1).ToString().PadLeft(4);
                    row[DataKey] = sampInfo.DataKey;
                    row[MapName] = sampInfo.MapName;
                    row[Protocol] = sampInfo.Protocol;
                    row[Model] = sampInfo.OutdoorUnitModel;
                    row[RecStarted] = FileIO.DateTimeFormatter(sampInfo.LogStartTime);
                    DateTime startTime = FileIO.GetDateTime(sampInfo.LogStartTime);
                    DateTime endTime = FileIO.GetDateTime(sampInfo.LogEndTime);
                    // Length in whole seconds from start to end, clamped at 0 when the end
                    // precedes the start. For example, 93784 s is shown as "01.02:03:04"
                    // (days.hours:minutes:seconds).
                    int secs = (int)endTime.Subtract(startTime).TotalSeconds;
                    if (secs < 0)
                        secs = 0;
                    row[Period] = new TimeSpan(0, 0, secs).ToString(@"dd\.hh\:mm\:ss");
                    table.Rows.Add(row);

                    if (!sampInfo.OldDchecker)
                    {
                        // It is new data
                        this.IsNotOldData = true;
                    }
                }
            }

            this.DataTable = table;
        }

        /// <summary>
        /// Re-reads the customer by WorkingCustId and removes the entry only when its sampling info
        /// can be read. The table is not rebuilt here, so ShowTable must run again for the row to
        /// disappear.
        /// </summary>
        public void RemoveSampData(string key)
        {
            CustomerInfo cust = FileIO.GetInstance().ReadCustomerInfo(WorkingCustId);
            SamplingInfo sInfo = FileIO.GetInstance().ReadSampInfo(cust, key);
            if (sInfo != null)
            {
                FileIO.GetInstance().RemoveSamplingData(sInfo, false, false);
            }
        }
        #endregion

        #region OnClosing, OnDestroy
        protected override void Dispose(bool disposing)
        {
        }

        #endregion
    }
}
