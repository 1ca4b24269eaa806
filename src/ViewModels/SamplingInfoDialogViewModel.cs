/*
 * Backs a dialog that creates, edits or records a sampling map for a customer. The caller sets
 * ProcMode, WorkingCustId and WorkingMapKey, then calls Initialize. Initialize loads the customer
 * and either a new SamplingInfo seeded from system settings or an existing map, then fills the
 * bound properties and the label definition list. Detect sends a protocol detection command
 * through the shared DataProcModel, and on success takes the detected system data into
 * WorkingSampInfo and Protocol. Save copies the screen into a SamplingInfo, writes it, and brings
 * the refrigerant-type entry of the chosen label definition in line with RefrigerantType.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;

using Livet;
using Livet.Commands;
using Livet.Messaging;
using Livet.Messaging.Windows;

using Dchecker.Models;
using Dchecker.Properties;

namespace Dchecker.ViewModels
{
    public class SamplingInfoDialogViewModel : Livet.ViewModel
    {
        /// <summary>
        /// ConvId values 800 to 803 inclusive mark the refrigerant-type entry of a label
        /// definition, with 800 meaning unselected. Both SetupRefrigerantType and Save search this
        /// same range.
        /// </summary>
        public const int RTYPE_RANGE_FROM = 800;
        public const int RTYPE_RANGE_TO = 803;
        private DataProcModel dataProc = DataProcModel.GetInstance();

        #region Proccess Mode
        /// <summary>
        /// REC_ONLY works against the fixed customer Id "(REC_ONLY)" with a new map, and NEW
        /// creates a new map for WorkingCustId. EDIT and REC read the map stored under
        /// WorkingMapKey, and REC also closes the dialog at the end of Initialize.
        /// </summary>
        public enum Mode { REC_ONLY, REC, NEW, EDIT, }
        public Mode ProcMode { set; get; }
        #endregion

        #region Return Value
        public enum Result { OK, NG, }
        public Result ProcResult { set; get; }
        #endregion

        #region Working Properties
        public string WorkingCustId { set; get; }
        /// <summary>
        /// WorkingMapKey is used only when an existing map is read in EDIT or REC mode.
        /// </summary>
        public string WorkingMapKey { set; get; }
        public CustomerInfo WorkingCustInfo { set; get; }
        public SamplingInfo WorkingSampInfo { set; get; }
        /// <summary>
        /// EnableBTSC is passed unchanged to SetComPort when Detect opens the port.
        /// </summary>
        public bool EnableBTSC { set; get; }
        #endregion

        #region Initialize
        public void Initialize()
        {
            // This is set first, so every early return from Initialize leaves the dialog reporting
            // that nothing was saved.
            ProcResult = Result.NG;

            // システム初期設定を取得する
            SystemSettings sysSettings = FileIO.GetInstance().SysSettings.Clone();

            // システムアップ記録のとき
            if (ProcMode == Mode.REC_ONLY)
            {
                WorkingCustId = "(REC_ONLY)";
            }

            // ユーザー情報テキストを取得する。
            WorkingCustInfo = FileIO.GetInstance().ReadCustomerInfo(WorkingCustId);

            // サンプリング情報テキストを取得する。
            if (ProcMode == Mode.REC_ONLY || ProcMode == Mode.NEW)
            {
                // 新規作成のとき
                WorkingSampInfo = new SamplingInfo("");
                // A new map takes its logging interval from system settings. With ManualStop set,
                // LogPeriod becomes 0 instead of the configured sampling time.
                WorkingSampInfo.LogInterval = sysSettings.SamplingRate;
                WorkingSampInfo.LogPeriod = sysSettings.ManualStop ? 0 : sysSettings.SamplingTime;
                WorkingSampInfo.GraphSetting = sysSettings.DefaultGraphSetting.Clone();
            }
            else
            {
                // 既存のとき
                WorkingSampInfo = FileIO.GetInstance().ReadSampInfo(WorkingCustInfo, WorkingMapKey);
            }

            // If the customer or the map could not be read, all fields stay empty, and REC mode
            // does not close the dialog. Past this check, a configured port containing a slash is
            // used as it stands, and any other value gets a COM prefix, so 3 becomes COM3.
            if (WorkingCustInfo == null || WorkingSampInfo == null)
                return;

            // デフォルトのCOMポートをセット
            if (sysSettings.ComPort.Contains("/"))
                ComPort = sysSettings.ComPort;
            else
                ComPort = "COM" + sysSettings.ComPort;

            if (WorkingSampInfo != null)
            {
                // 各画面プロパティにセット
                MapName = WorkingSampInfo.MapName;
                SysName = WorkingSampInfo.SystemName;
                Model = WorkingSampInfo.OutdoorUnitModel;
                // Fills the label list and selects the map's stored definition. Selecting a
                // definition also loads its refrigerant type and sets the CanSave flag, but the
                // CanSave getter still needs MapName and Protocol, which is assigned next.
                SetupLabelDefCombo(false);
                Protocol = WorkingSampInfo.Protocol;
                // The displayed count is indoor plus boost units, so 4 indoor and 1 boost unit
                // show "5".
                UnitNum = (WorkingSampInfo.IndoorUnitNum + WorkingSampInfo.BoostUnitNum).ToString();
            }

            // システムアップ記録のとき、リストアした後にForm閉じるように
            if (ProcMode == Mode.REC)
            {
                // In REC mode the dialog closes as soon as the existing map has been loaded into
                // the properties.
                Close();
            }
        }
        #endregion

        #region MapName変更通知プロパティ
        private string _MapName;

        public string MapName
        {
            get { return _MapName; }
            set
            {
                if (_MapName == value)
                    return;
                _MapName = value;
                RaisePropertyChanged("MapName");
                // MapName is one of the conditions in the CanSave getter, so its notification is
                // raised here too.
                RaisePropertyChanged("CanSave");
            }
        }
        #endregion

        #region Detected
        public bool Detected
        {
            get
            {
                // Detectされると Protocol に値が入るのでそれを判断基準とする
                if (string.IsNullOrEmpty(Protocol))
                    return false;
                else
                    return true;
            }
        }
        #endregion

        #region CanSave変更通知プロパティ
        private bool _CanSave;

        public bool CanSave
        {
            // CanSave is true only when MapName and Protocol are non-empty and the stored flag is
            // set. Within this class the flag is only ever set to true, when a non-empty label
            // definition is chosen.
            get
            {
                if (string.IsNullOrEmpty(MapName))
                    return false;
                if (string.IsNullOrEmpty(Protocol))
                    return false;

                return _CanSave;
            }
            set
            {
                if (_CanSave == value)
                    return;
                _CanSave = value;
                RaisePropertyChanged("CanSave");
            }
        }
        #endregion

        #region Editable変更通知プロパティ
        private bool _Editable;

        public bool Editable
        {
            get { return _Editable; }
            set
            {
                if (_Editable == value)
                    return;
                _Editable = value;
                RaisePropertyChanged("Editable");
            }
        }
        #endregion

        #region EnableControls変更通知プロパティ
        private bool _EnableControls;

        public bool EnableControls
        {
            get { return _EnableControls; }
            set
            {
                if (_EnableControls == value)
                    return;
                _EnableControls = value;
                RaisePropertyChanged("EnableControls");
                // EnableCheckBoxInitLabelDef depends only on ProcMode, but it is notified together
                // with EnableControls so the bound check box re-reads it.
                RaisePropertyChanged("EnableCheckBoxInitLabelDef");
            }
        }
        #endregion

        #region EnableDetectButtons変更通知プロパティ
        private bool _EnableDetectButtons;

        public bool EnableDetectButtons
        {
            get { return _EnableDetectButtons; }
            set
            {
                if (_EnableDetectButtons == value)
                    return;
                _EnableDetectButtons = value;
                RaisePropertyChanged("EnableDetectButtons");
            }
        }
        #endregion

        #region SysName変更通知プロパティ
        private string _SysName;

        public string SysName
        {
            get
            { return _SysName; }
            set
            {
                if (_SysName == value)
                    return;
                _SysName = value;
                RaisePropertyChanged("SysName");
            }
        }
        #endregion
        #region Model変更通知プロパティ
        private string _Model;

        public string Model
        {
            get
            { return _Model; }
            set
            {
                if (_Model == value)
                    return;
                _Model = value;
                RaisePropertyChanged("Model");
            }
        }
        #endregion
        #region LabelDef変更通知プロパティ
        /// <summary>
        /// The field starts as an empty string, which HasEditMark and IsChanged both treat as no
        /// selection.
        /// </summary>
        private string _LabelDefFile = "";

        public string LabelDefFile
        {
            get
            { return _LabelDefFile; }
            set
            {
                if (_LabelDefFile == value)
                    return;
                _LabelDefFile = value;
                RaisePropertyChanged("LabelDefFile");
                // Clearing the selection leaves RefrigerantType and the CanSave flag unchanged.
                // Setting a name loads its refrigerant type through SetupRefrigerantType, which
                // reads HasEditMark and therefore relies on the field already holding the new
                // value.
                if (!string.IsNullOrEmpty(_LabelDefFile))
                {
                    // 冷媒種を取得
                    SetupRefrigerantType(_LabelDefFile);
                    // ラベル定義ファイルの選択だけでは、SaveCommandを前に出しても保存させないようにする
                    CanSave = true;
                }
            }
        }

        /// <summary>
        /// Searches LabelDefines in order for the key and returns the first matching display value.
        /// An unknown key is returned unchanged, so HasEditMark then inspects the key itself.
        /// </summary>
        private string getLabelDefineName(string key)
        {
            for (int i = 0; i < _LabelDefines.Count; i++)
            {
                if (_LabelDefines[i].Key == key)
                    return _LabelDefines[i].Value;
            }
            return key;
        }

        #endregion
        #region LabelDefines変更通知プロパティ
        private ObservableCollection<KeyValuePair<string, string>> _LabelDefines = new ObservableCollection<KeyValuePair<string, string>>();

        /// <summary>
        /// Replacing the whole collection raises no notification; the methods of this class refill
        /// the existing instance instead.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> LabelDefines
        { 
            get
            { return _LabelDefines; }
            set
            { 
                if (_LabelDefines == value)
                    return;
                _LabelDefines = value;
            }
        }
        #endregion

        public bool EnableCheckBoxInitLabelDef
        {
            get
            {
                if (ProcMode == Mode.EDIT)
                    return true;
                else
                    return false;
            }
        }

        #region RefrigerantType変更通知プロパティ
        private string _RefrigerantType = "";

        public string RefrigerantType
        {
            get
            { return _RefrigerantType; }
            set
            { 
                if (_RefrigerantType == value)
                    return;
                _RefrigerantType = value;
                RaisePropertyChanged("RefrigerantType");
            }
        }
        #endregion
        #region RefrigerantTypes変更通知プロパティ
        private ObservableCollection<KeyValuePair<string, string>> _RefrigerantTypes = new ObservableCollection<KeyValuePair<string, string>>();

        public ObservableCollection<KeyValuePair<string, string>> RefrigerantTypes
        {
            get
            { return _RefrigerantTypes; }
            set
            { 
                if (_RefrigerantTypes == value)
                    return;
                _RefrigerantTypes = value;
            }
        }
        #endregion

        /// <summary>
        /// Asks DataConvModel for the label definition files available for the map, passing the
        /// map's folder only when the map already has a protocol. Returns how many were found, or 0
        /// when the list is null. With countOnly true, the combo and its selection are not changed.
        /// </summary>
        public int SetupLabelDefCombo(bool countOnly = false)
        {
            // ラベル定義ファイルをセットアップ
            DataConvModel dataConv = new DataConvModel(WorkingSampInfo);
            string skySmHostPath = "";
            if (WorkingSampInfo.Protocol != "")
            {
                skySmHostPath = FileIO.GetInstance().GetSampInfoFolder(WorkingSampInfo);
            }

            // システム初期設定を取得する
            SystemSettings sysSettings = FileIO.GetInstance().SysSettings.Clone();

            List<KeyValuePair<string, string>> defs = dataConv.GetLabelFileList(skySmHostPath, sysSettings.LocaleString);

            if (defs == null)
                return 0;

            if (!countOnly)
            {
                bool hitDef = false;
                LabelDefines.Clear();
                foreach (var def in defs)
                {
                    LabelDefines.Add(def);
                    if (def.Key == WorkingSampInfo.LabelDefineName)
                        hitDef = true;
                }

                // The stored name is selected in upper case when it exactly matches a key or is
                // the imported label name. Otherwise the selection is cleared, and RefrigerantType
                // keeps its previous value.
                if (hitDef || WorkingSampInfo.LabelDefineName == "Imported_DataLabel")
                {
                    LabelDefFile = WorkingSampInfo.LabelDefineName.ToUpper();
                }
                else
                {
                    LabelDefFile = "";
                }
            }

            return defs.Count;
        }

        /// <summary>
        /// Adds the four fixed choices once, resets RefrigerantType to "800", loads the named
        /// definition and takes the first entry whose ConvId is between 800 and 803. For example, a
        /// definition with a ConvId 802 entry selects "802", shown as R32. If no entry is in range
        /// or nothing loads, "800" stays selected.
        /// </summary>
        public void SetupRefrigerantType(string labelDefName)
        {
            if (RefrigerantTypes.Count == 0)
            {
                RefrigerantTypes.Add(new KeyValuePair<string, string>("800", Resources.LblUnselected));
                RefrigerantTypes.Add(new KeyValuePair<string, string>("801", "R410A"));
                RefrigerantTypes.Add(new KeyValuePair<string, string>("802", "R32"));
                RefrigerantTypes.Add(new KeyValuePair<string, string>("803", "R22"));
            }

            RefrigerantType = "800";
            SystemSettings sysSettings = FileIO.GetInstance().SysSettings.Clone();
            DataConvModel dataConv = new DataConvModel(WorkingSampInfo.Clone(), sysSettings);
            string filePath;
            // HasEditMark checks LabelDefFile rather than the parameter; when this is called from
            // the LabelDefFile setter, the two are the same value. A marked definition is loaded
            // by full path from the map's folder, and an unmarked one is passed by name only.
            if (HasEditMark())
            {
                filePath = string.Format(@"{0}\{1}", FileIO.GetInstance().GetSampInfoFolder(WorkingSampInfo), labelDefName);
            }
            else
            {
                filePath = labelDefName;
            }
            LabelDefine[] defs = dataConv.LoadLabelDefine(filePath, sysSettings.LocaleString, WorkingSampInfo);

            if (defs != null)
            {
                foreach (var def in defs)
                {
                    if (def.ConvId >= RTYPE_RANGE_FROM && def.ConvId <= RTYPE_RANGE_TO)
                    {
                        RefrigerantType = def.ConvId.ToString();
                        return;
                    }
                }
            }
        }

        #region Protocol変更通知プロパティ
        private string _Protocol;

        public string Protocol
        {
            get
            { return _Protocol; }
            set
            {
                if (_Protocol == value)
                    return;
                _Protocol = value;
                RaisePropertyChanged("Protocol");
                RaisePropertyChanged("Detected");
                RaisePropertyChanged("CanSave");
            }
        }
        #endregion

        #region UnitNum変更通知プロパティ
        private string _UnitNum;

        public string UnitNum
        {
            get
            { return _UnitNum; }
            set
            { 
                if (_UnitNum == value)
                    return;
                _UnitNum = value;
                RaisePropertyChanged("UnitNum");
            }
        }
        #endregion
        #region ComPort変更通知プロパティ
        private string _ComPort;

        public string ComPort
        {
            get
            { return _ComPort; }
            set
            { 
                if (_ComPort == value)
                    return;
                _ComPort = value;
                RaisePropertyChanged("ComPort");
            }
        }
        #endregion
        #region CloseCommand

        private ViewModelCommand _CloseCommand;

        public ViewModelCommand CloseCommand
        {
            get
            {
                // The command is created on first access and the same instance is reused
                // afterwards.
                if (_CloseCommand == null)
                    _CloseCommand = new ViewModelCommand(Close);
                return _CloseCommand;
            }
        }
        public void Close()
        {
            // The close request goes out as a Livet WindowActionMessage with the key "Close". The
            // window closes only if the view handles that key.
            Messenger.Raise(new WindowActionMessage("Close"));
        }
        #endregion

        #region Detect/AutoDetect
        /// <summary>
        /// Uses AUTO_DETECT_CMD unless a known protocol letter is given, in which case the letter
        /// is sent five times, so "M" sends "MMMMM". Any other letter keeps the default command.
        /// </summary>
        public bool Detect(string protocol="", bool verify=false)
        {
            // 信号方式検出コマンド
            string cmd = CommModelBase.AUTO_DETECT_CMD;

            if (!string.IsNullOrEmpty(protocol))    // ユーザーが信号方式を問い合わせた時のチェック
            {
                if (protocol == "@")
                    cmd = "@@@@@";
                else if (protocol == "M")
                    cmd = "MMMMM";
                else if (protocol == "S")
                    cmd = "SSSSS";
                else if (protocol == "I")                       // コマンド類似誤検出検知用 
                    cmd = "IIIII";
            }

            // Sampling is stopped and the map is handed to DataProcModel before the port is
            // opened. SetSampInfo is tried up to three times, 300 ms apart, and a third failure is
            // not reported.
            dataProc.StopSampling(true);

            // サンプリング情報移動
            WorkingSampInfo.CustomerInfo = WorkingCustInfo;
            // サンプリング情報の保存
            for (int i = 0; i < 3; i++)
            {
                if (dataProc.SetSampInfo(WorkingSampInfo))
                    break;
                System.Threading.Thread.Sleep(300);
            }

            // Any reply other than "OK" from SetComPort ends detection with false.
            if (dataProc.SetComPort(null, EnableBTSC) != "OK")
            {
                return false;
            }

            // 信号方式検出
            string result = dataProc.AutoDetect(cmd);

            // "NG" and "?" are treated as failure replies, and any other reply is taken as the
            // detected protocol.
            if (!result.Equals("NG") && !result.Equals("?"))
            {
                // サンプリング情報取得（ラベル定義ファイルのセットは after_connect で行っている）
                if (dataProc.GetSampInfo())
                {
                    // In verify mode nothing on the dialog changes. The result is true only when
                    // the reply equals the requested protocol and the fetched data passes Verify.
                    // If GetSampInfo fails after a valid reply, Detect still returns true without
                    // updating any field.
                    if (verify)
                    {
                        // 管理用クエリーのベリファイ結果を返す
                        if (protocol.Equals(result) && WorkingSampInfo.Verify(dataProc.WorkingSampInfo))
                            return true;
                        else
                            return false;
                    }

                    // システム情報をセット
                    WorkingSampInfo = dataProc.WorkingSampInfo.Clone();
                    Protocol = result;
                    UnitNum = (WorkingSampInfo.IndoorUnitNum + WorkingSampInfo.BoostUnitNum).ToString();

                    // An empty MapName gets the current time stamp split after its eighth
                    // character with a hyphen, so a 14-character stamp becomes 8 characters, a
                    // hyphen and the remaining 6. An empty SysName then copies MapName.
                    string mapCreatedDate = FileIO.SafeDateTimeToTimeStampString(DateTime.Now, false);
                    if (string.IsNullOrEmpty(MapName))
                        MapName = mapCreatedDate.Substring(0, 8) + "-" + mapCreatedDate.Substring(8);
                    if (string.IsNullOrEmpty(SysName))
                        SysName = MapName;
                }
                return true;
            }
            return false;
        }

        #endregion

        #region Save
        /// <summary>
        /// Returns null when there is no MapName. With saveToFile false, a new SamplingInfo is
        /// built with only the screen fields, for IsChanged-style comparison. With saveToFile true,
        /// Save starts from a clone of WorkingSampInfo so that fields not shown on screen are kept.
        /// </summary>
        public SamplingInfo Save(bool saveToFile=true, bool initLabel=false)
        {
            if (string.IsNullOrEmpty(MapName))
                return null;

            SamplingInfo sampInfo;
            if (!saveToFile)
                sampInfo = new SamplingInfo("");
            else
                sampInfo = WorkingSampInfo.Clone();

            sampInfo.CustomerInfo = WorkingCustInfo;
            sampInfo.MapName = MapName;
            sampInfo.SystemName = SysName;
            sampInfo.OutdoorUnitModel = Model;
            sampInfo.LabelDefineName = LabelDefFile;
            // A leading *, + or - is removed from the stored name, so "*ABC" is saved as "ABC".
            // The check uses LabelDefFile's display name, but the stripping applies to the
            // selected key.
            if (HasEditMark())
            {
                // 編集モードを解除して保存
                sampInfo.LabelDefineName = Regex.Replace(sampInfo.LabelDefineName, @"^[*+-]", "");
            }

            // Nothing is written, and no label file is touched, when the customer Id is empty.
            if (saveToFile && !string.IsNullOrEmpty(sampInfo.CustomerInfo.Id))
            {
                // initLabel deletes the map's own .ldd copy of the chosen definition. The path is
                // built before the imported label name is cleared, so "Imported_DataLabel.ldd" is
                // the file removed. Any exception from the delete is swallowed so that the save
                // continues.
                if (initLabel)
                {
                    string delFilePath = string.Format(@"{0}\{1}.ldd", FileIO.GetInstance().GetSampInfoFolder(sampInfo), sampInfo.LabelDefineName);
                    try
                    {
                        if (sampInfo.LabelDefineName == "Imported_DataLabel")
                        {
                            sampInfo.LabelDefineName = "";
                            sampInfo.OldDchecker = false;
                        }
                        if (File.Exists(delFilePath))
                            File.Delete(delFilePath);
                    }
                    catch (Exception)
                    {
                    }
                }

                // Written before the label copy below, as a new map gets its key here. On success
                // WorkingSampInfo is the returned object itself, not a copy, so later changes to
                // the return value also change it.
                if (FileIO.GetInstance().WriteSampInfo(sampInfo, ""))
                {
                    WorkingSampInfo = sampInfo;
                    ProcResult = Result.OK;
                }

                // 冷媒リモート設定処理
                SystemSettings sysSettings = FileIO.GetInstance().SysSettings.Clone();
                // If the write above failed, WorkingSampInfo is still the previous map, and the
                // definition is loaded against it.
                DataConvModel dataConv = new DataConvModel(WorkingSampInfo.Clone(), sysSettings);

                string srcFilePath;
                // This uses the same path choice as SetupRefrigerantType. The name has already
                // lost its mark, so a marked definition is read from the map's folder under the
                // plain name.
                if (HasEditMark())
                {
                    srcFilePath = string.Format(@"{0}\{1}", FileIO.GetInstance().GetSampInfoFolder(sampInfo), sampInfo.LabelDefineName);
                }
                else
                {
                    srcFilePath = sampInfo.LabelDefineName;
                }
                LabelDefine[] defs = dataConv.LoadLabelDefine(srcFilePath, sysSettings.LocaleString, WorkingSampInfo);

                List<LabelDefine> defList = new List<LabelDefine>();
                if (defs != null)
                    defList.AddRange(defs);
                // A definition that loads no entries gets no refrigerant entry, whatever
                // RefrigerantType is.
                if (defList.Count > 0)
                {
                    bool hit = false;
                    bool modified = false;
                    for (int i = 0; i < defList.Count; i++)
                    {
                        // Only the first entry in the 800–803 range is considered. It is
                        // overwritten with the selected type when the two differ.
                        if (defList[i].ConvId >= RTYPE_RANGE_FROM && defList[i].ConvId <= RTYPE_RANGE_TO)
                        {
                            if (RefrigerantType != defList[i].ConvId.ToString())
                            {
                                int.TryParse(RefrigerantType, out defList[i].ConvId);
                                modified = true;
                            }
                            hit = true;
                            break;
                        }
                    }
                    // When no entry exists and a real type is chosen, a new entry is inserted at
                    // the front; for example, choosing "802" adds ConvId 802 at index 0. Choosing
                    // "800" adds nothing.
                    if (!hit && RefrigerantType != "800")
                    {
                        LabelDefine labeldef = new LabelDefine("");
                        int.TryParse(RefrigerantType, out labeldef.ConvId);
                        defList.Insert(0, labeldef);
                        defs = defList.ToArray();
                        modified = true;
                    }
                    // The definition is written back, as the map's own .ldd in its folder, only
                    // when an entry was changed or added.
                    if (modified)
                        dataConv.SerializeLabelDefine(sampInfo.LabelDefineName + ".ldd", defs, true, FileIO.GetInstance().GetSampInfoFolder(sampInfo));
                }
            }

            // return は保存したものをそのまま返す
            return sampInfo;
        }

        /// <summary>
        /// Looks up the display name of the selected key and reports whether it starts with *, + or
        /// -. For example, a display name of "*Custom" gives true, and an empty selection gives
        /// false.
        /// </summary>
        public bool HasEditMark()
        {
            if (string.IsNullOrEmpty(LabelDefFile))
                return false;
            string labelDefName = getLabelDefineName(LabelDefFile);
            string fixedLabelDefName = Regex.Replace(labelDefName, @"^[*+-]", "");
            return labelDefName.Length == fixedLabelDefName.Length ? false : true;
        }
        #endregion

        /// <summary>
        /// Returns false when no map is loaded or no label is selected. Otherwise it compares map
        /// name, system name and model. It compares the label selection only when the map already
        /// has a label name, ignoring case to match the upper-casing in SetupLabelDefCombo.
        /// RefrigerantType and ComPort are not compared.
        /// </summary>
        public bool IsChanged()
        {
            // システムアップ記録の場合
            if (WorkingSampInfo == null)
                return false;

            if (string.IsNullOrEmpty(LabelDefFile))
                return false;

            if (!WorkingSampInfo.MapName.Equals(MapName) ||
                !WorkingSampInfo.SystemName.Equals(SysName) ||
                !WorkingSampInfo.OutdoorUnitModel.Equals(Model) ||
                (!string.IsNullOrEmpty(WorkingSampInfo.LabelDefineName) && !WorkingSampInfo.LabelDefineName.Equals(LabelDefFile, StringComparison.OrdinalIgnoreCase))
               )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Nothing is released here; the shared DataProcModel instance is left as it is.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }
    }
}
