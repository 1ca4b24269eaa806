/*
 * Runs diagnosis and collects the results for a diagnosis window. In online mode it diagnoses the
 * latest working sample; in offline mode it diagnoses each stored sample between two chosen times.
 * Every result is filed into one of thirteen sorted dictionaries chosen by its logic id, and the
 * data index of each failing entry is added to the parent view model's NgDataList under a time
 * key. The parent view model must be assigned before Initialize, ClearResultData or either
 * diagnosis method runs. The result dictionaries stay null until Initialize runs, and they are
 * null again after Dispose. LockObj is held while the dictionaries are created, cleared or filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Livet.Messaging;
using Dchecker.Models;
using Dchecker.Views;

namespace Dchecker.ViewModels
{
    public class DiagnosisWindowViewModel : Livet.ViewModel
    {
        /// <summary>
        /// Backing field for ParentViewModel. The mode flags and both time lists are read through
        /// it.
        /// </summary>
        private DataViewWindowViewModel _ParentViewModel = null;
        /// <summary>
        /// Window that UpdateParentChart activates; while it is null, only the cursor time is set.
        /// </summary>
        public Dchecker.Views.DataViewWindow ParentWindow = null;

        /// <summary>
        /// Singleton that DiagnosisHistoryData uses for label definitions and for converting raw
        /// sample data into labels.
        /// </summary>
        private DataProcModel dataProc = DataProcModel.GetInstance();

        /// <summary>
        /// Held by Initialize, ClearResultData and ClassifyResults while they touch the result
        /// dictionaries and the parent's NgDataList.
        /// </summary>
        public object LockObj = new object();

        /// <summary>
        /// Read at the top of each sample iteration in DiagnosisHistoryData. That method resets it
        /// to false when it starts, so a request set before the call has no effect.
        /// </summary>
        public bool DiagProcessCancelRequest = false;

        public DataViewWindowViewModel ParentViewModel
        {
            get { return _ParentViewModel; }
            // IsOnlineMode, IsOfflineMode and both time lists are computed from the parent, so
            // bindings to them must be refreshed whenever it changes.
            set
            {
                _ParentViewModel = value;
                RaisePropertyChanged("IsOnlineMode");
                RaisePropertyChanged("IsOfflineMode");
                RaisePropertyChanged("DiagStartTimeListSelected");
                RaisePropertyChanged("DiagEndTimeListSelected");
            }
        }

        public void Initialize()
        {
            lock (LockObj)
            {
                // Replaces every dictionary with a new empty one, so results from an earlier run
                // are dropped.
                this.ResultData11 = new SortedDictionary<string, DiagProcModel.DiagResult>();
                this.ResultData12 = new SortedDictionary<string, DiagProcModel.DiagResult>();
                this.ResultData13 = new SortedDictionary<string, DiagProcModel.DiagResult>();
                this.ResultData21 = new SortedDictionary<string, DiagProcModel.DiagResult>();
                this.ResultData22 = new SortedDictionary<string, DiagProcModel.DiagResult>();
                this.ResultData23 = new SortedDictionary<string, DiagProcModel.DiagResult>();
                this.ResultData24 = new SortedDictionary<string, DiagProcModel.DiagResult>();
                this.ResultData31 = new SortedDictionary<string, DiagProcModel.DiagResult>();
                this.ResultData32 = new SortedDictionary<string, DiagProcModel.DiagResult>();
                this.ResultData33 = new SortedDictionary<string, DiagProcModel.DiagResult>();
                this.ResultData34 = new SortedDictionary<string, DiagProcModel.DiagResult>();
                this.ResultData35 = new SortedDictionary<string, DiagProcModel.DiagResult>();
                this.ResultData41 = new SortedDictionary<string, DiagProcModel.DiagResult>();
            }
            // Also clears the parent's NgDataList, which throws if no parent has been assigned
            // yet.
            ClearResultData();

            // Offline default range: the start index comes from cursor A and the end index from
            // cursor B.
            if (IsOfflineMode)
            {
                //Default processing range in offline mode
                DiagStartTimeListSelectedIndex = ParentViewModel.SearchTimeListIndex(ParentViewModel.CursorTimeAString, false);
                DiagEndTimeListSelectedIndex = ParentViewModel.SearchTimeListIndex(ParentViewModel.CursorTimeBString, true);

                // If the start index is 0 and both cursors hold the same time, the range is
                // widened to the whole list. For example, with 10 selectable times the end index
                // becomes 9.
                if ((DiagStartTimeListSelectedIndex == 0) &&
                    ParentViewModel.CursorTimeAString.Equals(ParentViewModel.CursorTimeBString))
                {
                    DiagEndTimeListSelectedIndex = ParentViewModel.SamplingTimeListSelected.Count - 1;
                }
            }
        }

        public bool IsOnlineMode
        {
            get
            {
                // With no parent, online is false, so IsOfflineMode reports true.
                if (ParentViewModel == null) return false;
                return ParentViewModel.ProcMode == DataViewWindowViewModel.PMode.ONLINE;
            }
        }
        public bool IsOfflineMode
        {
            get
            {
                return (!IsOnlineMode);
            }
        }

        private bool _ChkBoxWaitStop_Checked;
        public bool ChkBoxWaitStop_Checked
        {
            get { return _ChkBoxWaitStop_Checked; }
            set
            {
                // Notifies DiagResult_Visibility, which is derived from this flag. The idle timer
                // is restarted only when a parent exists.
                _ChkBoxWaitStop_Checked = value;
                RaisePropertyChanged("DiagResult_Visibility");
                if (_ParentViewModel != null)  _ParentViewModel.IdleTimer.Restart();
            }
        }

        public Visibility DiagResult_Visibility
        {
            get
            {
                if (ChkBoxWaitStop_Checked) return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        private Livet.DispatcherCollection<string> _DiagStartTimeListSelected = new Livet.DispatcherCollection<string>(Livet.DispatcherHelper.UIDispatcher);
        public Livet.DispatcherCollection<string> DiagStartTimeListSelected
        {
            get
            {
                // Once a parent exists, both the start and end lists are the parent's
                // SamplingTimeListSelected, so the two indexes point into the same collection.
                if (ParentViewModel != null) _DiagStartTimeListSelected = ParentViewModel.SamplingTimeListSelected;
                return _DiagStartTimeListSelected;
            }
        }

        private int _DiagStartTimeListSelectedIndex = 0;
        public int DiagStartTimeListSelectedIndex
        {
            get { return _DiagStartTimeListSelectedIndex; }
            set
            {
                _DiagStartTimeListSelectedIndex = value;
                RaisePropertyChanged("DiagStartTimeListSelectedIndex");
                // Reads IdleTimer from the parent with no null check, so the parent must be set
                // before this index is assigned.
                _ParentViewModel.IdleTimer.Restart();
            }
        }

        private Livet.DispatcherCollection<string> _DiagEndTimeListSelected = new Livet.DispatcherCollection<string>(Livet.DispatcherHelper.UIDispatcher);
        public Livet.DispatcherCollection<string> DiagEndTimeListSelected
        {
            get
            {
                if (ParentViewModel != null) _DiagEndTimeListSelected = ParentViewModel.SamplingTimeListSelected;
                return _DiagEndTimeListSelected;
            }
        }

        private int _DiagEndTimeListSelectedIndex = 0;
        public int DiagEndTimeListSelectedIndex
        {
            get { return _DiagEndTimeListSelectedIndex; }
            set
            {
                _DiagEndTimeListSelectedIndex = value;
                RaisePropertyChanged("DiagEndTimeListSelectedIndex");
                // Same rule as the start index: the parent must be set before this is assigned.
                _ParentViewModel.IdleTimer.Restart();
            }
        }

        public SortedDictionary<string, DiagProcModel.DiagResult> ResultData11 { get; private set; }
        public SortedDictionary<string, DiagProcModel.DiagResult> ResultData12 { get; private set; }
        public SortedDictionary<string, DiagProcModel.DiagResult> ResultData13 { get; private set; }
        public SortedDictionary<string, DiagProcModel.DiagResult> ResultData21 { get; private set; }
        public SortedDictionary<string, DiagProcModel.DiagResult> ResultData22 { get; private set; }
        public SortedDictionary<string, DiagProcModel.DiagResult> ResultData23 { get; private set; }
        public SortedDictionary<string, DiagProcModel.DiagResult> ResultData24 { get; private set; }
        public SortedDictionary<string, DiagProcModel.DiagResult> ResultData31 { get; private set; }
        public SortedDictionary<string, DiagProcModel.DiagResult> ResultData32 { get; private set; }
        public SortedDictionary<string, DiagProcModel.DiagResult> ResultData33 { get; private set; }
        public SortedDictionary<string, DiagProcModel.DiagResult> ResultData34 { get; private set; }
        public SortedDictionary<string, DiagProcModel.DiagResult> ResultData35 { get; private set; }
        public SortedDictionary<string, DiagProcModel.DiagResult> ResultData41 { get; private set; }

        /// <summary>
        /// Maps a logic id to its result dictionary; for example, 15 goes to ResultData22 and 8 or
        /// 9 go to ResultData41. The ranges do not overlap, so the order of the checks does not
        /// matter. Ids 0 and below, and 38 and above, return null, and ClassifyResults then stores
        /// nothing for them.
        /// </summary>
        private SortedDictionary<string, DiagProcModel.DiagResult> SelectResultData(int logicId)
        {
            if (1 <= logicId && logicId <= 3)
            {
                return ResultData11;
            }
            if (4 <= logicId && logicId <= 6)
            {
                return ResultData12;
            }
            if (logicId == 7)
            {
                return ResultData13;
            }
            if (10 <= logicId && logicId <= 13)
            {
                return ResultData21;
            }
            if (14 <= logicId && logicId <= 18)
            {
                return ResultData22;
            }
            if (19 <= logicId && logicId <= 20)
            {
                return ResultData23;
            }
            if (21 <= logicId && logicId <= 22)
            {
                return ResultData24;
            }
            if (23 <= logicId && logicId <= 27)
            {
                return ResultData31;
            }
            if (28 <= logicId && logicId <= 31)
            {
                return ResultData32;
            }
            if (logicId == 32)
            {
                return ResultData33;
            }
            if (logicId == 33)
            {
                return ResultData34;
            }
            if (34 <= logicId && logicId <= 37)
            {
                return ResultData35;
            }
            if (8 <= logicId && logicId <= 9)
            {
                return ResultData41;
            }
            return null;
        }

        /// <summary>
        /// Dictionaries that are still null are skipped, but the parent is always dereferenced.
        /// </summary>
        public void ClearResultData()
        {
            lock (LockObj)
            {
                if (ResultData11 != null) ResultData11.Clear();
                if (ResultData12 != null) ResultData12.Clear();
                if (ResultData13 != null) ResultData13.Clear();
                if (ResultData21 != null) ResultData21.Clear();
                if (ResultData22 != null) ResultData22.Clear();
                if (ResultData23 != null) ResultData23.Clear();
                if (ResultData24 != null) ResultData24.Clear();
                if (ResultData31 != null) ResultData31.Clear();
                if (ResultData32 != null) ResultData32.Clear();
                if (ResultData33 != null) ResultData33.Clear();
                if (ResultData34 != null) ResultData34.Clear();
                if (ResultData35 != null) ResultData35.Clear();
                if (ResultData41 != null) ResultData41.Clear();
                ParentViewModel.NgDataList.Clear();
            }
        }


        /// <summary>
        /// Online path. It returns false when no working sample exists. Otherwise it diagnoses a
        /// copy of the current label list under the sample's formatted timestamp and files the
        /// results. The using block disposes the DiagProcModel afterwards.
        /// </summary>
        public bool DiagnosisRealtimeData()
        {
            DataProcModel procModel = DataProcModel.GetInstance();
            if (procModel.WorkingSampData == null) return false;

            using (DiagProcModel diagProcModel = new DiagProcModel(FileIO.GetInstance().SysSettings.Clone(), ParentViewModel.WorkingSampInfo))
            {
                string dateStr = FileIO.DateTimeFormatter(procModel.WorkingSampData.Timestamp);
                List<LabelDefine> labelDataList = new List<LabelDefine>(procModel.WorkingLabelDefines);
                List<DiagProcModel.DiagResult> results = diagProcModel.Diagnosis(dateStr, labelDataList);

                ClassifyResults(results);
            }

            return true;
        }


        /// <summary>
        /// Offline path. It returns false only when there is no parent; a cancelled run, or one
        /// that diagnosed nothing, still returns true. Earlier results are cleared before the loop
        /// starts.
        /// </summary>
        public bool DiagnosisHistoryData()
        {
            if (ParentViewModel == null) return false;

            DiagProcessCancelRequest = false;
            ClearResultData();

            // The indexes must be in range for the selected list, or indexing throws.
            string startDateStr = DiagStartTimeListSelected[DiagStartTimeListSelectedIndex];
            string endDateStr = DiagEndTimeListSelected[DiagEndTimeListSelectedIndex];

            SystemSettings settings = FileIO.GetInstance().SysSettings.Clone();
            SamplingInfo samplingInfo = ParentViewModel.WorkingSampInfo;
            int dataLength = dataProc.WorkingLabelDefines.Length;

            SortedList<string, SamplingData> samplingDataList = new SortedList<string, SamplingData>();

            // A single DiagProcModel is reused for every sample in the range and disposed once
            // after the loop.
            DiagProcModel diagModel = new DiagProcModel(settings, samplingInfo);

            // The range test compares strings, and the loop stops at the first time after the end.
            // This relies on SamplingTimeListAll being in ascending order and on the formatted
            // strings sorting in time order.
            foreach (string timeStr in ParentViewModel.SamplingTimeListAll)
            {
                if (DiagProcessCancelRequest) break;
                string dateStr = FileIO.DateTimeFormatter(timeStr);
                //Range calculation for diagnostic processing
                if (dateStr.CompareTo(startDateStr) < 0) continue;
                if (dateStr.CompareTo(endDateStr) > 0) break;
                //Get sampling data
                SamplingData samplingData = null;
                // samplingDataList acts as a cache. A pack is re-read only when the current time
                // is not already in it, so consecutive times inside one pack share a single read.
                // If a read returns null, the next iteration reads again.
                if (samplingDataList == null || !samplingDataList.ContainsKey(timeStr))
                {
                    samplingDataList = FileIO.GetInstance().ReadSampDataPack(samplingInfo, timeStr);
                }
                // When no pack is available, it falls back to reading the single sample for this
                // time.
                if (samplingDataList == null || samplingDataList.Count == 0)
                {
                    samplingData = FileIO.GetInstance().ReadSampData(samplingInfo, timeStr, String.Empty);
                }
                // Takes the sample from the pack when the single-sample fallback was not used or
                // returned nothing.
                if (samplingData == null && samplingDataList != null && samplingDataList.ContainsKey(timeStr))
                {
                    samplingData = samplingDataList[timeStr];
                }
                if (samplingData == null) continue;

                // These three locals track indoor units that follow a "#$NextIndoor$#" marker in
                // the reference sample. Each change of indoor unit address raises the count, and
                // label collection for this sample stops once the count exceeds IndoorUnitNum +
                // BoostUnitNum. For example, with 3 indoor units and 1 boost unit, addresses
                // A,A,B,C,D,E give counts 1,1,2,3,4,5, and the loop breaks at E.
                bool nextIndoorFlg = false;
                int indoorUnitCnt = 0;
                int prevIndoorUnitAdr = -1;

                List<LabelDefine> labelDataList = new List<LabelDefine>();
                for (int dataIdx = 0; dataIdx < dataLength; dataIdx++)
                {
                    // The parent's BestSamplingData serves as the reference sample. It decides
                    // which indexes carry values and where the markers sit.
                    LabelDefine bestLabelData = dataProc.ConvertSampData(dataIdx, ParentViewModel.BestSamplingData);
                    LabelDefine labelData = dataProc.ConvertSampData(dataIdx, samplingData);

                    // Where the reference has a value but this sample does not, "---" is filled in
                    // so the label still passes the non-empty test below.
                    if (!String.IsNullOrEmpty(bestLabelData.ConvertedValue) && String.IsNullOrEmpty(labelData.ConvertedValue))
                    {
                        labelData.ConvertedValue = "---";
                    }
                    //Original label (not complement LOGIC)
                    if (!String.IsNullOrEmpty(bestLabelData.ConvertedValue) &&
                        !bestLabelData.ConvertedValue.StartsWith("#$Next") &&
                        labelData.Enabled && !String.IsNullOrEmpty(labelData.ConvertedValue))
                    {
                        // Reached only for an enabled label with a non-empty value whose reference
                        // value is non-empty and does not start with "#$Next". Marker labels
                        // themselves are therefore never diagnosed.
                        if (nextIndoorFlg)
                        {
                            if (prevIndoorUnitAdr != bestLabelData.IndoorUnitAdr) indoorUnitCnt++;
                            prevIndoorUnitAdr = bestLabelData.IndoorUnitAdr;

                            if ((samplingInfo.IndoorUnitNum + samplingInfo.BoostUnitNum) < indoorUnitCnt)
                            {
                                break;
                            }
                        }
                        // Only labels with non-blank text and a DiagType above zero are passed to
                        // Diagnosis.
                        if (!String.IsNullOrEmpty(labelData.LabelStr.Trim()) && labelData.DiagType > 0)
                        {
                            labelDataList.Add(labelData);
                        }
                    }
                    // This check comes after the collection step, so the flag takes effect from
                    // the label that follows the marker. Only the "#$NextIndoor$#" form sets it.
                    if (!String.IsNullOrEmpty(bestLabelData.ConvertedValue) &&
                        bestLabelData.ConvertedValue.StartsWith("#$NextIndoor$#"))
                    {
                        nextIndoorFlg = true;
                    }
                }
                // Samples that produced no diagnosable labels are skipped.
                if (labelDataList.Count <= 0) continue;

                //Diagnostic processing
                List<DiagProcModel.DiagResult> results = diagModel.Diagnosis(dateStr, labelDataList);
                ClassifyResults(results);
            }
            // Also reached when the loop ends early through the cancel flag or the end-time break.
            diagModel.Dispose();

            return true;
        }

        /// <summary>
        /// Names each result, files it by logic id, updates the stored entry according to the mode,
        /// and records failing entries in the parent's NgDataList. It needs Initialize to have run.
        /// </summary>
        private void ClassifyResults(List<DiagProcModel.DiagResult> results)
        {
            lock(LockObj)
            {
                foreach (DiagProcModel.DiagResult r in results)
                {
                    // A result without a name takes the label text at DataIndex - 1. Every named
                    // result is then prefixed with its logic id, so logic 15 named "X" becomes
                    // "15: X".
                    if (String.IsNullOrEmpty(r.DiagName))
                    {
                        int idx = r.DataIndex - 1;
                        LabelDefine label = ParentViewModel.GetLabelDefine(idx, null);
                        if (label != null) r.DiagName = label.LabelStr;
                    }
                    if (!String.IsNullOrEmpty(r.DiagName))
                    {
                        r.DiagName = r.LogicId + ": " + r.DiagName;
                    }

                    // Key: the logic id and the data index, each padded to five digits. For
                    // example, logic 15 with index 203 gives "0001500203", so entries sort by
                    // logic id and then by index.
                    string key = r.LogicId.ToString("D5") + r.DataIndex.ToString("D5");
                    SortedDictionary<string, DiagProcModel.DiagResult> results_x = SelectResultData(r.LogicId);

                    if (results_x != null)
                    {
                        if (!results_x.ContainsKey(key))
                        {
                            results_x.Add(key, r);  //First time only
                            if (IsOnlineMode) results_x[key].Judge = true; //Alert should be issued right away
                        }
                        else if (IsOfflineMode)
                        {
                            // Offline: the entry is updated only on a change from non-false to
                            // false. For a key whose Judge values run true,false,false,true,false,
                            // the second and fifth results each update the entry and add their
                            // Count; the third does not.
                            if (results_x[key].prevResult.Judge != false && r.Judge == false)
                            {
                                results_x[key].DiagTime = r.DiagTime;
                                results_x[key].ValStr = r.ValStr;
                                results_x[key].Count += r.Count;
                                results_x[key].Judge = false;
                            }
                        }
                        else if (IsOnlineMode && results_x[key].Count < 5)
                        {
                            // Online while Count < 5: two failing results in a row add to Count.
                            // If every result carries Count 1 and all fail, the first is stored,
                            // the second adds nothing, the third to sixth raise Count to 5, and
                            // the sixth sets Judge false. After that this branch is skipped, so
                            // the entry stays fixed.
                            if (results_x[key].prevResult.Judge == false && r.Judge == false)
                            {
                                results_x[key].DiagTime = r.DiagTime;
                                results_x[key].Count += r.Count;
                            }
                            if (results_x[key].Count >= 5)
                            {
                                results_x[key].Judge = false;
                            }
                            else
                            {
                                // Below 5, the time and value are refreshed from every result, and
                                // Judge is set back to true even for failing ones.
                                results_x[key].DiagTime = r.DiagTime;
                                results_x[key].ValStr = r.ValStr;
                                results_x[key].Judge = true;
                            }
                        }
                        // Runs for every result with a stored entry in either mode, including
                        // entries that no longer change.
                        results_x[key].prevResult = r;
                    }
                    // Any stored entry whose Judge is false adds its DataIndex to the parent's
                    // NgDataList on every call. Duplicate indexes are not added again.
                    if (results_x != null && results_x[key].Judge == false)
                    {
                        bool isNewList = false;
                        string diagTime = results_x[key].DiagTime; //is only a key, not used to search data.
                        if ((ParentViewModel.ProcMode == DataViewWindowViewModel.PMode.ONLINE) &&
                            ParentViewModel.NgDataList.Count > 0)
                        {
                            // Online: once NgDataList has entries, its first key is reused, so
                            // failures from later samples join that same list.
                            diagTime = ParentViewModel.NgDataList.FirstOrDefault().Key;
                        }
                        List<int> ngList = null;
                        if (!ParentViewModel.NgDataList.ContainsKey(diagTime))
                        {
                            ngList = new List<int>();
                            isNewList = true;
                        }
                        else
                        {
                            ngList = ParentViewModel.NgDataList[diagTime];
                        }
                        if (!ngList.Contains(results_x[key].DataIndex))
                        {
                            ngList.Add(results_x[key].DataIndex);
                        }
                        if (isNewList) ParentViewModel.NgDataList.Add(diagTime, ngList);
                    }
                }
            }
        }


        /// <summary>
        /// Requires Initialize to have run and Dispose not to have, because each dictionary is read
        /// without a null check.
        /// </summary>
        public int DiagResultCount()
        {
            int count = 0;
            count += ResultData11.Count;
            count += ResultData12.Count;
            count += ResultData13.Count;
            count += ResultData21.Count;
            count += ResultData22.Count;
            count += ResultData23.Count;
            count += ResultData24.Count;
            count += ResultData31.Count;
            count += ResultData32.Count;
            count += ResultData33.Count;
            count += ResultData34.Count;
            count += ResultData35.Count;
            count += ResultData41.Count;

            return count;
        }


        /// <summary>
        /// Moves the parent's cursor C to the given time, then brings the parent window forward on
        /// its chart tab when a window is attached.
        /// </summary>
        public void UpdateParentChart(string diagTime)
        {
            ParentViewModel.CursorTimeCString = diagTime;
            if (ParentWindow != null)
            {
                ParentWindow.Activate();
                ParentWindow.TabMain.SelectedItem = ParentWindow.TabItemChart;
            }
        }

        /// <summary>
        /// Empties the parent's NgDataList and releases the result dictionaries. After this,
        /// DiagResultCount and ClassifyResults cannot be used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            ParentViewModel.NgDataList.Clear();
            ResultData11 = null;
            ResultData12 = null;
            ResultData13 = null;
            ResultData21 = null;
            ResultData22 = null;
            ResultData23 = null;
            ResultData24 = null;
            ResultData31 = null;
            ResultData32 = null;
            ResultData33 = null;
            ResultData34 = null;
            ResultData35 = null;
            ResultData41 = null;
            base.Dispose(disposing);
        }
    }
}
