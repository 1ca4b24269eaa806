/*
 * Keeps a time-sorted window of SamplingData keyed by 14-character timestamps, filled either live
 * from DataProcModel.DataUpdatedEvent (ONLINE) or from files within a minute limit (OFFLINE). From
 * that window the class builds the grid tables for the sample at cursor A, the range table between
 * cursors A and B, the per-unit tables and the chart point lists, converting every label through
 * the DataProcModel singleton. Initialize must run first: it subscribes, reads customer and
 * sampling info, and sizes the slots and tables. StartLogging and StopLogging post status
 * requests, and a background monitorTask polls every 500 ms to show progress and clear the
 * recording flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Livet;
using Livet.Messaging;
using Livet.Messaging.Windows;

using Dchecker.Models;
using Dchecker.Views;
using Dchecker.Properties;

namespace Dchecker.ViewModels
{
    /// <summary>
    /// Derives from Livet's ViewModel. Its RaisePropertyChanged is used throughout, and its
    /// Dispose(bool) is overridden at the end to drop the event subscription and the collections.
    /// </summary>
    public class DataViewWindowViewModel : ViewModel
    {
        public enum VMode { MAP, DATA };
        public enum PMode { OFFLINE, ONLINE };

        /// <summary>
        /// ViewMode chooses MAP or DATA for IsMapMode, IsDataMode and CanInput. ProcMode drives
        /// most branches. ONLINE skips cursor clamping and file loading, keeps a single selectable
        /// time, throttles redraws and trims old chart points. OFFLINE loads from files and builds
        /// charts only on rebuild.
        /// </summary>
        public VMode ViewMode { get; set; }
        public PMode ProcMode { get; set; }
        /// <summary>
        /// Both Visibility values are computed from ProcMode on each read. Hidden rather than
        /// Collapsed keeps the element's layout space.
        /// </summary>
        public Visibility IsOnline { get { return (PMode.ONLINE == ProcMode) ? Visibility.Visible : Visibility.Hidden; } }
        public Visibility IsOffline { get { return (PMode.OFFLINE == ProcMode) ? Visibility.Visible : Visibility.Hidden; } }

        /// <summary>
        /// When no logging run is active, these two values must be set before Initialize, because
        /// they choose which customer and sampling info FileIO reads. SaveSamplingInfo reads again
        /// with the same pair to detect changes.
        /// </summary>
        public string WorkingCustId { get; set; }
        public string WorkingMapKey { get; set; }
        public CustomerInfo WorkingCustInfo { get; set; }
        public SamplingInfo WorkingSampInfo { get; set; }

        /// <summary>
        /// The DataProcModel singleton holds the live sample, the working label definitions and the
        /// logging status that are shared with the sampling side. Dispose sets this field to null,
        /// and the update handler and monitorTask both treat null as the signal to stop.
        /// </summary>
        private DataProcModel dataProc = DataProcModel.GetInstance();
        /// <summary>
        /// Holds a clone of the sample with the most Data entries added so far. The grid, range and
        /// legend builders convert each label against it to decide which labels get a row at all,
        /// so a value missing from the current sample shows "---" instead of making the row vanish.
        /// Initialize and StartSampling clear it before new samples arrive.
        /// </summary>
        public SamplingData BestSamplingData = new SamplingData("", new SortedDictionary<int, byte[]>());
        /// <summary>
        /// Width, in minutes, of the sample window that SamplingDataList keeps and that files are
        /// loaded for. Initialize rescales it only on its OFFLINE path, so an ONLINE window keeps
        /// the default 60 minutes.
        /// </summary>
        private int _actualDataRangeMinuteMax = DataKeepMaxForOffline;

        /// <summary>
        /// A LogInterval of 0 makes StartLogging return without logging. LogPeriod is copied into
        /// WorkingSampInfo.LogPeriod, which monitorTask compares with elapsed seconds; a value of 0
        /// means no end time is checked.
        /// </summary>
        public int LogInterval { get; set; }
        public int LogPeriod { get; set; }

        #region startup thread
        /// <summary>
        /// Non-null while monitorTask runs. StartSampling creates it and starts the task only when
        /// it is null, monitorTask sets it back to null when it exits, and StartLogging refuses to
        /// start while it is null.
        /// </summary>
        public CancellationTokenSource MonitorTaskTokenSource;
        #endregion

        /// <summary>
        /// DataKeepMaxForOnline is the age, in minutes before DataRangeEnd, beyond which
        /// BuildChartData drops chart points in ONLINE mode. DataKeepMaxForOffline is the base
        /// window that Initialize scales by the log interval.
        /// </summary>
        public const int DataKeepMaxForOnline = 60;     // 分
        public const int DataKeepMaxForOffline = 60;    // 分
        /// <summary>
        /// Column names of the grid tables that BuildGridData fills. LogDateTime is the time column
        /// of the range table.
        /// </summary>
        public const string Index = "Index";
        public const string Selected = "Selected";
        public const string ShowChart = "ShowChart";
        public const string YAxis = "YAxis";
        public const string DataKind = "DataKind";
        public const string DataLabel = "DataLabel";
        public const string DataLabelOriginal = "DataLabelOriginal";
        public const string DataLabelEdit = "DataLabelEdit";
        public const string DataValue = "DataValue";
        public const string LogDateTime = "LogDateTime";
        /// <summary>
        /// Sets the column order of every grid table that BuildGridData creates, and the set of
        /// columns copied when a row is rebuilt. DataLabelEdit comes after DataValue here, although
        /// its constant is declared earlier.
        /// </summary>
        public string[] GridColumnIds = { Index, Selected, ShowChart, YAxis, DataKind, DataLabel, DataLabelOriginal, DataValue, DataLabelEdit }; 
        /// <summary>
        /// Color tables for the 16 analog and 6 digital chart slots, matching the slot counts that
        /// Initialize creates. An entry of -1 marks a free slot; otherwise the entry holds its own
        /// index. SetupUsedColorTable fills the tables once unless forced, and GetNextColorIndex
        /// and ReleaseColorIndex hand slots out and take them back.
        /// </summary>
        private bool _colorTableSetupDone = false;
        private int[] _usedColorTableA = { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
        private int[] _usedColorTableD = { -1, -1, -1, -1, -1, -1 };

        /// <summary>
        /// Start and end of the displayed range, stored as timestamp keys. Every assignment
        /// re-clamps the cursors through adjustCursorAB, including the assignments made inside
        /// LoadSampDataList and in the live handler.
        /// </summary>
        private string _DataRangeStart = "";
        public string DataRangeStart {
            get { return _DataRangeStart; }
            set {
                _DataRangeStart = value;
                adjustCursorAB();
            }
        }
        private string _DataRangeEnd = "";
        public string DataRangeEnd {
            get { return _DataRangeEnd; }
            set {
                _DataRangeEnd = value;
                adjustCursorAB();
            }
        }
        /// <summary>
        /// Keeps cursors A and B inside the first and last keys of SamplingDataList, comparing the
        /// raw backing fields with the keys as strings. Example: with keys K1 &lt; K2 &lt; K3, a
        /// cursor A before K1 becomes K1 and a cursor B after K3 becomes K3, while cursors already
        /// inside the range are left alone.
        /// </summary>
        private void adjustCursorAB()
        {
            // In ONLINE mode the live handler sets cursor A itself, so no clamping is done here.
            if (PMode.ONLINE == ProcMode) {
                return;
            }
            try {
                // With no samples there is nothing to clamp against, and NeedRangeRefresh is left
                // as it was.
                if (SamplingDataList.Keys.Count == 0) {
                    return;
                }
                // The assignments go through the property setters, so they also set
                // NeedRangeRefresh and raise change notices. Any exception is swallowed, and the
                // range refresh flag is still set below.
                if (string.Compare(_CursorTimeAString, SamplingDataList.Keys[0]) < 0) {
                    CursorTimeAString = SamplingDataList.Keys[0];
                }
                if (string.Compare(_CursorTimeBString, SamplingDataList.Keys[0]) < 0) {
                    CursorTimeBString = SamplingDataList.Keys[0];
                }
                if (string.Compare(_CursorTimeBString, SamplingDataList.Keys[SamplingDataList.Keys.Count - 1]) > 0) {
                    CursorTimeBString = SamplingDataList.Keys[SamplingDataList.Keys.Count - 1];
                }
                if (string.Compare(_CursorTimeAString, SamplingDataList.Keys[SamplingDataList.Keys.Count - 1]) > 0) {
                    CursorTimeAString = SamplingDataList.Keys[SamplingDataList.Keys.Count - 1];
                }
            } catch (Exception) {
                /* DO NOTHING */
            }
            NeedRangeRefresh = true;
            return;
        }

        /// <summary>
        /// Cursor A key that the grid tables were last built for. BuildGridData returns early when
        /// this equals cursor A, so clearing it (from MaxGrids, UpdateLabelDefine or a rebuild)
        /// forces the next build.
        /// </summary>
        public string CurrDataTimestamp { get; set; }

        //
        // 初期化
        //  - 新規追加：カスタマ、サンプリングの状態を開放
        public void Initialize()
        {
            // Subscribes first, so live samples that arrive during the rest of setup still reach
            // the handler. Dispose removes this subscription.
            dataProc.DataUpdatedEvent += dataProc_DataUpdatedEvent;
            // When DataProcModel is already logging, the window reattaches to that run. The
            // sampling info comes from DataProcModel through MergeSamplingInfo and Recording is
            // turned on, instead of reading the info from files.
            if(DataProcModel.EnumLoggingStatus.Logging == dataProc.LoggingStatus) {
                MergeSamplingInfo();
                WorkingCustInfo = WorkingSampInfo.CustomerInfo.Clone();
                Recording = true;
            }
            else {
                WorkingCustInfo = FileIO.GetInstance().ReadCustomerInfo(WorkingCustId);
                WorkingSampInfo = FileIO.GetInstance().ReadSampInfo(WorkingCustInfo, WorkingMapKey);
            }
            // Either read can yield null. Setup then stops here, leaving the tables and chart
            // slots unsized.
            if (WorkingCustInfo == null || WorkingSampInfo == null) {
                return;
            }
            // If either SSPerson or SSName is empty, both are replaced from a clone of the system
            // settings.
            if (string.IsNullOrEmpty(WorkingCustInfo.SSPerson) || string.IsNullOrEmpty(WorkingCustInfo.SSName)) {
                SystemSettings sys = FileIO.GetInstance().SysSettings.Clone();
                WorkingCustInfo.SSPerson = sys.SSPerson;
                WorkingCustInfo.SSName = sys.SSName;
            }
            WorkingSampInfo.CustomerInfo = WorkingCustInfo;

            // During logging the graph setting held by DataProcModel is used, because it carries
            // the settings stored when logging started.
            GraphSetting gs = WorkingSampInfo.GraphSetting.Clone();
            if (DataProcModel.EnumLoggingStatus.Logging == dataProc.LoggingStatus) {
                gs = dataProc.WorkingGraphSetting.Clone();
            }
            // The X-axis range is kept as a converter index; GraphTimeRangeValue converts it back
            // when saving.
            GraphTimeRangeConverter gtr = new GraphTimeRangeConverter();
            GraphTimeRangeIndex = (int)gtr.Convert(gs.XAxisRange, null, null, null);
            // An inverted or empty Y range gets a 100-unit span, so min 50 and max 20 becomes
            // 50..150. The values are appended, so the range collections are expected to be empty
            // on entry.
            if (gs.YAxisMinVal[0] >= gs.YAxisMaxVal[0]) {
                gs.YAxisMaxVal[0] = gs.YAxisMinVal[0] + 100;
            }
            if(LineYAxis1Range != null) {
                LineYAxis1Range.Add(gs.YAxisMinVal[0]);
                LineYAxis1Range.Add(gs.YAxisMaxVal[0]);
            }
            if (gs.YAxisMinVal[1] >= gs.YAxisMaxVal[1]) {
                gs.YAxisMaxVal[1] = gs.YAxisMinVal[1] + 100;
            }
            if (LineYAxis2Range != null) {
                LineYAxis2Range.Add(gs.YAxisMinVal[1]);
                LineYAxis2Range.Add(gs.YAxisMaxVal[1]);
            }
            if (gs.YAxisMinVal[2] >= gs.YAxisMaxVal[2]) {
                gs.YAxisMaxVal[2] = gs.YAxisMinVal[2] + 100;
            }
            if (LineYAxis3Range != null) {
                LineYAxis3Range.Add(gs.YAxisMinVal[2]);
                LineYAxis3Range.Add(gs.YAxisMaxVal[2]);
            }
            // Creates the 16 analog and 6 digital legend slots with one empty chart point list per
            // slot, matching the sizes of the color tables. BuildChartData and
            // SelectAnalogAndDigitalData index these lists by slot number.
            if(AnalogItems != null) {
                AnalogItems.Clear();
                for (int i = 0; i < 16; i++) {
                    if (LineChartData != null) {
                        LineChartData.Add(new List<ChartPoint>());
                    }
                    AnalogItems.Add("");
                }
            }
            if(DigitalItems != null) {
                DigitalItems.Clear();
                for (int i = 0; i < 6; i++) {
                    if(OnOffChartData != null) {
                        OnOffChartData.Add(new List<ChartPoint>());
                    }
                    DigitalItems.Add("");
                }
            }
            // Pads both grid collections to CONST_MaxGrids tables, so BuildGridData can clear and
            // reuse them by index.
            if (DataTableOut != null && DataTableIn != null) {
                while (DataTableOut.Count < CONST_MaxGrids) {
                    DataTableOut.Add(new DataTable());
                }
                while (DataTableIn.Count < CONST_MaxGrids) {
                    DataTableIn.Add(new DataTable());
                }
            }
            //-----------------------------------
            MapName = WorkingSampInfo.MapName;
            LabelDefName = WorkingSampInfo.LabelDefineName;
            //-----------
            SystemSettings sys1 = FileIO.GetInstance().SysSettings.Clone();
            // A stored LogInterval of 0 means the info has no logging settings yet, so both the
            // interval and the period come from the system settings. A manual-stop setting gives a
            // period of 0, which means no automatic end.
            LogInterval = (0 == WorkingSampInfo.LogInterval) ? sys1.SamplingRate : WorkingSampInfo.LogInterval;
            LogPeriod = (0 == WorkingSampInfo.LogInterval) ? ((true == sys1.ManualStop) ? 0 : sys1.SamplingTime) : (int)WorkingSampInfo.LogPeriod;
            // ONLINE mode starts sampling and skips file loading, so the window size stays at its
            // default.
            if (PMode.ONLINE == ProcMode) {
                /* 起動直後だけ実施 */
                StartSampling(true);
                //-------------------
                return;
            }
            //-------------------

            //-----------------------------------
            if (WorkingSampInfo.LogInterval > 0) {
                // The range scales with the log interval using integer division. LogInterval 10
                // gives 60 * 2 = 120 minutes, 5 gives 60 minutes, and a value below 5 counts as
                // 5. A value of 0 or less leaves the default DataKeepMaxForOffline.
                _actualDataRangeMinuteMax = DataKeepMaxForOffline * (Math.Max(5, WorkingSampInfo.LogInterval) / 5);
            }
            // Sets the widest possible range first, so that LoadSampDataList, when given no
            // explicit bounds, clamps to the whole recorded timeline.
            DataRangeStart = FileIO.SafeDateTimeToTimeStampString(FileIO.GetInstance().DateTime_SafeMinValue);
            DataRangeEnd = FileIO.SafeDateTimeToTimeStampString(DateTime.MaxValue);
            //---- データ取り込み範囲
            string st = null, et = null;
            // When a begin time was saved, only the window from that time up to begin plus the
            // window length is loaded. Example: a log interval of 10 gives a 120-minute window, so
            // a begin time of 09:00 loads up to 11:00.
            if(FileIO.GetInstance().DateTime_SafeMinValue != WorkingSampInfo.GraphSetting.BeginTime) {
                st = FileIO.SafeDateTimeToTimeStampString(WorkingSampInfo.GraphSetting.BeginTime);
                et = FileIO.SafeDateTimeToTimeStampString(FileIO.GetDateTime(st).AddMinutes(_actualDataRangeMinuteMax));
            }
            // Cleared so that the fullest record is chosen again, from the loaded samples only.
            BestSamplingData.Timestamp = "";
            BestSamplingData.Data.Clear();
            // When loading reports true, the loaded start becomes the saved begin time and
            // DataProcModel gets a clone of the info and the label definitions. Cursors left empty
            // are then placed at the range ends, followed by a chart refresh and a
            // "LabelDefineChanged" notice.
            if(LoadSampDataList(st, et)) {
                WorkingSampInfo.GraphSetting.BeginTime = FileIO.GetDateTime(DataRangeStart);
                dataProc.SetSampInfo(WorkingSampInfo.Clone());
                dataProc.GetSampInfo();
                dataProc.SetupLabelDefines(true);
                if (string.IsNullOrEmpty(CursorTimeAString)) {
                    CursorTimeAString = DataRangeStart;
                }
                if (string.IsNullOrEmpty(CursorTimeBString)) {
                    CursorTimeBString = DataRangeEnd;
                }
                NeedChartRefresh = true;
                RaisePropertyChanged("LabelDefineChanged");
            }
            //-----------------------------------
        }
        //-----------------------------------
        private void dataProc_DataUpdatedEvent(object sender, EventArgs e)
        {
            // Runs on each DataProcModel update. A null model means this instance is being torn
            // down.
            if(null == dataProc) {
                Dispose();
                return;
            }
            if(null == dataProc.WorkingSampData) {
                return;
            }
            // Takes a clone, so later changes to DataProcModel's working sample don't alter the
            // stored record.
            SamplingData CurrData = dataProc.WorkingSampData.Clone();
            /* 更新時にすでに中止していたら処理しない */
            if (null == SamplingDataList || 
                (0 == SamplingDataList.Count && 0 == CurrData.Data.Count)) {
                return;
            }
            //-----------------------------------
            if (_CursorTimeAString == CurrData.Timestamp) {
                return;
            }
            // Cursors A and C follow the newest sample. The backing field is written directly,
            // which skips the setter's reverse formatting and its change notices. DataRangeEnd's
            // setter calls adjustCursorAB, which returns at once in ONLINE mode.
            _CursorTimeAString = CurrData.Timestamp;
            _CursorTimeCString = CursorTimeAString;
            DataRangeEnd = CurrData.Timestamp;
            // Returns false for an invalid or already stored timestamp, and the time lists and the
            // chart then stay unchanged.
            if (false == addSamplingDataList(CurrData)) {
                return;
            }
            //
            string limitE = CurrData.Timestamp;
            DateTime dt = FileIO.GetDateTime(limitE);
            string limitS = FileIO.SafeDateTimeToTimeStampString(dt.AddMinutes(-_actualDataRangeMinuteMax));
            removeSamplingDataList(limitS, limitE);
            //-----------
            ShowErrorCode();
            ShowProtectStatus();
            //-----------
            try {
                // Throttles redraws in ONLINE mode once more than two samples exist. A
                // "SamplingDataChanged" notice is raised at most once every 5 seconds, although
                // every sample is still stored. With 1-second samples, roughly four updates in
                // five skip the notice.
                if(PMode.ONLINE == ProcMode &&
                    SamplingDataList.Count > 2 &&
                    DateTime.Now < (_lastDrawDateTime.AddSeconds(5)) ) {
                    return;
                }
                _lastDrawDateTime = DateTime.Now;
            } catch (Exception) {
                /* DO NOTHING */
            }
            RaisePropertyChanged("SamplingDataChanged");
        }
        /// <summary>
        /// Adds a sample under its timestamp and reports whether it was new. The timestamp must be
        /// exactly 14 characters; null, any other length and duplicates return false without
        /// changes. dataListOnly, used by LoadSampDataList, stores only the record and
        /// BestSamplingData and leaves the time lists alone.
        /// </summary>
        private bool addSamplingDataList(SamplingData sd, bool dataListOnly = false)
        {
            string ts = sd.Timestamp;
            if (null == ts || ts.Length != 14) {
                return false;
            }
                try {
                    if (SamplingDataList.ContainsKey(ts)) {
                        return false;
                    }
                    //-----------
                    SamplingDataList.Add(ts, sd);
                    // Only a strictly larger Data count replaces the reference record, so on a tie
                    // the first record stays.
                    if (BestSamplingData.Data.Count < sd.Data.Count) {
                        BestSamplingData = sd.Clone();
                    }
                    //-----------
                    if (false == dataListOnly) {
                        // ONLINE keeps a single selectable entry, overwritten with the newest
                        // formatted time. OFFLINE appends each formatted time that is not yet
                        // listed.
                        if (false == SamplingTimeListAll.Contains(ts)) {
                            SamplingTimeListAll.Add(ts);
                        }
                        string str = FileIO.DateTimeFormatter(ts);
                        if (PMode.ONLINE == ProcMode) {
                            if (0 == SamplingTimeListSelected.Count) {
                                SamplingTimeListSelected.Add(str);
                            } else {
                                SamplingTimeListSelected[0] = str;
                            }

                        } else if (false == SamplingTimeListSelected.Contains(str)) {
                            SamplingTimeListSelected.Add(str);
                        }
                    }
                } catch (Exception) {
                    /* DO NOTHING */
                }
            return true;
        }
        /// <summary>
        /// Trims SamplingDataList to keys between limitStart and limitEnd inclusive, comparing keys
        /// as strings and relying on their sorted order. It removes keys from the front until one
        /// is not before limitStart, then from the back until one is not after limitEnd.
        /// </summary>
        private void removeSamplingDataList(string limitStart, string limitEnd)
        {
            int rcnt = 0;
            try {
                //----- removing datas out of range from start
                for (int i = 0; i < SamplingDataList.Keys.Count; i++) {
                    string ts = SamplingDataList.Keys[i];
                    if (ts.CompareTo(limitStart) >= 0) {
                        break;
                    }
                    SamplingDataList.Remove(ts);
                    // Removing a key shifts the remaining keys down, so the same index is checked
                    // again.
                    i--;
                    rcnt++;
                }
                //----- removing datas out of range from end
                for (int i = SamplingDataList.Keys.Count - 1; i >= 0; i--) {
                    string ts = SamplingDataList.Keys[i];
                    if (ts.CompareTo(limitEnd) <= 0) {
                        break;
                    }
                    SamplingDataList.Remove(ts);
                    rcnt++;
                }
                // Only when something was removed is spare capacity released and a forced full
                // collection run, to give back the memory of the dropped sample buffers.
                if (rcnt > 0) {
                    SamplingDataList.TrimExcess();
                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                }
            } catch (Exception) {
                /* DO NOTHING */
            }
        }

        /// <summary>
        /// Time-sorted store of the loaded samples, keyed by timestamp. The grid, range and chart
        /// builders read it; the live handler and LoadSampDataList add to it.
        /// </summary>
        public SortedList<string, SamplingData> SamplingDataList
        {
            get {
                return _SamplingDataList;
            }
            set {
                _SamplingDataList = value;
            }
        }

        //---- data range list
        public List<string> SamplingTimeListAll
        {
            // Every timestamp of the sampling info, either read from its folder by
            // LoadSampDataList or added live. The index lookups and the limit checks rely on
            // ascending order.
            get {
                return _SamplingTimeListAll;
            }
            set {
                _SamplingTimeListAll = value;
            }
        }
        /// <summary>
        /// Formatted times offered for selection. It is a DispatcherCollection bound to the UI
        /// dispatcher, so changes reach bound controls on that thread.
        /// </summary>
        private DispatcherCollection<string> _SamplingTimeListSelected =
            new DispatcherCollection<string>(DispatcherHelper.UIDispatcher);
        public DispatcherCollection<string> SamplingTimeListSelected
        {
            get {
                return _SamplingTimeListSelected;
            }
        }

        /*
         * Timestampにもっとも近い在庫データの添え字を返す
         */ 
        public int SearchTimeListIndex(string timeStr, bool ascending)
        {
            // Compares timeStr as a string with the formatted entries, so timeStr must be in the
            // same formatted form. Ascending returns the first entry not before timeStr, or the
            // last index when there is none (-1 on an empty list). Descending returns the last
            // entry not after timeStr, or 0. Example: with entries T1 < T2 < T3 and a time between
            // T1 and T2, ascending gives 1 and descending gives 0.
            if (ascending) {
                for (int idx = 0; idx < SamplingTimeListSelected.Count; idx++) {
                    if (SamplingTimeListSelected[idx].CompareTo(timeStr) >= 0) {
                        return idx;
                    }
                }
                return SamplingTimeListSelected.Count - 1;
            } else {
                for (int idx = SamplingTimeListSelected.Count - 1; idx >= 0; idx--) {
                    if (SamplingTimeListSelected[idx].CompareTo(timeStr) <= 0) {
                        return idx;
                    }
                }
                return 0;
            }
        }

        //---- CSV data
        private ObservableCollection<DataTable> _DataTableOut = 
            new ObservableCollection<DataTable>();
        /// <summary>
        /// Grid tables for the rows before the indoor marker (Out) and after it (In). BuildGridData
        /// reuses the tables by index, so bound grids keep the same table objects.
        /// </summary>
        public ObservableCollection<DataTable> DataTableOut
        {
            get {
                return _DataTableOut;
            }
            set {
                _DataTableOut = value;
            }
        }
        private ObservableCollection<DataTable> _DataTableIn =
            new ObservableCollection<DataTable>();
        public ObservableCollection<DataTable> DataTableIn
        {
            get {
                return _DataTableIn;
            }
            set {
                _DataTableIn = value;
            }
        }
        //--------
        private DataTable _DataTableRange =
            new DataTable();
        /// <summary>
        /// Range table rebuilt by BuildRangeData. Its columns accumulate across calls, because only
        /// its rows are cleared.
        /// </summary>
        public DataTable DataTableRange {
            get { return _DataTableRange; }
            set {
                if (this._DataTableRange == value) return;
                _DataTableRange = value;
                RaisePropertyChanged("DataTableRange");
            }
        }

        private DataTable _DataTableIndoorUnit = null;
        /// <summary>
        /// BuildMultiUnitData replaces the per-unit tables rather than clearing them, so each
        /// assignment raises a change notice for the bound grid.
        /// </summary>
        public DataTable DataTableIndoorUnit {
            get { return _DataTableIndoorUnit; }
            set {
                if (this._DataTableIndoorUnit == value) return;
                _DataTableIndoorUnit = value;
                RaisePropertyChanged("DataTableIndoorUnit");
            }
        }
        /// <summary>
        /// Star-sized grid lengths for the unit panels. BuildMultiUnitData and hideMultiUnitGrid
        /// set them to "0" to collapse a panel.
        /// </summary>
        private string _IndoorMaxHeight = "30*";
        public string IndoorMaxHeight {
            get { return _IndoorMaxHeight; }
            set {
                if (_IndoorMaxHeight == value) {
                    return;
                }
                _IndoorMaxHeight= value;
                RaisePropertyChanged("IndoorMaxHeight");
            }
        }

        private string _IndoorMaxWidth = "60*";
        public string IndoorMaxWidth {
            get { return _IndoorMaxWidth; }
            set {
                if (_IndoorMaxWidth == value) {
                    return;
                }
                _IndoorMaxWidth = value;
                RaisePropertyChanged("IndoorMaxWidth");
            }
        }

        private DataTable _DataTableBoostUnit = null;
        public DataTable DataTableBoostUnit {
            get { return _DataTableBoostUnit; }
            set {
                if (this._DataTableBoostUnit == value) return;
                _DataTableBoostUnit = value;
                RaisePropertyChanged("DataTableBoostUnit");
            }
        }

        private string _BoostMaxHeight = "30*";
        public string BoostMaxHeight {
            get { return _BoostMaxHeight; }
            set {
                if (_BoostMaxHeight == value) {
                    return;
                }
                _BoostMaxHeight = value;
                RaisePropertyChanged("BoostMaxHeight");
            }
        }

        private string _BoostMaxWidth = "35*";
        public string BoostMaxWidth {
            get { return _BoostMaxWidth; }
            set {
                if (_BoostMaxWidth == value) {
                    return;
                }
                _BoostMaxWidth = value;
                RaisePropertyChanged("BoostMaxWidth");
            }
        }

        //---- chart data
        public int GraphTimeRangeIndex { get; set; }
        /// <summary>
        /// Converts the stored index back to the X-axis range value, using the same converter that
        /// Initialize used.
        /// </summary>
        public double GraphTimeRangeValue()
        {
            GraphTimeRangeConverter gtrc = new GraphTimeRangeConverter();
            return (double)gtrc.ConvertBack(GraphTimeRangeIndex, null, null, null);
        }
        /// <summary>
        /// CONST_MaxGrids is the number of tables always allocated. _MaxGrids is the number of
        /// tables that BuildGridData spreads rows across, and it changes through MaxGrids.
        /// </summary>
        public const int CONST_MaxGrids = 3;    // 内部
        private int _MaxGrids = 3;  // View設定値
        private List<List<ChartPoint>> _LineChartData =
            new List<List<ChartPoint>>();
        /// <summary>
        /// One point list per analog slot, created in Initialize and indexed by slot number in
        /// BuildChartData.
        /// </summary>
        public List<List<ChartPoint>> LineChartData {
            get { return _LineChartData; }
            set {
                _LineChartData =value;
            }
        }
        private List<List<ChartPoint>> _OnOffChartData =
            new List<List<ChartPoint>>();
        public List<List<ChartPoint>> OnOffChartData {
            get { return _OnOffChartData; }
            set {
                _OnOffChartData = value;
            }
        }
        /// <summary>
        /// Count of chart points that the last BuildChartData call cleared or trimmed; it is reset
        /// at the start of that call.
        /// </summary>
        public int DisposedChartDataCount { get; set; }

        private DispatcherCollection<string> _AnalogItems =
            new DispatcherCollection<string>(DispatcherHelper.UIDispatcher);
        public DispatcherCollection<string> AnalogItems {
            get { return _AnalogItems; }
            set {
                _AnalogItems = value;
            }
        }
        /// <summary>
        /// Stores an analog slot legend as the one-based label position padded to four characters,
        /// a colon and the label text; index 4 with "TEMP" gives "   5:TEMP". Returns true only
        /// when the slot exists and its text changed. GetAnalogChartIndexList parses this format
        /// back.
        /// </summary>
        public bool SetAnalogItem(int colorNum, int index, string labelStr)
        {
            string str = (index + 1).ToString().PadLeft(4) + ":" + labelStr;
            if(colorNum < AnalogItems.Count) {
                if(AnalogItems[colorNum] == str) {
                    return false;
                }
                AnalogItems[colorNum] = str;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Parses the first four characters of each filled slot back into a zero-based label
        /// position, so "   5:TEMP" gives 4. int.TryParse accepts the leading spaces; text that
        /// does not parse leaves 0 and therefore adds -1. Empty slots are skipped, so the positions
        /// come in slot order with no gaps.
        /// </summary>
        public List<int> GetAnalogChartIndexList()
        {
            List<int> ret = new List<int>();
            foreach(string str in AnalogItems) {
                if(!string.IsNullOrEmpty(str) && str.Length > 4) {
                    int idx = -1;
                    int.TryParse(str.Substring(0, 4), out idx);
                    ret.Add(idx - 1);
                }
            }
            return ret;
        }
        /// <summary>
        /// True when any analog slot starts with the padded one-based position; index 4 matches "
        /// 5:...". Empty slots never match.
        /// </summary>
        public bool IsAnalogChartItem(int index)
        {
            string istr = (index + 1).ToString().PadLeft(4);
            foreach (string str in AnalogItems) {
                if (str.StartsWith(istr)) {
                    return true;
                }
            }
            return false;
        }

        private DispatcherCollection<string> _DigitalItems =
            new DispatcherCollection<string>(DispatcherHelper.UIDispatcher);
        public DispatcherCollection<string> DigitalItems {
            get { return _DigitalItems; }
            set {
                _DigitalItems = value;
            }
        }
        /// <summary>
        /// Same format and return rule as SetAnalogItem, applied to the six digital slots.
        /// </summary>
        public bool SetDigitalItem(int colorNum, int index, string labelStr)
        {
            string str = (index + 1).ToString().PadLeft(4) + ":" + labelStr;
            if (colorNum < DigitalItems.Count) {
                if(DigitalItems[colorNum] == str) {
                    return false;
                }
                DigitalItems[colorNum] = str;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Digital counterpart of GetAnalogChartIndexList, with the same parsing rules.
        /// </summary>
        public List<int> GetDigitalChartIndexList()
        {
            List<int> ret = new List<int>();
            foreach (string str in DigitalItems) {
                if (!string.IsNullOrEmpty(str) && str.Length > 4) {
                    int idx = -1;
                    int.TryParse(str.Substring(0, 4), out idx);
                    ret.Add(idx - 1);
                }
            }
            return ret;
        }
        public bool IsDigitalChartItem(int index)
        {
            string istr = (index + 1).ToString().PadLeft(4);
            foreach (string str in DigitalItems) {
                if (str.StartsWith(istr)) {
                    return true;
                }
            }
            return false;
        }

        private DispatcherCollection<double> _LineYAxis1Range =
            new DispatcherCollection<double>(DispatcherHelper.UIDispatcher);
        /// <summary>
        /// Holds the min and max of Y axis 1, in that order. Assigning a collection whose first
        /// value is not below its second is silently ignored and keeps the old collection; axes 2
        /// and 3 follow the same rule.
        /// </summary>
        public DispatcherCollection<double> LineYAxis1Range {
            get { return _LineYAxis1Range; }
            set {
                if(value.Count > 1 && value[0] >= value[1]) {
                    return;
                }
                _LineYAxis1Range = value;
            }
        }
        private DispatcherCollection<int> _YAxis1Items =
            new DispatcherCollection<int>(DispatcherHelper.UIDispatcher);
        /// <summary>
        /// Label indexes plotted on each Y axis, refilled by SelectAnalogAndDigitalData.
        /// </summary>
        public DispatcherCollection<int> YAxis1Items {
            get { return _YAxis1Items; }
            set { _YAxis1Items = value; }
        }
        private DispatcherCollection<double> _LineYAxis2Range =
            new DispatcherCollection<double>(DispatcherHelper.UIDispatcher);
        public DispatcherCollection<double> LineYAxis2Range {
            get { return _LineYAxis2Range; }
            set {
                if (value.Count > 1 && value[0] >= value[1]) {
                    return;
                }
                _LineYAxis2Range = value;
            }
        }
        private DispatcherCollection<int> _YAxis2Items =
            new DispatcherCollection<int>(DispatcherHelper.UIDispatcher);
        public DispatcherCollection<int> YAxis2Items {
            get { return _YAxis2Items; }
            set { _YAxis2Items = value; }
        }
        private DispatcherCollection<double> _LineYAxis3Range =
            new DispatcherCollection<double>(DispatcherHelper.UIDispatcher);
        public DispatcherCollection<double> LineYAxis3Range {
            get { return _LineYAxis3Range; }
            set { 
                if (value.Count > 1 && value[0] >= value[1]) {
                    return;
                }
                _LineYAxis3Range = value;
            }
        }
        private DispatcherCollection<int> _YAxis3Items =
            new DispatcherCollection<int>(DispatcherHelper.UIDispatcher);
        public DispatcherCollection<int> YAxis3Items {
            get { return _YAxis3Items; }
            set { _YAxis3Items = value; }
        }

        // led edit param
        private Queue<LabelDefine> _LabelDefineUpdateQueue = new Queue<LabelDefine>();
        /// <summary>
        /// Edited label definitions waiting to be applied. UpdateLabelDefine drains this queue into
        /// DataProcModel.
        /// </summary>
        public Queue<LabelDefine> LabelDefineUpdateQueue {
            get { return _LabelDefineUpdateQueue; }
            set {
                _LabelDefineUpdateQueue = value;
            }
        }

        //---- chart diag.
        private bool _needChartRefresh = false;
        /// <summary>
        /// NeedChartRefresh raises a notice so bound views can redraw. NeedGridRefresh and
        /// NeedRangeRefresh raise nothing and are only read through their getters.
        /// </summary>
        public bool NeedChartRefresh {
            get { return _needChartRefresh; }
            set {
                _needChartRefresh = value;
                RaisePropertyChanged("NeedChartRefresh");
            }
        }

        //---- grid diag.
        private bool _needGridRefresh = false;
        public bool NeedGridRefresh {
            get { return _needGridRefresh; }
            set {
                _needGridRefresh = value;
            }
        }

        //---- range grid
        private bool _needRangeRefresh = false;
        public bool NeedRangeRefresh {
            get { return _needRangeRefresh; }
            set {
                _needRangeRefresh = value;
            }
        }
        //--------
        private bool _labelDefineNotSaved = false;
        /// <summary>
        /// UpdateLabelDefine sets this and SaveLabelDefine clears it, so SaveLabelDefine writes
        /// only after an update.
        /// </summary>
        public bool LabelDefineNotSaved {
            get { return _labelDefineNotSaved; }
            set {
                _labelDefineNotSaved = value;
            }
        }
        //-----------------------------------

        //
        // MAP
        //
        public bool IsMapMode
        {
            // Any assignment selects MAP and the assigned value is not read; IsDataMode below
            // behaves the same way for DATA. CanInput is notified along with the modes.
            get { return Equals(ViewMode, VMode.MAP); }
            set {
                ViewMode = VMode.MAP;
                RaisePropertyChanged("IsMapMode");
                RaisePropertyChanged("IsDataMode");
                RaisePropertyChanged("CanInput");
            }
        }
        public bool IsDataMode
        {
            get { return Equals(ViewMode, VMode.DATA); }
            set {
                ViewMode = VMode.DATA;
                RaisePropertyChanged("IsMapMode");
                RaisePropertyChanged("IsDataMode");
                RaisePropertyChanged("CanInput");
            }
        }

        /// <summary>
        /// Reads through to WorkingSampInfo. The setter ignores its value and only raises the
        /// notice, so assigning after WorkingSampInfo changes refreshes the binding.
        /// </summary>
        public string MapName
        {
            get {
                if (null == WorkingSampInfo) {
                    return "";
                }
                return WorkingSampInfo.MapName;
            }
            set {
                RaisePropertyChanged("MapName");
            }
        }
        public string LabelDefName
        {
            get {
                if (null == WorkingSampInfo) {
                    return "";
                }
                return WorkingSampInfo.LabelDefineName;
            }
            set {
                RaisePropertyChanged("LabelDefName");
            }
        }

        private string _ElapsedTimeString = "";
        public string ElapsedTimeString {
            get {
                return _ElapsedTimeString;
            }
            set {
                if (_ElapsedTimeString == value) return;
                _ElapsedTimeString = value;
                RaisePropertyChanged("ElapsedTimeString");
            }
        }

        /// <summary>
        /// The backing field holds the same form as the SamplingDataList keys. The getter formats
        /// it for display, and the setter reverses a display string before storing it. A changed
        /// value marks the range for refresh and also raises "SamplingDataChanged".
        /// </summary>
        public string CursorTimeAString
        {
            get { return FileIO.DateTimeFormatter(_CursorTimeAString); }
            set {
                value = FileIO.DateTimeFormatterReverse(value);
                if (_CursorTimeAString == value) return;
                _CursorTimeAString = value;
                NeedRangeRefresh = true;
                RaisePropertyChanged("CursorTimeAString");
                RaisePropertyChanged("SamplingDataChanged");
            }
        }
        /// <summary>
        /// CursorTimeA, CursorTimeB and CursorTimeC parse their backing key strings into DateTime
        /// through FileIO.GetDateTime.
        /// </summary>
        public DateTime CursorTimeA {
            get {
                return FileIO.GetDateTime(this._CursorTimeAString);
            }
        }
        /// <summary>
        /// Works like cursor A, except that it raises no "SamplingDataChanged" notice.
        /// </summary>
        public string CursorTimeBString {
            get { return FileIO.DateTimeFormatter(_CursorTimeBString); }
            set {
                value = FileIO.DateTimeFormatterReverse(value);
                if (_CursorTimeBString == value) return;
                _CursorTimeBString = value;
                NeedRangeRefresh = true;
                RaisePropertyChanged("CursorTimeBString");
            }
        }
        public DateTime CursorTimeB {
            get {
                return FileIO.GetDateTime(this._CursorTimeBString);
            }
        }
        /// <summary>
        /// Cursor C is stored as given, without reverse formatting, and null or empty values are
        /// ignored. The live handler sets it from cursor A's formatted getter.
        /// </summary>
        public string CursorTimeCString {
            get {
                return this._CursorTimeCString;
            }
            set {
                if(!string.IsNullOrEmpty(value)) {
                    _CursorTimeCString = value;
                    RaisePropertyChanged("CursorTimeCString");
                }
            }
        }
        public DateTime CursorTimeC {
            get {
                return FileIO.GetDateTime(this._CursorTimeCString);
            }
        }

        //---- Window Status
        private bool _NetMapEditting = false;
        /// <summary>
        /// Entering or leaving net map editing changes whether the window can close, the input
        /// label and the start/stop availability, so each dependent property is notified.
        /// </summary>
        public bool NetMapEditting {
            get {
                return _NetMapEditting;
            }
            set {
                if (_NetMapEditting == value) return;
                _NetMapEditting = value;
                RaisePropertyChanged("NetMapEditting");
                RaisePropertyChanged("NotNetMapEditting");
                RaisePropertyChanged("CanClose");
                RaisePropertyChanged("InputModelLocLabel");
                RaisePropertyChanged("SampStartStopEnable");
            }
        }
        public bool NotNetMapEditting {
            get {
                return !_NetMapEditting;
            }
        }
        private bool _LabelEditting = false;
        public bool LabelEditting {
            get {
                return _LabelEditting;
            }
            set {
                if (_LabelEditting == value) return;
                _LabelEditting = value;
                RaisePropertyChanged("LabelEditting");
                RaisePropertyChanged("NotLabelEditting");
                RaisePropertyChanged("CanInput");
            }
        }
        public bool NotLabelEditting {
            get {
                return !_LabelEditting;
            }
        }
        private bool _Recording = false;
        /// <summary>
        /// Recording and RecordPreparing raise the same set of dependent notices. monitorTask,
        /// StartLogging and StopLogging change them.
        /// </summary>
        public bool Recording {
            get {
                return _Recording;
            }
            set {
                if (_Recording == value) return;
                _Recording = value;
                RaisePropertyChanged("Recording");
                RaisePropertyChanged("NotRecording");
                RaisePropertyChanged("CanInput");
                RaisePropertyChanged("CanClose");
                RaisePropertyChanged("SampStartStopLabel");
                RaisePropertyChanged("SampStartStopEnable");
                RaisePropertyChanged("CanDiag");
            }
        }
        /// <summary>
        /// Also false while a diagnosis view is shown.
        /// </summary>
        public bool NotRecording {
            get {
                return !_Recording && IsNotDiagDisp;
            }
        }
        private bool _RecordPreparing = false;
        public bool RecordPreparing {
            get {
                return _RecordPreparing;
            }
            set {
                if (_RecordPreparing == value) return;
                _RecordPreparing = value;
                RaisePropertyChanged("Recording");
                RaisePropertyChanged("NotRecording");
                RaisePropertyChanged("CanInput");
                RaisePropertyChanged("CanClose");
                RaisePropertyChanged("SampStartStopLabel");
                RaisePropertyChanged("SampStartStopEnable");
                RaisePropertyChanged("CanDiag");
            }
        }
        private bool _IsChartDisp = false;
        public bool IsChartDisp {
            get {
                return _IsChartDisp;
            }
            set {
                if (_IsChartDisp == value) return;
                _IsChartDisp = value;
                RaisePropertyChanged("IsChartDisp");
                RaisePropertyChanged("CanDiag");
            }
        }

        /// <summary>
        /// Input is allowed while editing labels, or in map mode when not recording.
        /// </summary>
        public bool CanInput {
            get {
                return _LabelEditting || (!_Recording && IsMapMode);
            }
        }
        public string DiagButtonLabel {
            get {
                return Resources.BtnDiagResultView;
            }
        }
        public bool IsNotDiagDisp {
            get {
                return _IsNotDiagDisp;
            }
            set {
                if (_IsNotDiagDisp == value) return;
                _IsNotDiagDisp = value;
                RaisePropertyChanged("CanClose");
                RaisePropertyChanged("IsNotDiagDisp");
                RaisePropertyChanged("NotRecording");
                RaisePropertyChanged("SampStartStopEnable");
            }
        }
        /// <summary>
        /// Diagnosis needs a chart shown, no recording, no diagnosis view already shown, and no
        /// start or stop in progress.
        /// </summary>
        public bool CanDiag {
            get {
                return IsChartDisp && NotRecording && !RecordPreparing;
            }
        }
        /// <summary>
        /// Closing is blocked while recording, while editing the net map, or while a diagnosis view
        /// is shown.
        /// </summary>
        public bool CanClose {
            get {
                return !_Recording && !_NetMapEditting && IsNotDiagDisp;
            }
        }
        /// <summary>
        /// Declared here but read by the properties above. It starts true, meaning no diagnosis
        /// view is shown.
        /// </summary>
        private bool _IsNotDiagDisp = true;
        public string InputModelLocLabel {
            get {
                if(NetMapEditting) {
                    return Resources.BtnNMVInputEnd;
                } else {
                    return Resources.BtnNMVInput;
                }
            }
        }
        public string SampStartStopLabel {
            get {
                if (Recording) {
                    return Resources.BtnNMVRecStop;
                } else {
                    return Resources.BtnNMVRecStart;
                }
            }
        }
        /// <summary>
        /// The start/stop button is enabled outside net map editing, outside a pending start or
        /// stop, and while no diagnosis view is shown.
        /// </summary>
        public bool SampStartStopEnable {
            get {
                return NotNetMapEditting &&
                    !RecordPreparing &&
                    IsNotDiagDisp;
            }
        }

        /// <summary>
        /// Changing the grid count clears CurrDataTimestamp, so the next BuildGridData
        /// redistributes the rows, and raises "MaxGridsChanged".
        /// </summary>
        public int MaxGrids {
            get { return _MaxGrids; }
            set {
                if (_MaxGrids == value) return;
                _MaxGrids = value;
                CurrDataTimestamp = "";
                RaisePropertyChanged("MaxGridsChanged");
            }
        }
        private Stopwatch _IdleTimer = new Stopwatch();
        public Stopwatch IdleTimer { get { return _IdleTimer; } }
        //------------
        private int _SelectedTabIndex = 0;
        /// <summary>
        /// Changing tabs refreshes DataViewOpeGuide, which maps tabs 0 to 3 to their guide messages
        /// and any other tab to empty text.
        /// </summary>
        public int SelectedTabIndex {
            get { return _SelectedTabIndex; }
            set {
                if (_SelectedTabIndex == value) return;
                _SelectedTabIndex = value;
                RaisePropertyChanged("DataViewOpeGuide");
            }
        }
        public string DataViewOpeGuide {
            get {
                if (SelectedTabIndex == 0) {
                    return Resources.MsgDVOpeGuide1;
                } else if (SelectedTabIndex == 1) {
                    return Resources.MsgDVOpeGuide2;
                } else if (SelectedTabIndex == 2) {
                    return Resources.MsgDVOpeGuide3;
                } else if (SelectedTabIndex == 3) {
                    return Resources.MsgDVOpeGuide4;
                }
                return "";
            }
        }
        //-----------
        private List<int> _ConvID204Index = new List<int>();
        private string _ErrorCode = " 0";
        /// <summary>
        /// Shown with an "Err:" prefix. The setter stores the value without a notice; ShowErrorCode
        /// writes the field itself and raises ErrorCode and ErrorCodeColor.
        /// </summary>
        public string ErrorCode {
            get {
                return "Err:" + _ErrorCode;
            }
            set {
                if(_ErrorCode == value) {
                    return;
                }
                _ErrorCode = value;
            }
        }
        /// <summary>
        /// Gray for the two no-error forms " 0" and "00", red for anything else. A new brush is
        /// created on each read.
        /// </summary>
        public Brush ErrorCodeColor
        {
            get {
                if( "00" == _ErrorCode ||
                    " 0" == _ErrorCode) {
                    return new SolidColorBrush(Colors.DarkGray);
                } else {
                    return new SolidColorBrush(Colors.Red);
                }
            }
        }
        /// <summary>
        /// Sets the error code from the sample at cursor A and does nothing if that key is not
        /// loaded. The positions of the label definitions with ConvId 204 are collected on the
        /// first call that finds data and reused afterwards. The first of them with a non-empty
        /// converted value other than " 0" wins; if none has one, " 0" is used. Notices are raised
        /// only when the code changes, and any exception keeps the previous code.
        /// </summary>
        public void ShowErrorCode()
        {
            try {
                if(SamplingDataList.ContainsKey(_CursorTimeAString)) {
                    if(_ConvID204Index.Count == 0) {
                        for(int i = 0; i < dataProc.WorkingLabelDefines.Length; i++) {
                            if(dataProc.WorkingLabelDefines[i].ConvId == 204) {
                                _ConvID204Index.Add(i);
                            }
                        }
                    }
                    SamplingData sd = SamplingDataList[_CursorTimeAString];
                    string cstr = " 0";
                    foreach(int i in _ConvID204Index) {
                        LabelDefine ld = dataProc.ConvertSampData(i, sd);
                        if(!string.IsNullOrEmpty(ld.ConvertedValue) &&  !cstr.Equals(ld.ConvertedValue)) {
                            cstr = ld.ConvertedValue;
                            break;
                        }
                    }
                    if (!cstr.Equals(_ErrorCode)) {
                        _ErrorCode = cstr;
                        RaisePropertyChanged("ErrorCode");
                        RaisePropertyChanged("ErrorCodeColor");
                    }
                }
            } catch (Exception) {
                // エラーを転写するだけのため処理無し。
            }
        }

        // 保護動作名称
        private string _ProtectStatus = "";
        public string ProtectStatus
        {
            get {
                return _ProtectStatus;
            }
            set {
                if (_ProtectStatus == value) {
                    return;
                }
                _ProtectStatus = value;
                RaisePropertyChanged("ProtectStatus");
                RaisePropertyChanged("ProtectStatusColor");
            }
        }
        /// <summary>
        /// Gray for ProtectStatus00 or empty text, red otherwise.
        /// </summary>
        public Brush ProtectStatusColor
        {
            get {
                if(Dchecker.Properties.Resources.ProtectStatus00.Equals(_ProtectStatus) ||
                    String.IsNullOrEmpty(_ProtectStatus)) {
                    return new SolidColorBrush(Colors.DarkGray);
                } else {
                    return new SolidColorBrush(Colors.Red);
                }
            }
        }
        /// <summary>
        /// When cursor A's sample is loaded, joins DataConverter.ProtectionControlStatus with
        /// commas into ProtectStatus. An empty list first receives ProtectStatus00, which the
        /// status color shows in gray. BuildGridData clears that list before its conversions, so
        /// the text reflects whatever the list holds after them.
        /// </summary>
        public void ShowProtectStatus()
        {
            try {
                if (SamplingDataList.ContainsKey(_CursorTimeAString)) {
                    if (0 == dataProc.DataConverter.ProtectionControlStatus.Count) {
                        dataProc.DataConverter.ProtectionControlStatus.Add(Resources.ProtectStatus00);
                    }
                    ProtectStatus = string.Join(",", dataProc.DataConverter.ProtectionControlStatus);
                }
            } catch (Exception) {
                /* DO NOTHING */
            }
        }
        //-----------

        //
        // サンプリング操作
        //
        //-----------------------------------
        public void StartSampling(bool initialize = true)
        {
            // Needs both infos and the model; without them nothing starts. The reference record is
            // cleared so the first live samples choose a new one.
            if (null == WorkingSampInfo || null == WorkingCustInfo || null == dataProc) {
                return;
            }
            BestSamplingData.Timestamp = "";
            BestSamplingData.Data.Clear();

            // Starts the monitor only once. While the token source exists, later calls rely on the
            // task already running.
            if (null == MonitorTaskTokenSource) {
                MonitorTaskTokenSource = new CancellationTokenSource();
                Task.Factory.StartNew(() => { monitorTask(); }, MonitorTaskTokenSource.Token);
            }

            // Only an idle model is started; when sampling already runs, the current label
            // definitions stay as they are. initialize is passed on to SetupLabelDefines, and
            // StartLogging passes false.
            if (DataProcModel.EnumLoggingStatus.Idling == dataProc.LoggingStatus) {
                /* ロギング中にシステム設定や現場情報を参照されても差し障りないように clone()する */
                dataProc.StartSampling(WorkingSampInfo);
                dataProc.WorkingGraphSetting = WorkingSampInfo.GraphSetting.Clone();

                dataProc.SetupLabelDefines(initialize);
            }
        }
        public void StopSampling()
        {
            if (null == WorkingSampInfo || null == WorkingCustInfo || null == dataProc) {
                return;
            }
            // Only ONLINE sessions stop sampling. Logging is stopped first, so its stop request is
            // posted while sampling still runs.
            if (PMode.ONLINE != ProcMode) {
                return;
            }
            StopLogging();
            dataProc.StopSampling();
        }
        public void StartLogging()
        {
            if (null == WorkingSampInfo || null == WorkingCustInfo || null == dataProc) {
                return;
            }
            // Without a monitor task, nothing would update the elapsed text or clear Recording, so
            // logging is not started.
            if (null == MonitorTaskTokenSource) {
                /* マップ画面に長く滞在した場合monitorTaskがキャンセルされている事がある */
                return;
            }
            if (0 == LogInterval) {
                /* ロギング機能無効 */
                return;
            }
            // Both flags are raised before the remaining checks, so the UI shows a pending start.
            // Pending label edits are applied first.
            Recording = true;
            RecordPreparing = true;
            UpdateLabelDefine(false);
            // If DataProcModel is already logging, only the flags and the labels are updated.
            if (DataProcModel.EnumLoggingStatus.Logging == dataProc.LoggingStatus) {
                return;
            }

            // A folder holding logged records means this info already contains a run. The current
            // graph and label settings are saved there, then a new DataKey and MapName are made
            // from the current time with milliseconds and Reset is called. The new run is thus
            // stored under a new key instead of overwriting the old one. If label definitions were
            // found in the old folder, the working ones are also written to the new folder.
            if (true == Directory.Exists(FileIO.GetInstance().GetSampInfoFolder(WorkingSampInfo)) &&
                0 < WorkingSampInfo.LogCounter) {
                /* ユーザーが画面に変更を加えている可能性があるので、上書きしないように
                 * ここでファイルに書出しておく  */
                SaveGraphSetting(true, true);
                UpdateLabelDefine(false);
                SaveLabelDefine();
                /* ログファイルが存在する */
                bool regenLD = false;
                string sifolder = FileIO.GetInstance().GetSampInfoFolder(WorkingSampInfo);
                SystemSettings sys = FileIO.GetInstance().SysSettings.Clone();
                DataConvModel dcm = new DataConvModel(WorkingSampInfo);
                LabelDefine[] defs = dcm.LoadLabelDefine(sifolder + "\\" + WorkingSampInfo.LabelDefineName, sys.LocaleString, WorkingSampInfo);
                if (null != defs && 0 != defs.Length) {
                    regenLD = true;
                }
                string tstr = FileIO.SafeDateTimeToTimeStampString(DateTime.Now, true/* ミリ秒含む */);
                WorkingSampInfo.DataKey = FileIO.SafeDateTimeToTimeStampString(DateTime.Now, true/* ミリ秒含む */);
                WorkingSampInfo.MapName = WorkingSampInfo.DataKey;
                WorkingSampInfo.Reset();
                MapName = WorkingSampInfo.MapName;
                if(regenLD) {
                    /* ユーザから取り込んだデータ定義が存在する */
                    sifolder = FileIO.GetInstance().GetSampInfoFolder(WorkingSampInfo);
                    dcm.SerializeLabelDefine(WorkingSampInfo.LabelDefineName, dataProc.WorkingLabelDefines, true, sifolder);
                }
            }
            // Clears any records already stored for the info, which may be the newly keyed one,
            // before the run starts.
            FileIO.GetInstance().RemoveSamplingData(WorkingSampInfo);
            ElapsedTimeString = Resources.LblPreparing;
            // The window's interval and period go into the info after Reset. Sampling is then
            // started without reinitialising the label definitions, and a StartReq is posted;
            // monitorTask shows the preparing text until the status moves on.
            WorkingSampInfo.LogInterval = LogInterval;
            WorkingSampInfo.LogPeriod = LogPeriod;
            WorkingSampInfo.Reset();
            StartSampling(false);
            if (DataProcModel.EnumLoggingStatus.StartReq != dataProc.LoggingStatus) {
                dataProc.LoggingStatus = DataProcModel.EnumLoggingStatus.StartReq;
            }
        }
        public void StopLogging()
        {
            if (null == WorkingSampInfo || null == WorkingCustInfo || null == dataProc) {
                return;
            }
            // Only an ONLINE session has a run to stop.
            if (PMode.ONLINE != ProcMode) {
                return;
            }
            // A running log gets a StopReq and RecordPreparing is set. monitorTask clears the
            // flags later, once LoggingDone is seen.
            if (DataProcModel.EnumLoggingStatus.Logging == dataProc.LoggingStatus) {
                dataProc.LoggingStatus = DataProcModel.EnumLoggingStatus.StopReq;
                RecordPreparing = true;
                //---
                TaskScheduler tsk = TaskScheduler.FromCurrentSynchronizationContext();
                // Polls the status every 100 ms for up to 10 seconds, until it leaves StopReq and
                // Stopping; the continuation runs on the captured UI context. This method does not
                // wait for the task: progress is merged and the graph setting copied right away.
                Task.Factory.StartNew(() => {
                    DateTime timeoutAt = DateTime.Now.AddSeconds(10);
                    while (DateTime.Now < timeoutAt) {
                        if (DataProcModel.EnumLoggingStatus.StopReq != dataProc.LoggingStatus &&
                            DataProcModel.EnumLoggingStatus.Stopping != dataProc.LoggingStatus) {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                }).ContinueWith((r) => {
                }, tsk);

                MergeSamplingInfo();
                if(null != dataProc.WorkingGraphSetting) {
                    WorkingSampInfo.GraphSetting = dataProc.WorkingGraphSetting.Clone();
                }
            } else {
                // With no running log, the flags are simply cleared.
                Recording = false;
                RecordPreparing = false;
            }
        }

        //
        // ファイル操作
        // 
        //-----------------------------------
        public void SaveSamplingInfo()
        {
            if (null == WorkingSampInfo || null == WorkingCustInfo) {
                return;
            }
            // Writes only when the stored info can be read, differs from the working info, and at
            // least one record has been logged.
            SamplingInfo chk = FileIO.GetInstance().ReadSampInfo(WorkingCustInfo, WorkingMapKey);
            if (null != chk && chk.IsChanged(WorkingSampInfo) && 0 < WorkingSampInfo.LogCounter) {
                FileIO.GetInstance().WriteSampInfo(WorkingSampInfo);
            }
        }
        public SamplingInfo MergeSamplingInfo()
        {
            // Called during setup, on stop and every 500 ms by monitorTask. When a working info
            // exists, only the four progress fields are copied from the model's info, so other
            // edits in WorkingSampInfo are kept; without one, the model's clone is taken whole.
            // Returns null when the model has no info.
            if (null == this.dataProc || null == this.dataProc.WorkingSampInfo) {
                return null;
            }
            SamplingInfo work = this.dataProc.WorkingSampInfo.Clone();
            if (null == this.WorkingSampInfo) {
                this.WorkingSampInfo = work;
            } else {
                WorkingSampInfo.LogCounter = work.LogCounter;
                WorkingSampInfo.LogStartTime = work.LogStartTime;
                WorkingSampInfo.LogEndTime = work.LogEndTime;
                WorkingSampInfo.LoggingDone = work.LoggingDone;
            }
            if (null == this.WorkingCustInfo) {
                this.WorkingCustInfo = WorkingSampInfo.CustomerInfo.Clone();
            }
            return this.WorkingSampInfo;
        }
        public void SaveGraphSetting(bool saveToFile = true, bool saveToDataProc = false)
        {
            if(null == dataProc || null == WorkingSampInfo) {
                return;
            }
            // Starts from a fresh GraphSetting, so values missing from the range collections keep
            // its defaults. Inverted Y ranges get the same 100-unit span as in Initialize, so
            // 20..10 becomes 20..120.
            GraphSetting gs = new GraphSetting();
            if (null != gs) {
                gs.XAxisRange = this.GraphTimeRangeValue();
                if(this.LineYAxis1Range.Count > 0) {
                    gs.YAxisMinVal[0] = this.LineYAxis1Range[0];
                }
                if (this.LineYAxis1Range.Count > 1) {
                    gs.YAxisMaxVal[0] = this.LineYAxis1Range[1];
                }
                if (gs.YAxisMinVal[0] >= gs.YAxisMaxVal[0]) {
                    gs.YAxisMaxVal[0] = gs.YAxisMinVal[0] + 100;
                }
                if (this.LineYAxis2Range.Count > 0) {
                    gs.YAxisMinVal[1] = this.LineYAxis2Range[0];
                }
                if (this.LineYAxis2Range.Count > 1) {
                    gs.YAxisMaxVal[1] = this.LineYAxis2Range[1];
                }
                if (gs.YAxisMinVal[1] >= gs.YAxisMaxVal[1]) {
                    gs.YAxisMaxVal[1] = gs.YAxisMinVal[1] + 100;
                }
                if (this.LineYAxis3Range.Count > 0) {
                    gs.YAxisMinVal[2] = this.LineYAxis3Range[0];
                }
                if (this.LineYAxis3Range.Count > 1) {
                    gs.YAxisMaxVal[2] = this.LineYAxis3Range[1];
                }
                if (gs.YAxisMinVal[2] >= gs.YAxisMaxVal[2]) {
                    gs.YAxisMaxVal[2] = gs.YAxisMinVal[2] + 100;
                }
                // BeginTime records the start of the loaded range, which Initialize uses to reload
                // the same window later.
                if(!string.IsNullOrEmpty(DataRangeStart)) {
                    gs.BeginTime = FileIO.GetDateTime(DataRangeStart);
                }
                gs.LastUpdate = DateTime.Now;

                // When IsChanged reports no change from the stored setting, nothing is stored,
                // written or copied to the model.
                if(!gs.IsChanged(WorkingSampInfo.GraphSetting)) {
                    return;
                }

                this.WorkingSampInfo.GraphSetting = gs;
                if(saveToFile) {
                    FileIO.GetInstance().WriteSampInfo(WorkingSampInfo);
                }
                if(saveToDataProc) {
                    dataProc.WorkingGraphSetting = gs.Clone();
                }
            }
        }

        //-----------------------------------
        // ラベル定義操作
        //
        // テーブルを編集する際は、DoEvents を処理するLivetPropertyChangedEventListener を
        // 経由しないこと
        //
        public LabelDefine GetLabelDefine(int index, SamplingData sd = null)
        {
            // An index at or beyond the definition count returns null. Given a sample, the
            // definition is converted against that sample; otherwise a clone of the stored
            // definition is returned.
            if (index >= dataProc.WorkingLabelDefines.Length)
                return null;
            if(null != sd) {
                return dataProc.ConvertSampData(index, sd);
            }
            return dataProc.GetLabelDefine(index).Clone();
        }
        public void RestoreAllLabelName()
        {
            /* ラベル定義 → 設定画面 → 何も変更せずに OK → ラベル定義確定 */
            UpdateLabelDefine();
            /* 編集値の保存値を元に戻す */
            dataProc.RestoreAllLabelName();
            /* 強制的に更新を促す */
            NeedGridRefresh = true;
            NeedChartRefresh = true;
            // A rebuild clears every grid table and the color table, so the restored names replace
            // whole cells rather than only values.
            BuildGridData(true);
        }
        public bool UpdateLabelDefine(bool force = false)
        {
            // Without force, an empty queue does nothing and returns false. Otherwise every queued
            // definition is cloned and handed over in queue order. The refresh flags are set only
            // when the model reports an update, but CurrDataTimestamp is always cleared, the
            // labels are marked unsaved, and true is returned.
            if (!force && LabelDefineUpdateQueue.Count == 0) {
                return false;
            }
            List<LabelDefine> ldList = new List<LabelDefine>();
            while (LabelDefineUpdateQueue.Count > 0) {
                LabelDefine ld = LabelDefineUpdateQueue.Dequeue();
                ldList.Add(ld.Clone());
            }
            if (0 < ldList.Count && dataProc.UpdateLabelDefine(ldList) ) {
                NeedGridRefresh = true;
                NeedChartRefresh = true;
            }
            CurrDataTimestamp = null;
            LabelDefineNotSaved = true;
            return true;
        }
        public void SaveLabelDefine()
        {
            // Saves only after UpdateLabelDefine has marked the labels unsaved.
            if (!LabelDefineNotSaved) {
                return;
            }
            dataProc.SaveLabelDefine();
            LabelDefineNotSaved = false;
        }

        //-----------------------------------
        // データグリッド操作
        //
        // テーブルを編集する際は、DoEvents を処理するLivetPropertyChangedEventListener を
        // 経由しないこと
        //
        private string _CursorTimeAString = "";
        private string _CursorTimeBString = "";
        private string _CursorTimeCString = "";
        public bool LoadSampDataList(string start = null, string end = null)
        {
            // The same explicit start and end as already loaded returns true without reading any
            // files.
            if (!string.IsNullOrEmpty(start) && !string.IsNullOrEmpty(end) &&
                DataRangeStart == start && DataRangeEnd == end) {
                return true;   /* 同一日時指定は処理をスキップする */
            }
            // The wait cursor stays on until the end of the method.
            Mouse.OverrideCursor = Cursors.Wait;
            bool changedSamples = false;
            // Each assignment re-clamps the cursors through adjustCursorAB.
            if (!string.IsNullOrEmpty(start)) {
                DataRangeStart = start;
            }
            if (!string.IsNullOrEmpty(end)) {
                DataRangeEnd = end;
            }
            string sifolder = FileIO.GetInstance().GetSampInfoFolder(WorkingSampInfo);
            // The full timeline is read from the info folder only once; later calls reuse it.
            if (SamplingTimeListAll.Count == 0) {
                SamplingTimeListAll = FileIO.GetInstance().SamplingDataList(WorkingSampInfo, sifolder);
            }
            IList<string> sampkeys = SamplingDataList.Keys;
            // Missing bounds default to the first and last timeline entries, and bounds outside
            // the timeline are pulled to its ends. For example, a saved start later than the last
            // recorded time becomes the first recorded time.
            if (null != SamplingTimeListAll && 0 < SamplingTimeListAll.Count) {
                if (string.IsNullOrEmpty(start)) {
                    DataRangeStart = SamplingTimeListAll[0];
                }
                if (string.IsNullOrEmpty(end)) {
                    DataRangeEnd = SamplingTimeListAll[SamplingTimeListAll.Count - 1];
                }
                if (0 > DataRangeStart.CompareTo(SamplingTimeListAll[0]) ||
                    0 < DataRangeStart.CompareTo(SamplingTimeListAll[SamplingTimeListAll.Count - 1])) {
                    DataRangeStart = SamplingTimeListAll[0];
                }
                if (0 > DataRangeEnd.CompareTo(SamplingTimeListAll[0]) ||
                    0 < DataRangeEnd.CompareTo(SamplingTimeListAll[SamplingTimeListAll.Count - 1])) {
                    DataRangeEnd = SamplingTimeListAll[SamplingTimeListAll.Count - 1];
                }
                //------------
                string limitS = DataRangeStart;
                DateTime dt = FileIO.GetDateTime(limitS);
                string limitE = FileIO.SafeDateTimeToTimeStampString(dt.AddMinutes(_actualDataRangeMinuteMax));
                // A bound that is not in the timeline falls back to the first or last index.
                int six = SamplingTimeListAll.IndexOf(DataRangeStart);
                if (six == -1) {
                    six = 0;
                }
                int eix = SamplingTimeListAll.IndexOf(DataRangeEnd);
                if (eix == -1) {
                    eix = SamplingTimeListAll.Count - 1;
                }

                // Walks the timeline from the start index to the end index and loads each
                // timestamp that is not yet in SamplingDataList.
                for (int i = six; i <= eix; i++ ) {
                    string ts = SamplingTimeListAll[i];
                    if (0 < ts.CompareTo(limitE)) {
                        break;
                    }
                    if (false == sampkeys.Contains(ts)) {
                        int loadCnt = 0;
                        // A pack read returns several records, and consecutive timeline entries
                        // found in the pack are added in one pass by advancing i. At the first
                        // entry missing from the pack, i steps back one unless it is 0, so the
                        // outer loop's increment retries that entry with another read. Pack
                        // records are not checked against limitE, so the trim below removes any
                        // that fall beyond it.
                        SortedList<string, SamplingData> packed = FileIO.GetInstance().ReadSampDataPack(WorkingSampInfo, ts);
                        if (null != packed) {
                            for(; six <= i && i <= eix; i++) {
                                ts = SamplingTimeListAll[i];
                                if (packed.ContainsKey(ts)) {
                                    addSamplingDataList(packed[ts].Clone(), true);
                                    loadCnt++;
                                    changedSamples = true;
                                } else {
                                    if(0 == i) {
                                        break;
                                    }
                                    i--;
                                    break;
                                }
                            }
                        }
                        // When no pack was found, or the pack held none of the entries, a single
                        // record is read instead. A record that cannot be added, because its
                        // timestamp is bad or a duplicate, ends the loading.
                        if (i <= eix && 0 == loadCnt) {
                            SamplingData sdTmp = FileIO.GetInstance().ReadSampData(WorkingSampInfo, SamplingTimeListAll[i]);
                            if (null != sdTmp) {
                                if(!addSamplingDataList(sdTmp.Clone(), true)) {
                                    break;
                                }
                                changedSamples = true;
                            }
                        }
                    }
                }
                //-----------
                if(0 == _SamplingTimeListSelected.Count) {
                    DateTime next = FileIO.GetInstance().DateTime_SafeMinValue;
                    foreach (string ts in SamplingTimeListAll) {
                        string str = FileIO.DateTimeFormatter(ts);
                        DateTime ts2 = FileIO.GetDateTime(ts);
                        if(ts2 < next) {
                            continue;
                        }
                        next = ts2.AddMinutes(5);
                        if (false == _SamplingTimeListSelected.Contains(str)) {
                            _SamplingTimeListSelected.Add(str);
                        }
                    }
                }
                //-----------
                if(changedSamples) {
                    removeSamplingDataList(limitS, limitE);
                }
            }
            Mouse.OverrideCursor = null;
            return changedSamples;
        }
        //--------
        public Dictionary<string, List<int>> NgDataList =
            new Dictionary<string, List<int>>();
        public SortedList<string, SamplingData> _SamplingDataList =
            new SortedList<string, SamplingData>();
        private List<string> _SamplingTimeListAll =
            new List<string>();
        //--------
        //
        public bool BuildGridData(bool rebuild = false)
        {
            // Builds the grid tables for the sample at cursor A. Returns false when there is no
            // data, when that sample was already built, or when the sample or the label
            // definitions are missing.
            if (null == SamplingDataList ||
                0 == SamplingDataList.Count ||
                null == dataProc) {
                return false;
            }

            // In OFFLINE mode, cursor A moves to the first key when it is empty, earlier than the
            // first key, or not a loaded key. Cursor B moves to the last key when it is empty or
            // later than the last key. The backing fields are written directly, so no notices are
            // raised.
            if (PMode.OFFLINE == ProcMode) {
                int lastIndex = SamplingDataList.Count - 1;
                string firstTS = SamplingDataList.Values[0].Timestamp;
                string lastTS = SamplingDataList.Values[lastIndex].Timestamp;
                //--------
                string oldest = "";
                if (!string.IsNullOrEmpty(_CursorTimeAString)) {
                    oldest = _CursorTimeAString;
                }
                if (string.IsNullOrEmpty(_CursorTimeAString) || 0 > oldest.CompareTo(firstTS)) {
                    _CursorTimeAString = firstTS;
                }
                if (!SamplingDataList.ContainsKey(_CursorTimeAString)) {
                    _CursorTimeAString = firstTS;
                }
                //--------
                string newest = "";
                if (!string.IsNullOrEmpty(_CursorTimeBString)) {
                    newest = _CursorTimeBString;
                }
                if (string.IsNullOrEmpty(_CursorTimeBString) || 0 < newest.CompareTo(lastTS)) {
                    _CursorTimeBString = lastTS;
                }
            }

            // A rebuild empties every table and the color table, and clears CurrDataTimestamp so
            // the check below cannot skip the build.
            if (rebuild) {
                /* DataTableをクリア */
                for(int mx = 0; mx < CONST_MaxGrids; mx++) {
                    DataTableOut[mx].Clear();
                    DataTableIn[mx].Clear();
                }
                CurrDataTimestamp = "";
                SetupUsedColorTable(true/* rebuild */);
            }
            // A null CurrDataTimestamp, as set by UpdateLabelDefine, passes this check, and so
            // does an empty string.
            if (null != CurrDataTimestamp && CurrDataTimestamp == _CursorTimeAString) {
                return false;
            }
            CurrDataTimestamp = _CursorTimeAString;

            if (!SamplingDataList.ContainsKey(_CursorTimeAString)) {
                return false;
            }
            if (null == dataProc.WorkingLabelDefines) {
                return false;
            }

            //---------
            int ldcnt = this.dataProc.WorkingLabelDefines.Length;
            // The first pass converts each label against BestSamplingData. It counts enabled rows
            // with values before the "#$NextIndoor$#" marker, records any other "#$Next" marker in
            // outdoorFrom, and after the indoor marker counts rows while collecting each unit
            // address.
            bool indoorfrom = false;
            int indoorTmOutCnt = 0, indoorTmInCnt = 0;
            bool outdoorFrom = false;
            List<LabelDefine> ldlist = new List<LabelDefine>();
            int unitCnt = 0;
            int lastAdr = -1;
            List<int> unitAdrList = new List<int>();
            List<LabelDefine> unitLdList = new List<LabelDefine>();
            //--------
            for (int i = 0; i < ldcnt; i++) {
                /* graph用に取得した中から検索 */
                ldlist.Add(dataProc.ConvertSampData(i, this.BestSamplingData));
                if (ldlist[i].Enabled && !string.IsNullOrEmpty(ldlist[i].ConvertedValue)) {
                    if (!indoorfrom) {
                        if (ldlist[i].ConvertedValue.StartsWith("#$NextIndoor$#")) {
                            indoorfrom = true;
                        } else if (ldlist[i].ConvertedValue.StartsWith("#$Next")) {
                            outdoorFrom = true;
                        } else {
                            indoorTmOutCnt++;
                        }
                    } else {
                        // A unit is counted at each change of address, so rows must come grouped
                        // by address. With 2 indoor units and 1 boost unit, the row that starts a
                        // fourth unit ends the pass.
                        if (lastAdr != ldlist[i].IndoorUnitAdr) {
                            unitCnt++;
                        }
                        lastAdr = ldlist[i].IndoorUnitAdr;
                        if (!unitAdrList.Contains(lastAdr)) {
                            unitAdrList.Add(lastAdr);
                        }
                        if (WorkingSampInfo.IndoorUnitNum + WorkingSampInfo.BoostUnitNum < unitCnt) {
                            break;
                        }
                        indoorTmInCnt++;
                    }
                }
            }
            DataTable dt = null;
            ObservableCollection<DataTable> dtol = DataTableOut;
            int dtolidx = 0;
            int perPage = int.MaxValue;     // 全データ出力
            if (!outdoorFrom) {     /*インバータがサポートする機種の場合 */
                // Rows before the indoor marker are split evenly across the grids, rounding up: 10
                // rows over 3 grids gives 4 per table (4, 4 and 2). Otherwise perPage stays
                // unlimited and only markers split the tables.
                perPage = indoorTmOutCnt / MaxGrids;
                if ((indoorTmOutCnt % MaxGrids) > 0) {
                    perPage++;
                }
            }
            int lineCnt = 0;

            //----------------------
            indoorfrom = false;
            // Clears the protection statuses, so that ShowProtectStatus reports only what the
            // conversions below add.
            dataProc.DataConverter.ProtectionControlStatus.Clear();
            SamplingData curData = this.SamplingDataList[_CursorTimeAString];
            for (int i = 0; i < ldlist.Count; i++) {
                /* 実データを取得して描画 */
                LabelDefine ld2 = dataProc.ConvertSampData(i, curData);
                // The second pass converts against the cursor sample. A label with a value in the
                // reference record but none here shows "---", and a label without a reference
                // value gets no row, so row positions stay the same from one sample to the next.
                if(!string.IsNullOrEmpty(ldlist[i].ConvertedValue) &&
                    string.IsNullOrEmpty(ld2.ConvertedValue)) {
                    ld2.ConvertedValue = "---";
                }
                if(!string.IsNullOrEmpty(ldlist[i].ConvertedValue) &&
                    !string.IsNullOrEmpty(ld2.ConvertedValue)) {
                    // Rows after the indoor marker are also collected for the per-unit tables.
                    if(indoorfrom) {
                        unitLdList.Add(ld2);
                    }
                    // A marker or a full page finishes the current table when MaxGrids is above 1
                    // or the marker is the indoor one. The table is stored at its index, and the
                    // index advances until it reaches the last grid. With MaxGrids of 1, a full
                    // page does not split the table.
                    if (ld2.ConvertedValue.StartsWith("#$Next") || lineCnt >= perPage ) {
                        if(ld2.ConvertedValue.StartsWith("#$NextIndoor$#") ||
                            MaxGrids > 1) {
                            /* 区切り文字の場合
                             *  出室機DataTableに切り替える場合、 【loopの２回目あたり】
                             *  or perPage 件になったら次テーブルへ切り替え
                             */
                            if (null != dt && 0 < dt.Rows.Count) {
                                if (dtolidx < dtol.Count) {
                                    dtol[dtolidx] = dt;
                                } else {
                                    dtol.Add(dt);
                                }
                                dt = null;
                                if (dtolidx < (MaxGrids - 1)) {
                                    dtolidx++;
                                }
                            }
                        }
                        // After the indoor marker, later tables go to DataTableIn starting at
                        // index 0, and they are paged by the count of indoor rows in the same way.
                        if (ld2.ConvertedValue.StartsWith("#$NextIndoor$#")) {
                            /* 区切り文字の場合 出室機DataTableに切り替える場合、 【loopの２回目あたり】 */
                            dtol = DataTableIn;
                            dtolidx = 0;
                            perPage = indoorTmInCnt / MaxGrids;
                            if ((indoorTmInCnt % MaxGrids) > 0) {
                                perPage++;
                            }
                            indoorfrom = true;
                        }
                    }
                    if (!ld2.ConvertedValue.StartsWith("#$Next")) {
                        // A new table slot reuses the existing table at that index and adds the
                        // GridColumnIds columns when it has none; row counting restarts.
                        if (null == dt) {
                            /* 新規(初回)または区切り文字の内部 */
                            if (dtolidx < dtol.Count) {
                                dt = dtol[dtolidx];
                            } else {
                                dt = new DataTable();
                            }
                            if (0 == dt.Columns.Count) {
                                foreach (string colid in GridColumnIds) {
                                    dt.Columns.Add(new DataColumn(colid, typeof(string)));
                                }
                            }
                            lineCnt = 0;
                        }
                        // The row is built aside and compared with the row at the same position,
                        // so unchanged rows are left untouched.
                        string colval = ld2.Index.ToString().PadLeft(4);
                        DataRow drTmp = dt.NewRow();
                        DataRow drRef = (lineCnt < dt.Rows.Count) ? dt.Rows[lineCnt] : null;
                        drTmp[Index] = colval;
                        drTmp[Selected] = ld2.IsDisplay;
                        drTmp[ShowChart] = (ld2.IsDispGraph < 0) ? "" : ld2.IsDispGraph.ToString().PadLeft(2);
                        // YAxis is shown only for analog rows with a positive axis. DataLabelEdit
                        // is filled only when the label differs from its original text.
                        drTmp[YAxis] = (ld2.YAxis <= 0 || ld2.DataKind != "A") ? "" : ld2.YAxis.ToString();
                        drTmp[DataKind] = ld2.DataKind;
                        drTmp[DataLabel] = ld2.LabelStr;
                        drTmp[DataLabelOriginal] = ld2.OriginalLabelStr;
                        drTmp[DataValue] = ld2.ConvertedValue;
                        drTmp[DataLabelEdit] = (ld2.LabelStr == ld2.OriginalLabelStr) ? "":ld2.LabelStr;
                        // When an existing row differs, a rebuild copies every column, but an
                        // ordinary build copies only DataValue; label or selection changes in the
                        // definitions therefore appear only after a rebuild. Rows beyond the
                        // table's current length are appended.
                        if (!DataRowComparer.Default.Equals(drTmp, drRef)) {
                            if (lineCnt < dt.Rows.Count) {
                                if (rebuild) {
                                    foreach (string colid in GridColumnIds) {
                                        if (drRef[colid] != drTmp[colid]) {
                                            drRef[colid] = drTmp[colid];
                                        }
                                    }
                                } else {
                                    drRef[DataValue] = drTmp[DataValue];
                                }
                                drTmp = null;
                            } else {
                                dt.Rows.Add(drTmp);
                            }
                        }
                        lineCnt++;
                    }
                }
            }
            //----------
            if (null != dt && 0 < dt.Rows.Count) {
                if (dtolidx < dtol.Count) {
                    dtol[dtolidx] = dt;
                } else {
                    dtol.Add(dt);
                }
            }

            // The per-unit tables need the indoor marker and a passing canBuildMultiUnitData;
            // otherwise their panels are collapsed.
            if (indoorfrom && canBuildMultiUnitData(ldlist)) {
                /* 室内機一覧と、Boost一覧を構築 */
                BuildMultiUnitData(unitLdList, unitAdrList);
            }
            else {
                hideMultiUnitGrid();
            }
            ShowErrorCode();
            ShowProtectStatus();
            if (null == DataTableOut || null == DataTableIn) {
                return false;
            }
            return (0 < DataTableOut.Count || 0 < DataTableIn.Count);
        }

        public bool BuildRangeData()
        {
            // Builds one row per loaded sample between cursors A and B inclusive. The cursors are
            // swapped if A is later, so A at 10:05 with B at 10:00 covers 10:00..10:05.
            string s = _CursorTimeAString;
            string e = _CursorTimeBString;
            if (null == SamplingDataList ||
                0 == SamplingDataList.Count ||
                null == dataProc) {
                return false;
            }
            if (string.IsNullOrEmpty(s) || string.IsNullOrEmpty(e)) {
                return false;
            }
            Mouse.OverrideCursor = Cursors.Wait;
            DataTable dt = DataTableRange;
            // Rows are cleared but columns are kept, so a column added for a label stays for later
            // calls.
            dt.Rows.Clear();

            if (null == dataProc.WorkingLabelDefines) {
                return false;
            }
            int ldcnt = dataProc.WorkingLabelDefines.Length;
            List<string> timestamps = new List<string>(SamplingDataList.Keys);
            if(s.CompareTo(e) > 0) {
                string tmp = s;
                s = e;
                e = tmp;
            }
            foreach (string tstamp in timestamps) {
                if (s.CompareTo(tstamp) <= 0 && e.CompareTo(tstamp) >= 0) {
                    DataRow dr = dt.NewRow();
                    //
                    if (!dt.Columns.Contains(LogDateTime)) {
                        dt.Columns.Add(new DataColumn(LogDateTime, typeof(string)));
                    }
                    dr[LogDateTime] = FileIO.DateTimeFormatter(tstamp);
                    //
                    bool indoorfrom = false;
                    int indoorTmInCnt = 0;
                    int indooradr = -1;
                    // A label is skipped when it has no reference value, is a marker, is disabled,
                    // or has no value here, and "---" fills a value missing here but present in
                    // the reference record. After the indoor marker, the unit count rises at each
                    // address change and the row stops after IndoorUnitNum plus BoostUnitNum
                    // units. Labels with blank text get no column; the others are stored under a
                    // column named by the label's Index.
                    for (int i = 0; i < ldcnt; i++) {
                        LabelDefine ld1 = dataProc.ConvertSampData(i, this.BestSamplingData);
                        LabelDefine ld2 = dataProc.ConvertSampData(i, this.SamplingDataList[tstamp]);
                        if (!string.IsNullOrEmpty(ld1.ConvertedValue) &&
                            string.IsNullOrEmpty(ld2.ConvertedValue)) {
                            ld2.ConvertedValue = "---";
                        }
                        if (!string.IsNullOrEmpty(ld1.ConvertedValue) &&
                            !ld1.ConvertedValue.StartsWith("#$Next") &&
                            ld2.Enabled && 
                            !string.IsNullOrEmpty(ld2.ConvertedValue)) {
                            if (indoorfrom) {
                                if(indooradr != ld1.IndoorUnitAdr) {
                                    indoorTmInCnt++;
                                }
                                indooradr = ld1.IndoorUnitAdr;
                                if (WorkingSampInfo.IndoorUnitNum + WorkingSampInfo.BoostUnitNum < indoorTmInCnt) {
                                    break;
                                }
                            }
                            if (!string.IsNullOrEmpty(ld2.LabelStr.Trim())) {
                                string colname = ld2.Index.ToString();
                                if (!dt.Columns.Contains(colname)) {
                                    dt.Columns.Add(new DataColumn(colname, typeof(string)));
                                }
                                dr[colname] = ld2.ConvertedValue.ToString();
                            }
                        }
                        if (!string.IsNullOrEmpty(ld1.ConvertedValue) &&
                            ld1.ConvertedValue.StartsWith("#$NextIndoor$#")
                            ) {
                            /* 区切り文字の場合 室内機 休止時間はSkipモードに切り替え
                             * 切り替える場合、 【loopの２回目あたり】
                             */
                            indoorfrom = true;
                        }
                    }
                    //----------
                    dt.Rows.Add(dr);
                }
            }
            //----------
            if (null == DataTableRange) {
                return false;
            }
            return (0 < this.DataTableRange.Rows.Count);
        }

        public bool BuildMultiUnitData(List<LabelDefine> labelDef, List<int> adrList)
        {
            //// 室内機ユニット ////
            List<int> indoorIdList = new List<int>();
            // Builds the per-unit tables from the rows after the indoor marker, with one column
            // per unit address and one row per label with the address removed from its text. Each
            // cell holds that unit's converted value.
            List<int> boostIdList = new List<int>();
            DataColumnCollection columns = null;

            // テーブルクリア（再利用しない理由：カラム削除のため）
            DataTableIndoorUnit = new DataTable();
            DataTableBoostUnit = new DataTable();

            // 初回はカラム定義を作成
            DataTableIndoorUnit.Columns.Clear();
            DataTableBoostUnit.Columns.Clear();

            // ラベル列追加
            DataTableIndoorUnit.Columns.Add(DataLabel);
            DataTableBoostUnit.Columns.Add(DataLabel);

            // Units are numbered per kind in address-list order. Indoor columns are IU-1, IU-2 and
            // so on, or A, B, C for protocol "M"; boost columns are BU-1, BU-2 and so on. An
            // address found in both lists gets a column in each table.
            int iNum = 1;
            int bNum = 1;
            for (int i = 0; i < adrList.Count; i++) {
                int adr = adrList[i];
                if (isIndoorUnitAdr(adr)) {
                    // UI 表示用リスト作成
                    indoorIdList.Add(adr);

                    if (!"M".Equals(WorkingSampInfo.Protocol)) {
                        columns = DataTableIndoorUnit.Columns;
                        columns.Add("IU-" + iNum);
                    } else {
                        // alfabets, M/A者では A～で始める
                        Char c = Convert.ToChar(Convert.ToInt32('A') + (iNum - 1));
                        DataTableIndoorUnit.Columns.Add(c.ToString());
                    }
                    iNum++;
                }
                if (isBoostUnitAdr(adr)) {
                    boostIdList.Add(adr);
                    columns = DataTableBoostUnit.Columns;
                    columns.Add("BU-" + bNum);
                    bNum++;
                }
            }

            // 返還テーブル作成
            // キー:ラベル値 , val:((室内機ID:値),(室内機ID:値),…)
            Dictionary<string, Dictionary<int, String>> iMap = new Dictionary<string, Dictionary<int, String>>();
            Dictionary<string, Dictionary<int, String>> eMap = new Dictionary<string, Dictionary<int, String>>();
            // Definitions are grouped by their label with the address removed, using
            // RemovedAdrLabelStrA for protocol "@" and RemovedAdrLabelStrM otherwise. A DataId
            // starting with "0x7" sends a definition to the boost table, and only the first value
            // per address is kept for a label. Example: "[0] TEMP" at address 0 and "[1] TEMP" at
            // address 1 both become the key "TEMP", holding values for 0 and 1.
            foreach (LabelDefine ld in labelDef) {
                if (ld.IndoorUnitAdr >= 0 && !string.IsNullOrEmpty(ld.LabelStr)) {
                    Dictionary<string, Dictionary<int, String>> eM = isBoostUnitDef(ld) ? eMap : iMap;
                    string adrRemLabel = "@".Equals(WorkingSampInfo.Protocol)?RemovedAdrLabelStrA(ld) :  RemovedAdrLabelStrM(ld);
                    if (!eM.ContainsKey(adrRemLabel)) {
                        Dictionary<int, String> valMap = new Dictionary<int, string>();
                        valMap.Add(ld.IndoorUnitAdr, ld.ConvertedValue);
                        eM.Add(adrRemLabel, valMap);
                    } else {
                        Dictionary<int, String> valMap = eM[adrRemLabel];
                        if (!valMap.ContainsKey(ld.IndoorUnitAdr)) {
                            valMap.Add(ld.IndoorUnitAdr, ld.ConvertedValue);
                        }
                    }
                }
            }

            // ユニット表示用テーブル作成
            foreach (string labelStr in iMap.Keys) {
                Dictionary<int, String> adrValMap = iMap[labelStr];
                DataRow dr = DataTableIndoorUnit.NewRow();
                // A row has one label cell plus one cell per unit column; a unit without this
                // label leaves its cell empty, and addresses not in the unit list are dropped.
                string[] values = new string[1 + indoorIdList.Count];
                values[0] = labelStr;

                foreach (int adr in adrValMap.Keys) {
                    int p = indoorIdList.IndexOf(adr);
                    if (0 <= p && p < values.Length - 1) {
                        values[1 + p] = adrValMap[adr];
                    }
                }
                dr.ItemArray = values;
                DataTableIndoorUnit.Rows.Add(dr);
            }
            // ブーストユニット
            foreach (string labelStr in eMap.Keys) {
                Dictionary<int, String> adrValMap = eMap[labelStr];
                DataRow dr = DataTableBoostUnit.NewRow();
                string[] values = new string[1 + boostIdList.Count];
                values[0] = labelStr;

                foreach (int x in adrValMap.Keys) {
                    int p = boostIdList.IndexOf(x);
                    if (0 <= p && p < values.Length - 1) {
                        values[1 + p] = adrValMap[x];
                    }
                }
                dr.ItemArray = values;
                DataTableBoostUnit.Rows.Add(dr);
            }

            // Empty tables collapse their panels. Both heights are collapsed only when both tables
            // are empty, while each width is collapsed on its own.
            if (0 == DataTableIndoorUnit.Rows.Count && 0 == DataTableBoostUnit.Rows.Count) {
                IndoorMaxHeight = "0";
                BoostMaxHeight = "0";
            }
            if (0 == DataTableIndoorUnit.Rows.Count) {
                IndoorMaxWidth = "0";
            }
            if (0 == DataTableBoostUnit.Rows.Count) {
                BoostMaxWidth = "0";
            }
          
            return (0 < DataTableIndoorUnit.Rows.Count || 0 < DataTableBoostUnit.Rows.Count);
        }

        /**
         * 要件 対旧データ停止対応とした場合
         * 「被覆線評価へのBoostUnit対応」は　Base.xmlで「we_use_containing=1」
         * であることを条件とし、それ以外は従来通りとする。
         * 「BoostUnit未対応（要件外ファイル）ファイルの場合」の、ユニットごとの調査用xml に書かれたデータは、
         * 要件ではないので、本対応する必要はない
         *
         * 要件　BoostUnitの被覆線評価の対応
         * 「BoostUnit未対応（要件外ファイル）ファイルの場合」の、ユニットごとの調査用xml に書かれたデータを、
         * 本要件でxml変更検討し、「DCheckerでBoostUnit単体の被覆線評価可能とする」　
         * とした場合、いままでのデータ定義では
         * Protocol=@ の時：IndoorUnitLabelの配列 は
         * index:adr:DataId:、Label
         * 001:0:0x380B:[0] INV OUT CURRENT(RMS)(Adr),
         * 003:0:0x380B:[0] INV OUT CURRENT(RMS)(Adr),
         * 005:0:0x380B:[0] INV OUT CURRENT(RMS)(Adr),
         * 007:0:0x380B:[0] INV OUT CURRENT(RMS)(Adr),
         * 009:0:0x380B:[0] INV OUT CURRENT(RMS)(Adr),
         * BoostUnitLabelの配列 は
         * index:adr:DataId:、Label
         * 011:16:0x000B:[16] INV OUT CURRENT(RMS),
         * 013:16:0x000B:[16] INV OUT CURRENT(RMS),
         * 015:16:0x000B:[16] INV OUT CURRENT(RMS),
         * 017:16:0x000B:[16] INV OUT CURRENT(RMS),
         * 019:16:0x000B:[16] INV OUT CURRENT(RMS),
         * DataId    命令解釈ID
         * Label  表示文字列 Master@
         * のように構成される。
         * 今回の定義では、
         * DataId=0x3809 , 0x7009が新しく追加される
         * IndoorUnitLabelの配列
         * index:adr:DataId:、Label
         * 001:0:0x380B:[0] INV OUT CURRENT(RMS)(Adr),
         * 003:0:0x380B:[0] INV OUT CURRENT(RMS)(Adr),
         * 005:0:0x380B:[0] INV OUT CURRENT(RMS)(Adr),
         * 007:0:0x380B:[0] INV OUT CURRENT(RMS)(Adr),
         * 009:0:0x380B:[0] INV OUT CURRENT(RMS)(Adr),
         * BoostUnitLabelの配列は
         * index:adr:DataId:、Label
         * 011:16:0x7009:[16] INV OUT CURRENT(RMS),
         * 013:16:0x7009:[16] INV OUT CURRENT(RMS),
         * 015:16:0x7009:[16] INV OUT CURRENT(RMS),
         * 017:16:0x000B:[16] INV OUT CURRENT(RMS),
         * 019:16:0x000B:[16] INV OUT CURRENT(RMS),
         * DataId    命令解釈ID
         * Label  表示文字列 Master@
         * となり、IndoorUnitLabelの配列は従来通り生成されることになる。
         */
        //
        private bool isIndoorUnitAdr(int adr)
        {

            // Only protocols "@" and "M" have unit tables, so other protocols report no indoor
            // address. Membership is checked in WorkingSampInfo.IndoorUnitAdr after a cast to
            // byte.
            if (null == WorkingSampInfo || ("@"!=WorkingSampInfo.Protocol && "M"!=WorkingSampInfo.Protocol)) {
                return false;
            }
            /* 要件ではDataIDで判断する -> データIDの記載置き場所が混在するので、アドレス判定に変更（20140722）　*/
            return WorkingSampInfo.IndoorUnitAdr.Contains((byte)adr);
        }

        private bool isBoostUnitDef(LabelDefine ld)
        {

            if (null == WorkingSampInfo || ("@" != WorkingSampInfo.Protocol && "M" != WorkingSampInfo.Protocol)) {
                return false;
            }

            // A definition counts as boost by the prefix of its DataId, unlike isBoostUnitAdr,
            // which checks the address list.
            return ld.DataId.StartsWith("0x7");
        }

        private bool isBoostUnitAdr(int adr)
        {

            if (null == WorkingSampInfo || ("@" != WorkingSampInfo.Protocol && "M" != WorkingSampInfo.Protocol)) {
                return false;
            }

            /* 要件ではDataIDで判断する -> データIDの記載置き場所が混在するので、アドレス判定に変更（20140722）　*/
            return WorkingSampInfo.BoostUnitAdr.Contains((byte)adr);
        }

        private bool canBuildMultiUnitData(List<LabelDefine> ldList)
        {

            if (null == WorkingSampInfo || ("@" != WorkingSampInfo.Protocol && "M" != WorkingSampInfo.Protocol)) {
                return false;
            }

            // Fewer than two indoor units give no per-unit view. Protocol "M" also needs at least
            // one unit row whose label starts with "["; for "@", the unit count alone decides.
            if (WorkingSampInfo.IndoorUnitNum <= 1) {
                return false;
            }

            if ("M" == WorkingSampInfo.Protocol) {
                foreach (LabelDefine ld in ldList) {
                    if (0 <= ld.IndoorUnitAdr && ld.LabelStr.StartsWith("[")) {
                        // 室内機 - [] の形式で始まるラベルが存在していれば出力
                        return true;
                    }
                }
                return false;
            }

            return (1 < this.WorkingSampInfo.IndoorUnitNum); // Mode@:初期状態で0なので過去の動作を担保
        }

        private void hideMultiUnitGrid()
        {
            IndoorMaxHeight = "0";
            IndoorMaxWidth = "0";
            BoostMaxHeight = "0";
            BoostMaxWidth = "0";
        }

        private string RemovedAdrLabelStrA(LabelDefine ld)
        {
            // 室内機アドレス
            if (ld.IndoorUnitAdr < 0 ) {
                return ld.LabelStr;
            }
            // ドット形式
            string strAdr = ld.IndoorUnitAdr.ToString();
            // Removes the address number, written as text, from the label. If it is found within
            // the first three characters, everything up to one character past it is dropped, so
            // "[16] INV OUT" at address 16 gives "INV OUT". Otherwise the address is taken to end
            // the label, with one closing character allowed, so "TEMP 12" and "TEMP(12)" both give
            // "TEMP". A label that does not contain the number is returned unchanged.
            int lenAdr = strAdr.Length;
            if (!ld.LabelStr.Contains(strAdr)) {
                return ld.LabelStr;
            }
            int p = ld.LabelStr.IndexOf(strAdr);
            string removeAdrLabelStr;
            if (p < 3) {
                // 室内機アドレスが文頭にある時
                removeAdrLabelStr = ld.LabelStr.Substring(p + lenAdr + 1);
            } else {
                // それ以外では、文末尾の判定 /////
                int unitAdrLen = (ld.LabelStr.Length - lenAdr) == p ? 0 : 1;  // containsなので,.Length==x
                removeAdrLabelStr = ld.LabelStr.Substring(0, ld.LabelStr.Length - lenAdr - 1 - unitAdrLen);
            }
            return removeAdrLabelStr.Trim();
        }

        // ModeM:室内機アドレス 部分の文字列を削除して返す
        private string RemovedAdrLabelStrM(LabelDefine ld)
        {
            // Only a label that begins with "[" and contains "]" is changed. The bracketed part is
            // removed and the rest trimmed, so "[3] COMP TEMP" gives "COMP TEMP".
            int p = ld.LabelStr.IndexOf("[");
            int q = ld.LabelStr.IndexOf("]");
            if (p != 0 || q < 0) {
                return ld.LabelStr;
            }
            string head = (0 < p) ? ld.LabelStr.Substring(0, p) : "";
            string tail = (q < (ld.LabelStr.Length - 1)) ? ld.LabelStr.Substring(q + 1) : "";
            return (head + tail).Trim();
        }
        //--------
        private DateTime _lastDrawDateTime = DateTime.Now;
        //
        public bool BuildChartData(int aMax, int dMax, bool rebuild = false)
        {
            // Needs at least two samples. OFFLINE builds only on rebuild, and ONLINE without
            // rebuild appends points for the newest sample only. aMax and dMax must not exceed the
            // slot lists created in Initialize (16 and 6), because those lists are indexed
            // directly.
            if (null == SamplingDataList ||
                2 > SamplingDataList.Count ||
                null == dataProc) {
                return false;
            }
            if(PMode.OFFLINE == ProcMode && !rebuild) {
                return false;
            }
            if(PMode.OFFLINE == ProcMode) {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            }
            try {
                DisposedChartDataCount = 0;
                int start;
                int end;
                if (rebuild) {
                    // A rebuild empties every slot list first and counts the dropped points.
                    for(int ix = 0; ix < aMax; ix++) {
                        DisposedChartDataCount += LineChartData[ix].Count;
                        LineChartData[ix].Clear();
                    }
                    for (int ix = 0; ix < dMax; ix++) {
                        DisposedChartDataCount += OnOffChartData[ix].Count;
                        OnOffChartData[ix].Clear();
                    }
                }
                start = SamplingTimeListAll.IndexOf(DataRangeStart);
                if (start == -1) {
                    start = 0;
                }
                end = SamplingTimeListAll.IndexOf(DataRangeEnd);
                if (end == -1) {
                    end = SamplingTimeListAll.Count - 1;
                }
                // The whole of SamplingDataList is walked by index, or only its last entry when
                // ONLINE mode appends.
                start = 0;
                end = SamplingDataList.Count - 1;
                if(this.ProcMode == PMode.ONLINE && !rebuild) {
                    start = end;
                }

                for(int i = start; i <= end; i++) {
                    string strTs = SamplingDataList.Keys[i];
                    DateTime dtTs = FileIO.GetDateTime(strTs);
                    SamplingData sd;
                    SamplingDataList.TryGetValue(strTs, out sd);
                    // Samples without data add no points.
                    if (null == sd || 0 == sd.Data.Count) {
                        continue;
                    }
                    // For each sample, every slot starts at NaN with a hit count of zero; a slot
                    // left without a hit gets no point at this time.
                    int[] alistCnt = new int[aMax];
                    double[] alist = new double[aMax];
                    int[] dlistCnt = new int[dMax];
                    double[] dlist = new double[dMax];
                    for (int n = 0; n < alist.Length; n++) {
                        alistCnt[n] = 0;
                        alist[n] = double.NaN;
                    }
                    for (int n = 0; n < dlist.Length; n++) {
                        dlistCnt[n] = 0;
                        dlist[n] = double.NaN;
                    }
                    // The labels to plot come from the legend slots, so the slots must be filled
                    // (SelectAnalogAndDigitalData does this) before any points appear. Each
                    // label's IsDispGraph names its slot.
                    List<int> allIndex = new List<int>();
                    allIndex.AddRange(GetAnalogChartIndexList().ToArray());
                    allIndex.AddRange(GetDigitalChartIndexList().ToArray());
                    foreach (int ix in allIndex) {
                        LabelDefine ld = dataProc.ConvertSampData(ix, sd);

                        if(false == ld.Enabled) {
                            continue;
                        }
                        string str = ld.ConvertedValue;
                        if(string.IsNullOrEmpty(str)) {
                            continue;
                        }
                        int dif = ld.IsDispGraph;
                        if(dif < 0) {
                            continue;
                        }
                        if(ld.DataKind == "A") {
                            // When several analog labels share a slot, the last one converted
                            // wins.
                            if(0 <= dif && dif < alist.Length) {
                                alist[dif] = ld.DoubleValue;
                                alistCnt[dif]++;
                            }
                        } else if(ld.DataKind == "D") {
                            if (0 <= dif && dif < dlist.Length) {
                                // Each digital slot gets its own bar level: on is (dMax - slot -
                                // 1) * 2 + 1 and off is 0. With dMax of 6, slot 0 reads 11 when on
                                // and slot 5 reads 1.
                                dlist[dif] = (dMax - dif - 1) * 2;  /* ONバーの高さ */
                                if (0 != ld.DoubleValue) {
                                    dlist[dif]++;
                                } else {
                                    dlist[dif] = 0;
                                }
                                dlistCnt[dif]++;
                                //- 現在のリストから点灯始点〜終点を作り、渡す
                                int listIx = 0;
                                if (rebuild) {
                                    listIx = OnOffChartData[dif].Count;
                                } else {
                                    listIx = OnOffChartData[dif].Count;
                                }
                                // When the value differs from the last point, a point one
                                // millisecond earlier carrying the old value is added first, so
                                // the line steps vertically at the change instead of sloping.
                                if(0 < listIx) {
                                    ChartPoint prev = OnOffChartData[dif][OnOffChartData[dif].Count - 1];
                                    if(prev.Value != dlist[dif]) {// 始点直前
                                        OnOffChartData[dif].Add(new ChartPoint(dtTs.AddMilliseconds(-1), prev.Value));
                                    }
                                }
                            }
                        }
                    }
                    for (int ix = 0; ix < aMax; ix++) {
                        if (ix < LineChartData.Count && alistCnt[ix] > 0) {
                            LineChartData[ix].Add(new ChartPoint(dtTs, alist[ix]));
                        }
                    }
                    for (int ix = 0; ix < dMax; ix++) {
                        if (ix < OnOffChartData.Count && dlistCnt[ix] > 0) {
                            OnOffChartData[ix].Add(new ChartPoint(dtTs, dlist[ix]));
                        }
                    }
                }
                //---------
                if(PMode.ONLINE == ProcMode) {
                    DateTime dtEnd = FileIO.GetDateTime(DataRangeEnd);
                    DateTime limitDT = FileIO.GetDateTime(FileIO.SafeDateTimeToTimeStampString(dtEnd.AddMinutes(-DataKeepMaxForOnline)));
                    for (int ix = 0; ix < aMax; ix++) {
                        for (int i = 0; i < LineChartData[ix].Count; i++) {
                            if (LineChartData[ix][i].Key < limitDT) {
                                LineChartData[ix].RemoveAt(i--);
                                DisposedChartDataCount++;
                            } else {
                                break;
                            }
                        }
                    }
                    for (int ix = 0; ix < dMax; ix++) {
                        for (int i = 0; i < OnOffChartData[ix].Count; i++) {
                            if (OnOffChartData[ix][i].Key < limitDT) {
                                OnOffChartData[ix].RemoveAt(i--);
                                DisposedChartDataCount++;
                            } else {
                                break;
                            }
                        }
                    }
                }
            } catch(Exception e) {
                StackFrame frame = new StackFrame(1);
                string str = Path.GetFileName(frame.GetFileName()) + ":" + frame.GetFileLineNumber() + " " + e.Message;
            }

            if (null == LineChartData || null == OnOffChartData) {
                return false;
            }
            return (0 < LineChartData.Count || 0 < OnOffChartData.Count);
        }
        public void SelectAnalogAndDigitalData(int aMax, int dMax)
        {
            // Refills the legend slots and the Y-axis lists from the reference record; with no
            // reference data nothing changes. aMax and dMax must not exceed the slot counts.
            if(null == BestSamplingData || 0 == BestSamplingData.Data.Count) {
                return;
            }
            int ldCnt;
            for (int i = 0; i < aMax; i++) {
                AnalogItems[i] = "";
            }
            for (int i = 0; i < dMax; i++) {
                DigitalItems[i] = "";
            }
            YAxis1Items.Clear();
            YAxis2Items.Clear();
            YAxis3Items.Clear();
            //
            ldCnt = DataProcModel.GetInstance().WorkingLabelDefines.Length;
            for (int i = 0; i < ldCnt; i++) {
                LabelDefine ld = DataProcModel.GetInstance().ConvertSampData(i, this.BestSamplingData);
                // Only enabled labels with a slot number and a value in the reference record are
                // listed. The slot stores the label's position i, while the Y-axis lists store
                // ld.Index. Slot numbers of 16 and up (analog) or 6 and up (digital) get no legend
                // entry, though such analog labels still join a Y axis.
                if (ld.Enabled && ld.IsDispGraph >= 0 && !string.IsNullOrEmpty(ld.ConvertedValue)) {
                    int graphIndex = ld.IsDispGraph;
                    if(ld.DataKind == "A") {
                        if(graphIndex < 16) {
                            SetAnalogItem(graphIndex, i, ld.LabelStr);
                        }
                        if (ld.YAxis ==1 ) {
                            YAxis1Items.Add(ld.Index);
                        } else if(ld.YAxis == 2) {
                            YAxis2Items.Add(ld.Index);
                        } else if(ld.YAxis == 3) {
                            YAxis3Items.Add(ld.Index);
                        }
                    } else if(ld.DataKind == "D") {
                        if(graphIndex < 6) {
                            SetDigitalItem(graphIndex, i, ld.LabelStr);
                        }
                    }
                }
            }
        }

        public void SetupUsedColorTable(bool force = false)
        {
            // Runs once unless forced; BuildGridData forces it on a rebuild. Every slot is freed
            // first, then each enabled definition with a non-null converted value claims its
            // IsDispGraph slot. Out-of-range slot numbers are ignored.
            if(false == force && _colorTableSetupDone) {
                return;
            }
            LabelDefine[] ldlist = dataProc.WorkingLabelDefines;
            if(null == ldlist) {
                return;
            }
            // 色管理領域初期化
            for (int ix = 0; ix < _usedColorTableA.Length; ix++) {
                _usedColorTableA[ix] = -1;
            }
            for (int ix = 0; ix < _usedColorTableD.Length; ix++) {
                _usedColorTableD[ix] = -1;
            }
            // 使用済色設定
            for (int i = 0; i < ldlist.Length; i++) {
                LabelDefine ld = ldlist[i];
                if(!ld.Enabled || ld.ConvertedValue == null) {
                    continue;
                }
                if(ld.DataKind == "A" && ld.IsDispGraph >= 0) {
                    if(ld.IsDispGraph < _usedColorTableA.Length) {
                        _usedColorTableA[ld.IsDispGraph] = ld.IsDispGraph;
                    }
                } else if(ld.DataKind == "D" && ld.IsDispGraph >= 0) {
                    if (ld.IsDispGraph < _usedColorTableD.Length) {
                        _usedColorTableD[ld.IsDispGraph] = ld.IsDispGraph;
                    }
                }
            }
            _colorTableSetupDone = true;
        }
        public int GetNextColorIndex(string dataKind)
        {
            // Any kind other than "A" uses the digital table. Returns the lowest free slot and
            // marks it used, or -1 when every slot is taken. With analog slots 0 and 2 in use,
            // successive calls return 1, then 3.
            int[] ctable = (dataKind == "A") ? _usedColorTableA : _usedColorTableD;
            for (int i = 0; i < ctable.Length; i++) {
                if (ctable[i] < 0) {    /* 未使用色 */
                    ctable[i] = i;     /* 使用中を登録 */
                    return i;
                }
            }
            return -1;
        }
        public void ReleaseColorIndex(string dataKind, int colorIndex)
        {
            int[] ctable = (dataKind == "A") ? _usedColorTableA : _usedColorTableD;
            // Out-of-range indexes are ignored, so releasing -1 from a failed request does
            // nothing.
            if (0 <= colorIndex && colorIndex < ctable.Length) {
                ctable[colorIndex] = -1;
            }
        }
        //
        // シーケンス制御
        //
        //
        // モニターサブタスク
        //
        private void monitorTask()
        {
            // Runs on a pool thread started by StartSampling and polls every 500 ms until
            // DataProcModel is gone or the token is cancelled. preparing remembers that a stop was
            // seen or that the log period ended, so RecordPreparing is then cleared only once
            // LoggingDone is set.
            bool preparing = false;
            string elapsedStr = "";
            while (true) {
                elapsedStr = ElapsedTimeString;
                if (null == dataProc) {
                    break;
                }
                if (MonitorTaskTokenSource.Token.IsCancellationRequested) {
                    break;
                }
                // Progress fields are merged from the model on every round, so LogStartTime and
                // LoggingDone below are current.
                MergeSamplingInfo();
                DateTime nowDT = DateTime.Now;
                // The current time passes through the same timestamp string conversion used for
                // LogStartTime, so both sides of the subtraction come from that string form.
                // Without a start time, delta is close to zero.
                DateTime nowDT2 = FileIO.GetDateTime(FileIO.SafeDateTimeToTimeStampString(DateTime.Now));
                DateTime sstartDT = nowDT;
                if (!string.IsNullOrEmpty(WorkingSampInfo.LogStartTime)) {
                    sstartDT = FileIO.GetDateTime(WorkingSampInfo.LogStartTime);
                }
                int delta = (int)(nowDT2.Subtract(sstartDT).TotalSeconds);

                // Start requests show the preparing text. Stop requests show the closing text and
                // also set preparing.
                if(DataProcModel.EnumLoggingStatus.StartReq == dataProc.LoggingStatus ||
                    DataProcModel.EnumLoggingStatus.Starting == dataProc.LoggingStatus) {
                    elapsedStr = Resources.LblPreparing;
                } else if(DataProcModel.EnumLoggingStatus.StopReq == dataProc.LoggingStatus ||
                    DataProcModel.EnumLoggingStatus.Stopping == dataProc.LoggingStatus) {
                    elapsedStr = Resources.LblClosing;
                    preparing = true;
                } else {
                    if (Recording && !RecordPreparing) {
                        // Elapsed time is formatted as days.hours:minutes:seconds, so 3725 seconds
                        // gives "00.01:02:05". A finished log appends the finish text and clears
                        // the flags.
                        elapsedStr = new TimeSpan(0, 0, delta).ToString(@"dd\.hh\:mm\:ss");
                        if (WorkingSampInfo.LoggingDone) {
                            /* 完全に停止中 <- false == dataProc.Logging && WorkingSampInfo.LoggingDone */
                            elapsedStr += " " + Resources.LblRecFinish;
                            Recording = false;
                            RecordPreparing = false;
                            preparing = false;
                        } else if(0 < WorkingSampInfo.LogPeriod) {
                            // With a period set, reaching it shows the closing text and marks a
                            // pending stop. Before that, the period is appended, so 3600 seconds
                            // adds " / 00.01:00:00".
                            if (delta >= WorkingSampInfo.LogPeriod) {
                                elapsedStr = Resources.LblClosing;
                                RecordPreparing = true;
                                preparing = true;
                            } else {
                                elapsedStr += " / " + new TimeSpan(0, 0, (int)(WorkingSampInfo.LogPeriod))
                                    .ToString(@"dd\.hh\:mm\:ss");
                            }
                        }
                    }
                    // A pending start ends once the model is idle or logging, no stop has been
                    // seen, a start time is known and more than 5 seconds have passed since it. A
                    // pending stop ends when LoggingDone is set.
                    if (RecordPreparing) {
                        /* 完全に停止中 <- false = dataProc.Logging &&  !WorkingSampInfo.LoggingDone */
                        if (DataProcModel.EnumLoggingStatus.Idling == dataProc.LoggingStatus ||
                            DataProcModel.EnumLoggingStatus.Logging == dataProc.LoggingStatus) {
                            if (!preparing && delta > 5 && !string.IsNullOrEmpty(WorkingSampInfo.LogStartTime)) {
                                RecordPreparing = false;
                                preparing = false;
                            } else if (preparing && WorkingSampInfo.LoggingDone) {
                                RecordPreparing = false;
                                preparing = false;
                            }
                        }
                    }
                }
                if(ElapsedTimeString != elapsedStr) {
                    ElapsedTimeString = elapsedStr;
                }
                Thread.Sleep(500);
            }
            // On exit, the elapsed text is cleared only after a cancellation. Both flags are
            // reset, and the token source is released so StartSampling can start a new monitor.
            if (MonitorTaskTokenSource.Token.IsCancellationRequested) {
                ElapsedTimeString = "";
            }
            Recording = false;
            RecordPreparing = false;
            MonitorTaskTokenSource = null;
        }

        //
        // Dispose
        //
        #region IDisposable implementation
        //-----------------------------------

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes first, so no further update reaches this instance, then drops the
            // tables, lists and the model reference. An update handler already running sees the
            // null list or null model and returns.
            dataProc.DataUpdatedEvent -= dataProc_DataUpdatedEvent;
            // dispose managed resources
            _DataTableOut = null;
            _DataTableIn = null;
            _DataTableRange = null;
            _DataTableIndoorUnit = null;
            _DataTableBoostUnit = null;
            _SamplingTimeListAll = null;
            _SamplingTimeListSelected = null;
            _SamplingDataList = null;
            _LineChartData = null;
            _OnOffChartData = null;
            _AnalogItems = null;
            _DigitalItems = null;
            _LineYAxis1Range = null;
            _LineYAxis2Range = null;
            _LineYAxis3Range = null;
            _LabelDefineUpdateQueue = null;
            dataProc = null;
        }
        #endregion
    }
}
