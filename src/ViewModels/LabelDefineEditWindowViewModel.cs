/*
 * Edits an ordered list of label definitions and shows it in a grid. ShowTable loads the
 * definitions from the database when WorkingIdent is set, and otherwise from a .ldd or text file.
 * It keeps them in WorkingLabelDefines and builds a string-typed DataTable from that list, hiding
 * a leading "#2" header and adding a blank trailing row. Before each edit (add, remove, update), a
 * cloned snapshot goes onto an undo stack; edits then renumber the entries and raise
 * NeedSaveLabelDefine. SaveLabelDefine writes the list back with a "#" timestamp header.
 * Initialize must run before names can be localized: the language check boxes and ResetDataName
 * replace grid names from LabelNamesDB, and CheckAllLines, the CSV popup lists and the colour-slot
 * tables share one popup collection and the same list.
 */
using Dchecker.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Data;
using Dchecker.Views;
using System.Windows;

namespace Dchecker.ViewModels
{
    /// <summary>
    /// WorkingLabelDefines is what gets saved, while DataTable is only a view built from it.
    /// ShowTable(false) rebuilds the view from the current list without reading the source again.
    /// </summary>
    public class LabelDefineEditWindowViewModel : Views.LabelEditor.LabelDefineAbstViewModel
    {
        /// <summary>
        /// The values, not the field names, are the DataTable column names: for example, _LabelStr
        /// names the column "_DataName". ShowTable writes each row through these constants, and
        /// ResetDataName reads _LabelID and writes _LabelStr.
        /// </summary>
        public const string _Index = "_Index";
        public const string _Enable = "_Enable";
        public const string _DataID = "_DataID";
        public const string _Offset = "_Offset";
        public const string _Bytes = "_Bytes";
        public const string _ConvID = "_ConvID";
        public const string _FormatStr = "_Format";
        public const string _DataKind = "_DataKind";
        public const string _IsDisplay = "_DispEnable";
        public const string _LabelStr = "_DataName";
        public const string _IsDispGraph = "_GraphEnable";
        public const string _YAxis = "_Y_Axis";
        public const string _IndoorUnitAdr = "_RoomAdr";
        public const string _BitPos = "_RefBit";
        public const string _Group = "_GroupNo";
        public const string _DataType = "_ConvType";
        public const string _MobFld1 = "_MobFld1";
        public const string _DiagType = "_DiagType";
        public const string _LabelID = "_LabelID";

        /// <summary>
        /// When a text file is read, these prefixes are matched ignoring case. ShowTable's label
        /// handling and CheckAllLines compare the whole DataId with ordinal Equals, so "#for" is
        /// treated as a loop marker only by the file reader.
        /// </summary>
        private const string LOOP_START = "#FOR";
        private const string LOOP_END = "#END";

        /// <summary>
        /// One entry per grid column, in grid order. ShowTable adds one string column per entry.
        /// The last entry carries the label id that ResetDataName uses to look up the localized
        /// name.
        /// </summary>
        public DataGridColumnDefine[] ColumnDefs = new DataGridColumnDefine[]
        {
            new DataGridColumnDefine(_Index, "Text", 40, false, true, false, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine(_Enable, "CheckBox", 30, false, true, false, 0, HorizontalAlignment.Center, ""),
            new DataGridColumnDefine(_DataID, "Text", 50, false, true, false, 0, HorizontalAlignment.Center, "DataID"),
            new DataGridColumnDefine(_Offset, "Text", 45, false, false, false, 0, HorizontalAlignment.Center, "Offset"),
            new DataGridColumnDefine(_Bytes, "Text", 40, false, false, false, 0, HorizontalAlignment.Center, "Bytes"),
            new DataGridColumnDefine(_ConvID, "Text", 50, false, true, false, 0, HorizontalAlignment.Center, "ConvID"),
            new DataGridColumnDefine(_FormatStr, "Text", 70, true, true, false, 0, HorizontalAlignment.Left, "Format"),
            new DataGridColumnDefine(_IsDisplay, "CheckBox", 40, false, true, false, 0, HorizontalAlignment.Center, "Disp."),
            new DataGridColumnDefine(_LabelStr, "Text", -1, true, true, false, 0, HorizontalAlignment.Left, "Data name"),
            new DataGridColumnDefine(_IsDispGraph, "Text", 45, false, true, false, 0, HorizontalAlignment.Center, "Graph."),
            new DataGridColumnDefine(_DataKind, "Text", 30, false, true, false, 0, HorizontalAlignment.Center, "A/D"),
            new DataGridColumnDefine(_YAxis, "Text", 45, false, true, false, 0, HorizontalAlignment.Center, "YAxis"),
            new DataGridColumnDefine(_IndoorUnitAdr, "Text", 50, false, true, false, 0, HorizontalAlignment.Center, "U-Adr."),
            new DataGridColumnDefine(_BitPos, "Text", 30, false, true, false, 0, HorizontalAlignment.Center, "Bit"),
            new DataGridColumnDefine(_Group, "Text", 50, false, true, false, 0, HorizontalAlignment.Center, "Group"),
            new DataGridColumnDefine(_DataType, "Text", 45, false, true, false, 0, HorizontalAlignment.Center, "Type"),
            new DataGridColumnDefine(_MobFld1, "Text", 45, false, true, false, 0, HorizontalAlignment.Center, "App"),
            new DataGridColumnDefine(_DiagType, "Text", 45, false, true, false, 0, HorizontalAlignment.Center, "Diag"),
            new DataGridColumnDefine(_LabelID, "Text", 0, false, true, false, 0, HorizontalAlignment.Left, "")
        };

        /// <summary>
        /// Rows are matched by LabelDefine.Index, not by position, in RemoveLabelDefine and
        /// UpdateLabelDefine. After ShowTable or RenumberingLabelDefines the list ends with an
        /// entry whose DataId is empty. SaveLabelDefine removes that entry before writing.
        /// </summary>
        public List<LabelDefine> WorkingLabelDefines = new List<LabelDefine>();
        /// <summary>
        /// Compared with "@", "I", "M" and "S" in CheckAllLines to choose the allowed DataID set
        /// and the indoor-unit-address rule. Any other value skips both checks.
        /// </summary>
        public string WorkingProtocol { get; set; }
        /// <summary>
        /// Used with WorkingFullSimple to find the locale for the .ldd fallback load. Initialize
        /// also compares it with the AuFull region to force the English names on.
        /// </summary>
        public string WorkingRegion { get; set; }
        public string WorkingLabelDefineName { get; set; }
        /// <summary>
        /// Both save paths require this to be non-empty, including database saves. A file save
        /// derives the name and folder from it.
        /// </summary>
        public string WorkingFilePath { get; set; }
        public string WorkingFullSimple { get; set; }
        /// <summary>
        /// A non-empty value makes the editor database-backed. It enables Initialize, the database
        /// load and save, and the "??? name ???" marking in ShowTable.
        /// </summary>
        public string WorkingIdent { get; set; }


        /// <summary>
        /// Each entry holds Clone() of every line at the moment of a push, not the live objects.
        /// The stack has no size limit.
        /// </summary>
        public Stack<List<LabelDefine>> LabelDefinesStack = new Stack<List<LabelDefine>>();
        /// <summary>
        /// Refills the existing list in place, so every holder of WorkingLabelDefines sees the
        /// restored lines. The popped clones become the live objects. It neither rebuilds the grid
        /// nor changes NeedSaveLabelDefine. It does nothing when the stack is empty.
        /// </summary>
        public void UnDo()
        {
            if (LabelDefinesStack.Count > 0)
            {
                    List<LabelDefine> list = LabelDefinesStack.Pop();
                    WorkingLabelDefines.Clear();
                    WorkingLabelDefines.AddRange(list);
                    RaisePropertyChanged("UnDoCount");
            }
        }

        /// <summary>
        /// Called at the start of AddLabelDefine and RemoveLabelDefine, and of UpdateLabelDefine
        /// unless doPush is false. Cloning keeps later MemberCopy and Index changes out of the
        /// snapshot.
        /// </summary>
        public void PushUnDoStack()
        {
            List<LabelDefine> list = new List<LabelDefine>();
            foreach (var ld in WorkingLabelDefines)
            {
                list.Add(ld.Clone());
            }
            LabelDefinesStack.Push(list);
            RaisePropertyChanged("UnDoCount");
        }

        /// <summary>
        /// Raised on every push and pop, so bindings on the undo count stay current.
        /// </summary>
        public int UnDoCount
        {
            get { return LabelDefinesStack.Count; }
        }

        public LabelDefineEditWindowViewModel() { }

        /// <summary>
        /// Master row from LabelDefineNamesDB. Initialize reads the first row's columns named after
        /// LocaleIdent members, and the value "1" marks a language as available.
        /// </summary>
        public DataTable WorkingLabelMaster;

        private bool _needSaveLabelDefine = false;
        /// <summary>
        /// Set to true by RenumberingLabelDefines and UpdateLabelDefine, and back to false by a
        /// completed save. SaveLabelDefine does nothing while it is false.
        /// </summary>
        public bool NeedSaveLabelDefine
        {
            get { return _needSaveLabelDefine; }
            set
            {
                _needSaveLabelDefine = value;
                RaisePropertyChanged("NeedSaveLabelDefine");
            }
        }

        /// <summary> リスト選択時の言語制御 </summary>
        private LocaleIdent _selectedLocaleIdent;

        /// <summary>
        /// Starts true, so ResetDataName only records the chosen locale. Only Initialize with a
        /// non-empty WorkingIdent clears it, so a file-backed editor never replaces names from
        /// LabelNamesDB.
        /// </summary>
        private bool _disableResetDataName = true;

        #region 表示用システムDataTable
        private DataTable _dataTable;
        /// <summary>
        /// The setter does not raise PropertyChanged. ShowTable raises it itself after assigning
        /// the new table.
        /// </summary>
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                if (_dataTable == value) return;
                _dataTable = value;
            }
        }
        #endregion

        /// <summary>
        /// Slot i holds i while graph index i is in use and -1 while free. The 16 "A" slots and 6
        /// "D" slots match the 0-15 and 0-5 ranges that CheckAllLines accepts.
        /// </summary>
        private int[] _usedColorTableA = new int[16] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
        private int[] _usedColorTableD = new int[6] { -1, -1, -1, -1, -1, -1 };

        #region PopupList
        /// <summary>
        /// Resolved against the process's current directory, not the executable's folder; see
        /// loadCsvList.
        /// </summary>
        private const string popupListsFolder = "PopupLists";
        /// <summary>
        /// Each list is loaded on the first call of its Set method and then cached. A missing file
        /// yields an empty, non-null list, so the file is not looked for again.
        /// </summary>
        private List<PopupItem> _dataIdList;
        private List<PopupItem> _offsetList;
        private List<PopupItem> _bytesList;
        private List<PopupItem> _convIdList;
        private List<PopupItem> _formatList;
        private List<PopupItem> _dispList;
        private List<PopupItem> _graphList;
        private List<PopupItem> _adList;
        private List<PopupItem> _yAxisList;
        private List<PopupItem> _uAdrList;
        private List<PopupItem> _bitList;
        private List<PopupItem> _groupList;
        private List<PopupItem> _typeList;
        private List<PopupItem> _appList;
        private List<PopupItem> _diagList;
        /// <summary>
        /// Every popup list and the CheckAllLines messages share this one collection, so each Set
        /// call or check replaces what the popup showed before.
        /// </summary>
        public CollectionViewSource ViewSource = new CollectionViewSource();
        private ObservableCollectionEx<PopupItem> _popupItems = new ObservableCollectionEx<PopupItem>();
        /// <summary>
        /// Cleared by ShowTable and ResetDataName, so the next SetDataNameList call reloads names
        /// for the locale selected at that time.
        /// </summary>
        private List<PopupItem> _dataNameList = new List<PopupItem>();

        #region PopupLists public members
        /// <summary>
        /// Returns -1 for an empty popup, otherwise the longest Value; for example, the values
        /// "0x10" and "P" give 4.
        /// </summary>
        public int PopupItemMaxLength()
        {
            if (_popupItems.Count == 0)
            {
                return -1;
            }

            int maxLen = 0;

            foreach (var pi in _popupItems)
            {
                if (maxLen < pi.Value.Length)
                {
                    maxLen = pi.Value.Length;
                }
            }

            return maxLen;
        }

        /// <summary>
        /// Same as PopupItemMaxLength but over Comment: -1 when empty, otherwise the longest
        /// comment length.
        /// </summary>
        public int PopupCommentMaxLength()
        {
            if (_popupItems.Count == 0)
            {
                return -1;
            }
            int maxLen = 0;

            foreach (var pi in _popupItems)
            {
                if (maxLen < pi.Comment.Length)
                {
                    maxLen = pi.Comment.Length;
                }
            }
            return maxLen;
        }
        #endregion

        #region PopupLists set functions
        /// <summary>
        /// Every Set*List method follows this pattern: load PopupLists\&lt;name&gt;.csv once (here
        /// DataID.csv), clear the shared collection, copy the cached items in, and bind ViewSource.
        /// If the list is empty, the popup is left cleared and is not rebound.
        /// </summary>
        public void SetDataIdList()
        {
            if (_dataIdList == null)
            {
                _dataIdList = loadCsvList("DataID");
            }
            _popupItems.Clear();
            if (_dataIdList != null && _dataIdList.Count > 0)
            {
                foreach (PopupItem pi in _dataIdList)
                {
                    _popupItems.Add(pi);
                }
                ViewSource.Source = _popupItems;
            }
        }
        public void SetOffsetList()
        {
            if (_offsetList == null)
            {
                _offsetList = loadCsvList("Offset");
            }
            _popupItems.Clear();
            if (_offsetList != null && _offsetList.Count > 0)
            {
                foreach (PopupItem pi in _offsetList)
                {
                    _popupItems.Add(pi);
                }
                ViewSource.Source = _popupItems;
            }
        }
        public void SetBytesList()
        {
            if (_bytesList == null)
            {
                _bytesList = loadCsvList("Bytes");
            }
            _popupItems.Clear();
            if (_bytesList != null && _bytesList.Count > 0)
            {
                foreach (PopupItem pi in _bytesList)
                {
                    _popupItems.Add(pi);
                }
                ViewSource.Source = _popupItems;
            }

        }
        public void SetConvIdList()
        {
            if (_convIdList == null)
            {
                _convIdList = loadCsvList("ConvID");
            }
            _popupItems.Clear();
            if (_convIdList != null && _convIdList.Count > 0)
            {
                foreach (PopupItem pi in _convIdList)
                {
                    _popupItems.Add(pi);
                }
                ViewSource.Source = _popupItems;
            }

        }
        public void SetFormatList()
        {
            if (_formatList == null)
            {
                _formatList = loadCsvList("Format");
            }
            _popupItems.Clear();
            if (_formatList != null && _formatList.Count > 0)
            {
                foreach (PopupItem pi in _formatList)
                {
                    _popupItems.Add(pi);
                }
                ViewSource.Source = _popupItems;
            }
        }
        public void SetDispList()
        {
            if (_dispList == null)
            {
                _dispList = loadCsvList("Disp");
            }
            _popupItems.Clear();
            if (_dispList != null && _dispList.Count > 0)
            {
                foreach (PopupItem pi in _dispList)
                {
                    _popupItems.Add(pi);
                }
                ViewSource.Source = _popupItems;
            }
        }
        public void SetGraphList()
        {
            if (_graphList == null)
            {
                _graphList = loadCsvList("Graph");
            }
            _popupItems.Clear();
            if (_graphList != null && _graphList.Count > 0)
            {
                foreach (PopupItem pi in _graphList)
                {
                    _popupItems.Add(pi);
                }
                ViewSource.Source = _popupItems;
            }
        }
        public void SetADList()
        {
            if (_adList == null)
            {
                _adList = loadCsvList("AD");
            }
            _popupItems.Clear();
            if (_adList != null && _adList.Count > 0)
            {
                foreach (PopupItem pi in _adList)
                {
                    _popupItems.Add(pi);
                }
                ViewSource.Source = _popupItems;
            }
        }
        public void SetYAxisList()
        {
            if (_yAxisList == null)
            {
                _yAxisList = loadCsvList("YAxis");
            }
            _popupItems.Clear();
            if (_yAxisList != null && _yAxisList.Count > 0)
            {
                foreach (PopupItem pi in _yAxisList)
                {
                    _popupItems.Add(pi);
                }
                ViewSource.Source = _popupItems;
            }
        }
        public void SetUAdrList()
        {
            if (_uAdrList == null)
            {
                _uAdrList = loadCsvList("UAdr");
            }
            _popupItems.Clear();
            if (_uAdrList != null && _uAdrList.Count > 0)
            {
                foreach (PopupItem pi in _uAdrList)
                {
                    _popupItems.Add(pi);
                }
                ViewSource.Source = _popupItems;
            }
        }
        public void SetBitList()
        {
            if (_bitList == null)
            {
                _bitList = loadCsvList("Bit");
            }
            _popupItems.Clear();
            if (_bitList != null && _bitList.Count > 0)
            {
                foreach (PopupItem pi in _bitList)
                {
                    _popupItems.Add(pi);
                }
                ViewSource.Source = _popupItems;
            }
        }
        public void SetGroupList()
        {
            if (_groupList == null)
            {
                _groupList = loadCsvList("Group");
            }
            _popupItems.Clear();
            if (_groupList != null && _groupList.Count > 0)
            {
                foreach (PopupItem pi in _groupList)
                {
                    _popupItems.Add(pi);
                }
                ViewSource.Source = _popupItems;
            }
        }
        public void SetTypeList()
        {
            if (_typeList == null)
            {
                _typeList = loadCsvList("Type");
            }
            _popupItems.Clear();
            if (_typeList != null && _typeList.Count > 0)
            {
                foreach (PopupItem pi in _typeList)
                {
                    _popupItems.Add(pi);
                }
                ViewSource.Source = _popupItems;
            }
        }
        public void SetAppList()
        {
            if (_appList == null)
            {
                _appList = loadCsvList("App");
            }
            _popupItems.Clear();
            if (_appList != null && _appList.Count > 0)
            {
                foreach (PopupItem pi in _appList)
                {
                    _popupItems.Add(pi);
                }
                ViewSource.Source = _popupItems;
            }
        }
        public void SetDiagList()
        {
            if (_diagList == null)
            {
                _diagList = loadCsvList("Diag");
            }
            _popupItems.Clear();
            if (_diagList != null && _diagList.Count > 0)
            {
                foreach (PopupItem pi in _diagList)
                {
                    _popupItems.Add(pi);
                }
                ViewSource.Source = _popupItems;
            }
        }
        /// <summary>
        /// Each item's Value is the data name and its Comment is the name id, for the locale
        /// selected when the cache was filled. The dictionary is keyed by name, so each name
        /// appears once even if two ids share it.
        /// </summary>
        public void SetDataNameList()
        {
            _popupItems.Clear();
            if (_dataNameList.Count == 0)
            {
                LabelNamesDB lndb = new LabelNamesDB();
                Dictionary<string, int> dn = lndb.SelectStringKeyByLocaleID(_selectedLocaleIdent);
                foreach(string item in dn.Keys)
                {
                    PopupItem pi = new PopupItem(item, dn[item].ToString());
                    _dataNameList.Add(pi);
                }
            }
            if (_dataNameList != null && _dataNameList.Count > 0)
            {
                foreach(PopupItem pi in _dataNameList)
                {
                    _popupItems.Add(pi);
                }
                ViewSource.Source = _popupItems;
            }
        }
        #endregion
        #endregion

        #region LabelEditAll 言語対応
        #region EN
        /// <summary>
        /// Setting true selects English and refreshes the grid names; the locale is only stored
        /// while _disableResetDataName is true. Setting false changes nothing else, so whichever
        /// box was last set to true decides the locale. The early return keeps a repeated true from
        /// reloading the names. Every *IsChecked property below works the same way for its locale.
        /// </summary>
        private bool _enIsChecked;
        public bool EnIsChecked
        {
            get { return _enIsChecked; }
            set
            {
                if (_enIsChecked == value) return;
                _enIsChecked = value;
                RaisePropertyChanged("EnIsChecked");
                if (value)
                {
                    ResetDataName(LocaleIdent.En);
                }
            }
        }

        /// <summary>
        /// Only reports whether the language is available. Initialize sets it from the master row,
        /// and it is independent of the matching IsChecked property. The other *Enabled properties
        /// work the same way.
        /// </summary>
        private bool _enEnabled;
        public bool EnEnabled
        {
            get { return _enEnabled; }
            set
            {
                if (_enEnabled == value) return;
                _enEnabled = value;
                RaisePropertyChanged("EnEnabled");
            }
        }
        #endregion

        #region ENS
        private bool _enShortIsChecked;
        public bool EnShortIsChecked
        {
            get { return _enShortIsChecked; }
            set
            {
                if (_enShortIsChecked == value) return;
                _enShortIsChecked = value;
                RaisePropertyChanged("EnShortIsChecked");
                if (value)
                {
                    ResetDataName(LocaleIdent.EnShort);
                }
            }
        }

        private bool _enShortEnabled;
        public bool EnShortEnabled
        {
            get { return _enShortEnabled; }
            set
            {
                if (_enShortEnabled == value) return;
                _enShortEnabled = value;
                RaisePropertyChanged("EnShortEnabled");
            }
        }
        #endregion

        #region DE
        private bool _deIsChecked;
        public bool DeIsChecked
        {
            get { return _deIsChecked; }
            set
            {
                if (_deIsChecked == value) return;
                _deIsChecked = value;
                RaisePropertyChanged("DeIsChecked");
                if (value)
                {
                    ResetDataName(LocaleIdent.De);
                }
            }
        }

        private bool _deEnabled;
        public bool DeEnabled
        {
            get { return _deEnabled; }
            set
            {
                if (_deEnabled == value) return;
                _deEnabled = value;
                RaisePropertyChanged("DeEnabled");
            }
        }
        #endregion

        #region FR
        private bool _frIsChecked;
        public bool FrIsChecked
        {
            get { return _frIsChecked; }
            set
            {
                if (_frIsChecked == value) return;
                _frIsChecked = value;
                RaisePropertyChanged("FrIsChecked");
                if (value)
                {
                    ResetDataName(LocaleIdent.Fr);
                }
            }
        }

        private bool _frEnabled;
        public bool FrEnabled
        {
            get { return _frEnabled; }
            set
            {
                if (_frEnabled == value) return;
                _frEnabled = value;
                RaisePropertyChanged("FrEnabled");
            }
        }
        #endregion

        #region ES
        private bool _esIsChecked;
        public bool EsIsChecked
        {
            get { return _esIsChecked; }
            set
            {
                if (_esIsChecked == value) return;
                _esIsChecked = value;
                RaisePropertyChanged("EsIsChecked");
                if (value)
                {
                    ResetDataName(LocaleIdent.Es);
                }
            }
        }

        private bool _esEnabled;
        public bool EsEnabled
        {
            get { return _esEnabled; }
            set
            {
                if (_esEnabled == value) return;
                _esEnabled = value;
                RaisePropertyChanged("EsEnabled");
            }
        }
        #endregion

        #region IT
        private bool _itIsChecked;
        public bool ItIsChecked
        {
            get { return _itIsChecked; }
            set
            {
                if (_itIsChecked == value) return;
                _itIsChecked = value;
                RaisePropertyChanged("ItIsChecked");
                if (value)
                {
                    ResetDataName(LocaleIdent.It);
                }
            }
        }

        private bool _itEnabled;
        public bool ItEnabled
        {
            get { return _itEnabled; }
            set
            {
                if (_itEnabled == value) return;
                _itEnabled = value;
                RaisePropertyChanged("ItEnabled");
            }
        }
        #endregion 

        #region JAF
        private bool _jaIsChecked;
        public bool JaIsChecked
        {
            get { return _jaIsChecked; }
            set
            {
                if (_jaIsChecked == value) return;
                _jaIsChecked = value;
                RaisePropertyChanged("JaIsChecked");
                if (value)
                {
                    ResetDataName(LocaleIdent.Ja);
                }
            }
        }

        private bool _jaEnabled;
        public bool JaEnabled
        {
            get { return _jaEnabled; }
            set
            {
                if (_jaEnabled == value) return;
                _jaEnabled = value;
                RaisePropertyChanged("JaEnabled");
            }
        }
        #endregion

        #region JAS
        private bool _jaShortIsChecked;
        public bool JaShortIsChecked
        {
            get { return _jaShortIsChecked; }
            set
            {
                if (_jaShortIsChecked == value) return;
                _jaShortIsChecked = value;
                RaisePropertyChanged("JaShortIsChecked");
                if (value)
                {
                    ResetDataName(LocaleIdent.JaShort);
                }
            }
        }

        private bool _jaShortEnabled;
        public bool JaShortEnabled
        {
            get { return _jaShortEnabled; }
            set
            {
                if (_jaShortEnabled == value) return;
                _jaShortEnabled = value;
                RaisePropertyChanged("JaShortEnabled");
            }
        }
        #endregion

        #region ZH
        private bool _zhIsChecked;
        public bool ZhIsChecked
        {
            get { return _zhIsChecked; }
            set
            {
                if (_zhIsChecked == value) return;
                _zhIsChecked = value;
                RaisePropertyChanged("ZhIsChecked");
                if (value)
                {
                    ResetDataName(LocaleIdent.Zh);
                }
            }
        }

        private bool _zhEnabled;
        public bool ZhEnabled
        {
            get { return _zhEnabled; }
            set
            {
                if (_zhEnabled == value) return;
                _zhEnabled = value;
                RaisePropertyChanged("ZhEnabled");
            }
        }
        #endregion

        #region ZHS
        private bool _zhShortIsChecked;
        public bool ZhShortIsChecked
        {
            get { return _zhShortIsChecked; }
            set
            {
                if (_zhShortIsChecked == value) return;
                _zhShortIsChecked = value;
                RaisePropertyChanged("ZhShortIsChecked");
                if (value)
                {
                    ResetDataName(LocaleIdent.ZhShort);
                }
            }
        }

        private bool _zhShortEnabled;
        public bool ZhShortEnabled
        {
            get { return _zhShortEnabled; }
            set
            {
                if (_zhShortEnabled == value) return;
                _zhShortEnabled = value;
                RaisePropertyChanged("ZhShortEnabled");
            }
        }
        #endregion
        #endregion

        #region Member functions
        /// <summary>
        /// Does nothing without WorkingIdent. Each available language is enabled and then checked,
        /// in the order ZhShort, Zh, JaShort, Ja, It, Es, Fr, De, EnShort, En. Because resetting is
        /// still disabled, each check only records its locale, so the last available language wins:
        /// a master row with Ja and En both "1" ends with En selected.
        /// </summary>
        public void Initialize()
        {
            if (!String.IsNullOrEmpty(WorkingIdent))
            {
                var defineNamesDB = new LabelDefineNamesDB();
                WorkingLabelMaster = defineNamesDB.SelectById(WorkingIdent);
                if (WorkingLabelMaster.Rows.Count > 0)
                {
                    ZhShortEnabled = WorkingLabelMaster.Rows[0][LocaleIdent.ZhShort.ToString("g")].ToString() == "1";
                    if (ZhShortEnabled)
                    {
                        ZhShortIsChecked = true;
                    }
                    ZhEnabled = WorkingLabelMaster.Rows[0][LocaleIdent.Zh.ToString("g")].ToString() == "1";
                    if (ZhEnabled)
                    {
                        ZhIsChecked = true;
                    }
                    JaShortEnabled = WorkingLabelMaster.Rows[0][LocaleIdent.JaShort.ToString("g")].ToString() == "1";
                    if (JaShortEnabled)
                    {
                        JaShortIsChecked = true;
                    }
                    JaEnabled = WorkingLabelMaster.Rows[0][LocaleIdent.Ja.ToString("g")].ToString() == "1";
                    if (JaEnabled)
                    {
                        JaIsChecked = true;
                    }
                    ItEnabled = WorkingLabelMaster.Rows[0][LocaleIdent.It.ToString("g")].ToString() == "1";
                    if (ItEnabled)
                    {
                        ItIsChecked = true;
                    }
                    EsEnabled = WorkingLabelMaster.Rows[0][LocaleIdent.Es.ToString("g")].ToString() == "1";
                    if (EsEnabled)
                    {
                        EsIsChecked = true;
                    }
                    FrEnabled = WorkingLabelMaster.Rows[0][LocaleIdent.Fr.ToString("g")].ToString() == "1";
                    if (FrEnabled)
                    {
                        FrIsChecked = true;
                    }
                    DeEnabled = WorkingLabelMaster.Rows[0][LocaleIdent.De.ToString("g")].ToString() == "1";
                    if (DeEnabled)
                    {
                        DeIsChecked = true;
                    }
                    EnShortEnabled = WorkingLabelMaster.Rows[0][LocaleIdent.EnShort.ToString("g")].ToString() == "1";
                    if (EnShortEnabled)
                    {
                        EnShortIsChecked = true;
                    }
                    EnEnabled = WorkingLabelMaster.Rows[0][LocaleIdent.En.ToString("g")].ToString() == "1";
                    if (EnEnabled)
                    {
                        EnIsChecked = true;
                    }
                    // For the AU region, EnShort and En are enabled and checked whatever the
                    // master row says, which leaves En as the selected locale.
                    if (WorkingRegion == FileIO.GetRegionFromLocaleIdent(LocaleIdent.AuFull, true))
                    {
                        EnShortEnabled = true;
                        if (EnShortEnabled)
                        {
                            EnShortIsChecked = true;
                        }
                        EnEnabled = true;
                        if (EnEnabled)
                        {
                            EnIsChecked = true;
                        }
                    }
                }
                // Resetting is enabled here, even when the master query returned no rows, and the
                // chosen locale is applied once. If ShowTable has not run yet, ResetDataName
                // returns on a null DataTable, and the names are applied by ShowTable's own call
                // at its end.
                _disableResetDataName = false;
                ResetDataName(_selectedLocaleIdent);
            }
        }

        /// <summary>
        /// Disposes the grid table and drops both lists, so any later call that touches
        /// WorkingLabelDefines or the undo stack throws NullReferenceException.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_dataTable != null)
                _dataTable.Dispose();
            WorkingLabelDefines = null;
            LabelDefinesStack = null;
        }

        /// <summary>
        /// With fromFile true, the source is read in this order: the database by WorkingIdent; if
        /// that gives nothing, the file at WorkingFilePath; if that still gives nothing, the .ldd
        /// named after WorkingLabelDefineName. With fromFile false, the grid is rebuilt from the
        /// current list after edits or an undo.
        /// </summary>
        public void ShowTable(bool fromFile = true)
        {
            if (DataTable != null)
            {
                // Clears the rows of the table still bound to the grid. That object is then
                // replaced by the new table built below.
                DataTable.Clear();
            }

            DataTable table = new DataTable();
            int i;
            foreach (DataGridColumnDefine cd in ColumnDefs)
            {
                table.Columns.Add(new DataColumn(cd.Keyword, typeof(string)));
            }
            // Names cached for the popup are dropped together with the old rows.
            _dataNameList.Clear();

            if (fromFile)
            {
                WorkingLabelDefines.Clear();

                List<LabelDefine> ldList = new List<LabelDefine>();
                // The protocol given here is passed to the model that parses each text line below.
                DataConvModel dcm = new DataConvModel(new SamplingInfo("") { Protocol = WorkingProtocol });
                string ldPath = WorkingFilePath;
                if (!String.IsNullOrEmpty(WorkingIdent))
                {
                    var ldDB = new LabelDefineDB();
                    ldList = ldDB.SelectById(WorkingIdent, "");
                }
                if (ldList.Count == 0)
                {
                    bool isLoopArea = false;
                    // Converts the region and full/simple choice to a locale and back to its
                    // string. It is used only by the .ldd fallback load.
                    string loc = FileIO.GetLocStringFromLocaleIdent(FileIO.GetLocaleIdentFromLocString(WorkingRegion, WorkingFullSimple));

                    if (File.Exists(ldPath))
                    {
                        if (ldPath.EndsWith(".ldd"))
                        {
                            // A read failure is swallowed and leaves ldList empty, so the fallback
                            // below still gets its turn.
                            try
                            {
                                ldList.AddRange(DataConvModel.DeserializeLabelDefine(ldPath));
                            }
                            catch (Exception) { }
                        }
                        else
                        {

                            using (StreamReader sr = new StreamReader(ldPath, Encoding.GetEncoding("utf-8")))
                            {
                                // The marker test runs before parsing, so a #FOR line is itself
                                // inside the loop area and gets IndoorUnitAdr -1, while an #END
                                // line leaves the area first and keeps its parsed address. Lines
                                // the parser returns null for are skipped.
                                while (!sr.EndOfStream)
                                {
                                    string strLine = sr.ReadLine();
                                    if (strLine.StartsWith(LOOP_START, StringComparison.OrdinalIgnoreCase))
                                    {
                                        isLoopArea = true;
                                    }
                                    if (strLine.StartsWith(LOOP_END, StringComparison.OrdinalIgnoreCase))
                                    {
                                        isLoopArea = false;
                                    }
                                    LabelDefine ld = dcm.ParseLabelDefineLine(strLine);
                                    if (isLoopArea && ld != null)
                                    {
                                        ld.IndoorUnitAdr = -1;
                                    }
                                    if (ld != null)
                                    {
                                        ldList.Add(ld.Clone());
                                    }
                                }
                            }
                        }
                    }

                    if (ldList.Count == 0)
                    {
                        // Only the existence check uses this path. LoadLabelDefine finds the file
                        // from the label define name and locale string, not from ldPath.
                        ldPath = ldPath.Replace(".txt", ".ldd");
                        if (File.Exists(ldPath))
                        {
                            LabelDefine[] loadLds = dcm.LoadLabelDefine(WorkingLabelDefineName, loc, null);
                            if (loadLds != null)
                            {
                                ldList.AddRange(loadLds);
                            }
                        }
                    }
                }
                if (ldList == null)
                {
                    return;
                }

                for (int j = 0; j < ldList.Count; j++)
                {
                    WorkingLabelDefines.Add(ldList[j]);
                }
            }
            // An empty source still yields one grid row, built from the "???" placeholder.
            if (WorkingLabelDefines.Count == 0)
            {
                WorkingLabelDefines.Add(new LabelDefine("???"));
            }

            // Ensures a trailing entry with an empty DataId. The loop below turns it into an empty
            // grid row when its ConvId is below 800.
            if (WorkingLabelDefines[WorkingLabelDefines.Count - 1].DataId != "")
            {
                WorkingLabelDefines.Add(new LabelDefine(""));
            }

            // Grid numbers start at 1 and are written back into label.Index. The hidden header and
            // blank rows take no number, so removals and updates later match on these values.
            i = 1;
            for (int a = 0; a < WorkingLabelDefines.Count; a++)
            {
                // A first entry whose DataId starts with "#2" is the saved header and gets no row.
                // GetLabelDefine and AddLabelDefine add one to the grid index to account for it.
                if (a == 0 && WorkingLabelDefines[a].DataId.StartsWith("#2"))
                {
                    continue;
                }
                DataRow newRow = table.NewRow();
                LabelDefine label = WorkingLabelDefines[a];
                // A blank entry gets an empty row and keeps whatever Index it had. An empty DataId
                // with ConvId 800 or more is still shown as a full row.
                if (string.IsNullOrEmpty(label.DataId) && label.ConvId < 800) { table.Rows.Add(newRow); continue; }
                label.Index = i++;
                // Padded to width 4, so index 7 shows as "   7".
                newRow[_Index] = label.Index.ToString().PadLeft(4);
                newRow[_Enable] = label.Enabled;
                newRow[_DataID] = label.DataId;
                newRow[_Offset] = label.Offset;
                bool isFixed;
                // A ConvId with a fixed or default width shows that width instead of the stored
                // Bytes; for example, ConvId 165 shows 2 even if Bytes is 1.
                int fixedBytes = GetFixedBytes(label.ConvId, label.Bytes, out isFixed);
                if (fixedBytes > 0)
                {
                    newRow[_Bytes] = fixedBytes;
                }
                else
                {
                    newRow[_Bytes] = label.Bytes;
                }
                newRow[_ConvID] = label.ConvId;
                newRow[_FormatStr] = label.FormatStr;
                newRow[_DataKind] = label.DataKind;
                newRow[_IsDisplay] = label.IsDisplay;
                // In database mode, a line counts as named if it has a LabelId, has ConvId 900 or
                // more, or is a "#" line. Any other line is shown wrapped, so "Temp" becomes "???
                // Temp ???", and an already wrapped name is not wrapped twice. Exact loop markers
                // also lose their name and LabelId in the list itself.
                if (!String.IsNullOrEmpty(WorkingIdent))
                {
                    if (label.LabelId > 0 || label.ConvId >= 900 || label.DataId.StartsWith("#"))
                    {
                        if (LOOP_START.Equals(label.DataId) || LOOP_END.Equals(label.DataId))
                        {
                            label.LabelStr = "";
                            label.LabelId = 0;
                            label.OriginalLabelStr = "";
                        }
                        newRow[_LabelStr] = label.LabelStr;
                    }
                    else
                    {
                        newRow[_LabelStr] = (label.LabelStr.StartsWith("??? ") && label.LabelStr.EndsWith(" ???")) ? label.LabelStr : "??? " + label.LabelStr + " ???";
                    }
                }
                else
                {
                    newRow[_LabelStr] = label.LabelStr;
                }
                newRow[_IsDispGraph] = label.IsDispGraph;
                newRow[_YAxis] = label.YAxis;
                newRow[_IndoorUnitAdr] = label.IndoorUnitAdr;
                newRow[_BitPos] = label.BitPos;
                newRow[_Group] = label.Group;
                newRow[_DataType] = label.DataType;
                newRow[_MobFld1] = label.MobFld1;
                newRow[_DiagType] = label.DiagType;
                newRow[_LabelID] = label.LabelId;

                // A loop marker with offset, bytes and ConvId all 0 shows only its index, enable
                // flag, DataID, name and label id. A #FOR with loop settings keeps its values,
                // which CheckAllLines validates.
                if (label.DataId.StartsWith(LOOP_START) || label.DataId.StartsWith(LOOP_END))
                {
                    if (label.Offset == 0 && label.Bytes == 0 && label.ConvId == 0)
                    {
                        newRow[_Offset] = "";
                        newRow[_Bytes] = "";
                        newRow[_ConvID] = "";
                        newRow[_FormatStr] = "";
                        newRow[_DataKind] = "";
                        newRow[_IsDisplay] = "";
                        newRow[_IsDispGraph] = "";
                        newRow[_YAxis] = "";
                        newRow[_IndoorUnitAdr] = "";
                        newRow[_BitPos] = "";
                        newRow[_Group] = "";
                        newRow[_DataType] = "";
                        newRow[_MobFld1] = "";
                        newRow[_DiagType] = "";
                    }
                }

                // ConvId 800 to 803 rows show fixed placeholder cells whatever their stored fields
                // hold. Only the grid changes; WorkingLabelDefines keeps the original values.
                if (label.ConvId >= 800 && label.ConvId <= 803)
                {
                    newRow[_DataID] = "0x00";
                    newRow[_Offset] = "0";
                    newRow[_Bytes] = "0";
                    newRow[_FormatStr] = "%s";
                    newRow[_DataKind] = "";
                    newRow[_IsDispGraph] = "";
                    newRow[_YAxis] = "-1";
                    newRow[_IndoorUnitAdr] = "-1";
                    newRow[_BitPos] = "-1";
                    newRow[_Group] = "-1";
                    newRow[_DataType] = "-1";
                    newRow[_MobFld1] = "0";
                    newRow[_DiagType] = "0";
                }
                table.Rows.Add(newRow);
            }

            // Copy CurrentRows to OriginalRows.
            table.AcceptChanges();
            #region setup usedColorTable
            // Rebuilt from the list on every ShowTable, so slots taken with GetNextColorIndex
            // since the last build are discarded.
            setupUsedColorTable();
            #endregion
            DataTable = table;
            // Unknown keeps the currently selected locale and applies its names to the new table.
            // This runs after AcceptChanges, so rows it renames are left in the Modified state.
            ResetDataName(LocaleIdent.Unknown);
            RaisePropertyChanged("DataTable");
        }

        #region 言語対応置換用辞書ファイルからの情報で表示の更新
        /// <summary>
        /// Changes only the grid's name cells, never LabelDefine.LabelStr. Only rows whose stored
        /// id, for example "12", is above 0 and found in the locale's dictionary are replaced.
        /// Other rows, including "??? name ???" rows, keep their text.
        /// </summary>
        public void ResetDataName(LocaleIdent locId = LocaleIdent.Unknown)
        {
            if(locId != LocaleIdent.Unknown)
            {
                _selectedLocaleIdent = locId;
            }
            if (DataTable == null || _disableResetDataName) return;
            var lndb = new LabelNamesDB();
            Dictionary<int, string> namesDic = lndb.SelectIdKeyByLocaleID(_selectedLocaleIdent);//keyに重複がないのはこちらのリストのみ
            for (int i = 0; i < DataTable.Rows.Count; i++)
            {
                var labelId = DataTable.Rows[i][LabelDefineEditWindowViewModel._LabelID].ToString();
                if (!string.IsNullOrEmpty(labelId))
                {
                    int id = (int)Convert.ToDecimal(labelId);
                    if (id > 0 && namesDic.ContainsKey(id))
                    {
                        DataTable.Rows[i][LabelDefineEditWindowViewModel._LabelStr] = namesDic[id];
                    }
                }
            }
            _dataNameList.Clear();
        }
        #endregion

        /// <summary>
        /// Expects a non-empty list, as ShowTable guarantees, because entry 0 is inspected. The
        /// index is a 0-based grid position. With a header, grid position 2 inserts at list
        /// positions 3, 4 and so on, in the order given. Clones are inserted, so the caller's
        /// objects stay separate.
        /// </summary>
        public void AddLabelDefine(List<LabelDefine> ldArr, int index)
        {
            PushUnDoStack();
            if (WorkingLabelDefines[0].DataId.StartsWith("#2"))
            {
                index++;
            }
            foreach (var ld in ldArr)
            {
                WorkingLabelDefines.Insert(index++, ld.Clone());
            }
            RenumberingLabelDefines();
        }

        /// <summary>
        /// Each line to remove is matched by Index and only the first match is removed. The break
        /// is needed because removing inside the foreach and continuing would throw. Indexes must
        /// come from the latest ShowTable or renumbering.
        /// </summary>
        public void RemoveLabelDefine(List<LabelDefine> ldArr)
        {
            PushUnDoStack();
            foreach (var ld in ldArr)
            {
                foreach (var item in WorkingLabelDefines)
                {
                    if (ld.Index == item.Index)
                    {
                        WorkingLabelDefines.Remove(item);
                        break;
                    }
                }
            }
            RenumberingLabelDefines();
        }

        /// <summary>
        /// Gives every line with a DataId its list position as Index, so with a header at position
        /// 0 the first data line gets 1, as in ShowTable. Lines with an empty DataId keep their old
        /// Index. A trailing blank line is added first if needed.
        /// </summary>
        public void RenumberingLabelDefines()
        {
            if (!String.IsNullOrEmpty(WorkingLabelDefines[WorkingLabelDefines.Count - 1].DataId))
            {
                WorkingLabelDefines.Add(new LabelDefine(""));
            }
            for (int i = 0; i < WorkingLabelDefines.Count; i++)
            {
                if (!String.IsNullOrEmpty(WorkingLabelDefines[i].DataId))
                {
                    WorkingLabelDefines[i].Index = i;
                }
            }

            NeedSaveLabelDefine = true;
        }

        public LabelDefine GetLabelDefine(int index)
        {
            if (index < 0 || index >= WorkingLabelDefines.Count)
            {
                return null;
            }
            // A "#2" header first entry, which ShowTable does not show, shifts the grid index by
            // one. A clone is returned, so changes must go back through UpdateLabelDefine.
            if (WorkingLabelDefines.Count > 0 && WorkingLabelDefines[0].DataId.StartsWith("#2"))
            {
                index++;
            }
            return WorkingLabelDefines[index].Clone();
        }

        /// <summary>
        /// Copies the values into every line whose Index matches. It returns true even when nothing
        /// matched, and false only for an empty list. Passing false for doPush lets several updates
        /// share one earlier undo snapshot.
        /// </summary>
        public bool UpdateLabelDefine(LabelDefine ld, bool doPush = true)
        {
            if (WorkingLabelDefines.Count == 0)
            {
                return false;
            }
            if (doPush)
            {
                PushUnDoStack();
            }

            foreach (var fld in WorkingLabelDefines)
            {
                if (ld.Index == fld.Index)
                {
                    fld.MemberCopy(ld);
                }
            }

            NeedSaveLabelDefine = true;
            return true;
        }

        /// <summary>
        /// Gives the list a "#" timestamp header. If entry 0 has Index above 0 it is a data line,
        /// so the header is inserted before it; otherwise entry 0's DataId is replaced. One
        /// trailing blank line is removed. Neither change is pushed onto the undo stack, and both
        /// stay in the list after saving.
        /// </summary>
        public void SaveLabelDefine()
        {
            if (!NeedSaveLabelDefine || WorkingLabelDefines.Count == 0 || String.IsNullOrEmpty(WorkingFilePath)) return;

            string dataId = "#" + FileIO.SafeDateTimeToTimeStampString(DateTime.Now, false);
            var ld = new LabelDefine("");
            ld.DataId = dataId;
            if (WorkingLabelDefines[0].Index > 0)
            {
                WorkingLabelDefines.Insert(0, ld);
            }
            else
            {
                WorkingLabelDefines[0].DataId = dataId;
            }

            if (String.IsNullOrEmpty(WorkingLabelDefines[WorkingLabelDefines.Count - 1].DataId))
            {
                WorkingLabelDefines.RemoveAt(WorkingLabelDefines.Count - 1);
            }

            LabelDefine[] ldArr = new LabelDefine[WorkingLabelDefines.Count];
            WorkingLabelDefines.CopyTo(ldArr, 0);

            if (!String.IsNullOrEmpty(WorkingIdent))
            {
                List<LabelDefine> ldList = new List<LabelDefine>();
                ldList.AddRange(ldArr);
                var ldDB = new LabelDefineDB();
                ldDB.UpdateData(WorkingIdent, ldList);
                var defineNamesDB = new LabelDefineNamesDB();
                // The master record gets the same timestamp without its leading "#".
                defineNamesDB.Update(WorkingIdent, null, null, null, dataId.Substring(1));
            }
            else
            {
                string ldName = Path.GetFileNameWithoutExtension(WorkingFilePath);
                string saveFolder = Path.GetDirectoryName(WorkingFilePath);
                DataConvModel dcm = new DataConvModel(new SamplingInfo(""));
                // A .ldd (the data view's own definition) is written back as a .ldd, which the
                // data view reads.
                if (WorkingFilePath.EndsWith(".ldd"))
                    dcm.SerializeLabelDefine(ldName, ldArr, true, saveFolder);
                else
                    dcm.SaveLabelDefine(ldName, ldArr, true, saveFolder);
            }

            // Marks all current grid rows as unchanged after writing.
            if (DataTable != null)
            {
                DataTable.AcceptChanges();
            }
            NeedSaveLabelDefine = false;
        }

        public bool IsChangedLabelDefine()
        {
            return NeedSaveLabelDefine;
        }

        //リストの文言を編集した場合のチェック
        public int CheckAllLines()
        {
            // Allowed DataIDs per protocol. The comparison is exact and case-sensitive, so "0x2a"
            // fails. The "0x2*" and "0x3*" entries pass only when the DataID is that literal text.
            List<string> dataIdListA = new List<string>
            {
                "0x00", "0x10", "0x11",
                "0x2*",
                "0x20","0x21","0x22","0x23","0x24","0x25","0x26","0x27","0x28","0x29","0x2A","0x2B","0x2C","0x2D","0x2E","0x2F",
                "0x3*",
                "0x30","0x31","0x32","0x33","0x34","0x35","0x36","0x37","0x38","0x39","0x3A","0x3B","0x3C","0x3D","0x3E","0x3F",
                "0x50",
                "0x70","0x71","0x72","0x73","0x74","0x75","0x76","0x77","0x78","0x79","0x7A","0x7B","0x7C","0x7D","0x7E","0x7F",
                "0xA0","0xA1","0xA2","0xA3","0xA4","0xA5","0xA6","0xA7","0xA8","0xA9"
            };

            List<string> dataIdListI = new List<string>
            {
                "0x00", "0x10", "0x11",
                "0x2*",
                "0x20","0x21","0x22","0x23","0x24","0x25","0x26","0x27","0x28","0x29","0x2A","0x2B","0x2C","0x2D","0x2E","0x2F",
                "0x3*",
                "0x30","0x31","0x32","0x33","0x34","0x35","0x36","0x37","0x38","0x39","0x3A","0x3B","0x3C","0x3D","0x3E","0x3F",
                "0x60","0x61","0x62","0x63","0x64","0x65","0x66","0x67","0x68","0x69","0x6A","0x6B","0x6C","0x6D","0x6E","0x6F",
                "0xA0","0xA1","0xA2","0xA3","0xA4","0xA5","0xA6","0xA7","0xA8","0xA9"
            };
  
            List<string> dataIdListM = new List<string>
            {
                "0x00","0x01","0x02","0x04","0x05","0x06","0x07",
                "0x40","0x41","0x42"
            };

            List<string> dataIdListS = new List<string>
            {
                "P", "S", "T", "U"
            };

            List<string> formatList = new List<string>
            {
                "%s","%.0f","%.1f","%.2f", "%d"
            };

            // appList and diagList collect non-zero values, so a value's first line passes and
            // later lines are flagged. resultIndex ends as the Index of the last offending line,
            // or 0 when no message was added. ViewSource is rebound only when there are messages.
            List<int> appList = new List<int>();
            List<int> diagList = new List<int>();
            int resultIndex = 0;
            int forCount = 0;
            int existsRefrigCount = 0;
            _popupItems.Clear();
            foreach (LabelDefine ld in WorkingLabelDefines)
            {
                // The DataID check applies only to numbered lines with ConvId below 800 whose
                // DataId does not start with "#".
                if (ld.Index > 0 && ld.ConvId < 800 && !String.IsNullOrEmpty(ld.DataId) && !ld.DataId.StartsWith("#"))
                {
                    if ((WorkingProtocol == "@" && !dataIdListA.Contains(ld.DataId)) ||
                        (WorkingProtocol == "I" && !dataIdListI.Contains(ld.DataId)) ||
                        (WorkingProtocol == "M" && !dataIdListM.Contains(ld.DataId)) ||
                        (WorkingProtocol == "S" && !dataIdListS.Contains(ld.DataId)))
                    {
                        resultIndex = ld.Index;
                        _popupItems.Add(new PopupItem(ld.Index.ToString(), "DataID is incorrect."));
                    }
                }
                if (!String.IsNullOrEmpty(ld.DataId) && ld.DataId.StartsWith("#"))
                {
                    // A #FOR with any of offset, bytes or ConvId non-zero needs offset below bytes
                    // and ConvId above 0: offset 0, bytes 4, ConvId 101 passes, while offset 4,
                    // bytes 4 fails. forCount checks only the final balance, so one #END followed
                    // by one #FOR also gives 0.
                    if (LOOP_START.Equals(ld.DataId))
                    {
                        if (ld.Offset != 0 || ld.Bytes != 0 || ld.ConvId != 0)
                        {
                            if (ld.Offset >= ld.Bytes || ld.ConvId <= 0)
                            {
                                resultIndex = ld.Index;
                                _popupItems.Add(new PopupItem(ld.Index.ToString(), "#FOR settings is incorrect."));
                            }
                        }
                        forCount++;
                    }
                    else if (LOOP_END.Equals(ld.DataId))
                    {
                        forCount--;
                    }
                }
                // All checks below apply only to data lines, meaning a non-empty DataId that does
                // not start with "#".
                if (!String.IsNullOrEmpty(ld.DataId) && !ld.DataId.StartsWith("#"))
                {
                    if (ld.ConvId <= 0)
                    {
                        resultIndex = ld.Index;
                        _popupItems.Add(new PopupItem(ld.Index.ToString(), "ConvID is incorrect."));
                    }
                    // Counts ConvId 800 to 803. Once a second one is seen, every following data
                    // line adds the message again.
                    if (ld.ConvId >= 800 && ld.ConvId <= 803)//800-803:冷媒種別
                    {
                        existsRefrigCount++;
                    }
                    if (existsRefrigCount > 1)
                    {
                        resultIndex = ld.Index;
                        _popupItems.Add(new PopupItem("", "Refrigerant type definition already exists."));
                    }
                    // The format must start with one of the listed patterns, so "%.1f degC" passes
                    // and "%.3f" fails.
                    if (ld.ConvId > 0 && ld.ConvId < 800)
                    {
                        bool okForm = false;
                        foreach (string item in formatList)
                        {
                            if (ld.FormatStr.StartsWith(item))
                            {
                                okForm = true;
                                break;
                            }
                        }
                        if (!okForm)
                        {
                            resultIndex = ld.Index;
                            _popupItems.Add(new PopupItem(ld.Index.ToString(), "Format setting is incorrect."));
                        }
                    }
                    // -1 means not graphed. "A" accepts 0-15 and "D" accepts 0-5, and other kinds
                    // are not range-checked. For the duplicate check, the line is compared with
                    // every other line, including disabled lines, so both lines of a pair get a
                    // message.
                    if (ld.IsDispGraph != -1)
                    {
                        if ((ld.DataKind == "A" && (ld.IsDispGraph < -1 || ld.IsDispGraph > 15)) ||
                            (ld.DataKind == "D" && (ld.IsDispGraph < -1 || ld.IsDispGraph > 5)))
                        {
                            resultIndex = ld.Index;
                            _popupItems.Add(new PopupItem(ld.Index.ToString(), "Graph/AD is incorrect."));
                        }
                        else
                        {
                            foreach (var comp in WorkingLabelDefines)
                            {
                                if (ld.Index != comp.Index && ld.ConvId < 800 && ld.DataKind == comp.DataKind && ld.IsDispGraph == comp.IsDispGraph)
                                {
                                    resultIndex = ld.Index;
                                    _popupItems.Add(new PopupItem(ld.Index.ToString(), "Graph/AD is duplicate."));
                                    break;
                                }
                            }
                        }
                    }
                    // An address is allowed only for DataIds starting with 0x5, 0x6 or 0x7 under
                    // "@" and "I", and 0x4 under "M", and never under "S". Under "@", "0x71" with
                    // address 3 passes and "0x30" with address 3 is flagged.
                    if (ld.IndoorUnitAdr != -1)
                    {
                        if (((WorkingProtocol == "@" || WorkingProtocol == "I") && (!ld.DataId.StartsWith("0x5") && !ld.DataId.StartsWith("0x6") && !ld.DataId.StartsWith("0x7"))) ||
                             (WorkingProtocol == "M" && !ld.DataId.StartsWith("0x4")) ||
                             (WorkingProtocol == "S"))
                        {
                            resultIndex = ld.Index;
                            _popupItems.Add(new PopupItem(ld.Index.ToString(), "IndoorUnitAdr is incorrect."));
                        }
                    }

                    // A group is allowed only on "0x3" DataIds, with a value from 0 to 6.
                    if (ld.Group != -1 && !String.IsNullOrEmpty(ld.DataId))
                    {
                        if (!ld.DataId.StartsWith("0x3") || ld.Group < -1 || ld.Group > 6)
                        {
                            resultIndex = ld.Index;
                            _popupItems.Add(new PopupItem(ld.Index.ToString(), "Group is incorrect."));
                        }
                    }
                    if (ld.MobFld1 != 0)
                    {
                        if (appList.Contains(ld.MobFld1))
                        {
                            resultIndex = ld.Index;
                            _popupItems.Add(new PopupItem(ld.Index.ToString(), "App is duplicated."));
                        }
                        else
                        {
                            appList.Add(ld.MobFld1);
                        }
                    }
                    if (ld.DiagType != 0)
                    {
                        if (diagList.Contains(ld.DiagType))
                        {
                            resultIndex = ld.Index;
                            _popupItems.Add(new PopupItem(ld.Index.ToString(), "Diag is duplicated."));
                        }
                        else
                        {
                            diagList.Add(ld.DiagType);
                        }
                    }
                    // Lines with ConvId 900 or more need no registered name.
                    if (ld.LabelId < 1 && ld.ConvId < 900)
                    {
                        resultIndex = ld.Index;
                        _popupItems.Add(new PopupItem(ld.Index.ToString(), "Data name has not been registered."));
                    }
                }
            }
            // A mismatch returns 1 even when no other line failed.
            if (forCount != 0)
            {
                resultIndex = 1;
                _popupItems.Add(new PopupItem("", "#FOR - #END does not match."));
            }
            if (_popupItems.Count > 0)
            {
                ViewSource.Source = _popupItems;
            }
            return resultIndex;
        }

        /// <summary>
        /// Each line is split on commas and only the first two fields are used: the value and then
        /// the comment. Lines with fewer fields are skipped, and a comma inside a comment cuts it
        /// short. A missing file gives an empty list.
        /// </summary>
        private List<PopupItem> loadCsvList(string target)
        {
            string fileName = Directory.GetCurrentDirectory() + @"\" + popupListsFolder + @"\" + target + @".csv";
            List<PopupItem> list = new List<PopupItem>();

            if (File.Exists(fileName))
            {
                using (StreamReader sr = new StreamReader(fileName, Encoding.GetEncoding("utf-8")))
                {
                    while (!sr.EndOfStream)
                    {
                        string[] fields = sr.ReadLine().Split(',');
                        if (fields.Length >= 2)
                        {
                            list.Add(new PopupItem(fields[0], fields[1]));
                        }
                    }
                }
            }

            return list;
        }

        private void setupUsedColorTable()
        {
            // An empty list returns before the tables are cleared, so earlier slot assignments
            // remain.
            if (WorkingLabelDefines.Count == 0) return;

            for (int i = 0; i < _usedColorTableA.Length; i++)
            {
                _usedColorTableA[i] = -1;
            }
            for (int i = 0; i < _usedColorTableD.Length; i++)
            {
                _usedColorTableD[i] = -1;
            }

            // Starts at 0, so the first line of a table without a header is counted too; a
            // header has no data kind. Disabled lines and out-of-range slots are ignored.
            for (int i = 0; i < WorkingLabelDefines.Count; i++)
            {
                var ld = WorkingLabelDefines[i];

                if (ld.Enabled) // 有効なラベルであれば
                {
                    if (ld.DataKind == "A" && ld.IsDispGraph >= 0)
                    {
                        if (ld.IsDispGraph < _usedColorTableA.Length)
                        {
                            _usedColorTableA[ld.IsDispGraph] = ld.IsDispGraph;
                        }
                    }
                    else if (ld.DataKind == "D" && ld.IsDispGraph >= 0)
                    {
                        if (ld.IsDispGraph < _usedColorTableD.Length)
                        {
                            _usedColorTableD[ld.IsDispGraph] = ld.IsDispGraph;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// "A" gives 15, and any other kind uses the "D" table and gives 5.
        /// </summary>
        public int GetMaxColorIndex(string dataKind)
        {
            int[] targetTable = dataKind == "A" ? _usedColorTableA : _usedColorTableD;

            return targetTable.Length - 1;
        }

        /// <summary>
        /// Takes the lowest free slot and marks it used. With "A" slots 0 and 1 taken, the result
        /// is 2. It returns -1 when every slot is taken.
        /// </summary>
        public int GetNextColorIndex(string dataKind)
        {
            int[] targetTable = dataKind == "A" ? _usedColorTableA : _usedColorTableD;

            for (int i = 0; i < targetTable.Length; i++)
            {
                if (targetTable[i] < 0)
                {
                    targetTable[i] = i;
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Indexes outside the table, such as -1 from a full table, are ignored.
        /// </summary>
        public void ReleaseColorIndex(string dataKind, int colorIndex)
        {
            int[] targetTable = dataKind == "A" ? _usedColorTableA : _usedColorTableD;

            if (colorIndex >= 0 && colorIndex < targetTable.Length)
            {
                targetTable[colorIndex] = -1;
            }
        }

        /// <summary>
        /// The listed ConvIds return a width of 1 or 2 with fixedLength true, whatever definedValue
        /// is; for example, (205, 4) gives 1. Otherwise a definedValue of 1 or 2 gives -1, so
        /// callers keep the stored width; (105, 1) gives -1. Some ranges then default to 2 with
        /// fixedLength false, so (105, 4) gives 2, and anything else, such as (500, 3), gives -1.
        /// </summary>
        public int GetFixedBytes(int convId, int definedValue, out bool fixedLength)
        {
            fixedLength = false;
            if ((111 <= convId && convId <= 113) ||
                (161 <= convId && convId <= 164) ||
                (200 <= convId && convId <= 214) ||
                (217 <= convId && convId <= 220) ||
                (300 <= convId && convId <= 313) ||
                (315 <= convId && convId <= 316)
               )
            {
                fixedLength = true;
                return 1;
            }
            if ((411 <= convId && convId <= 413) ||
                (461 <= convId && convId <= 464)
                )
            {
                fixedLength = true;
                return 1;
            }
            if (convId == 165 || convId == 314)
            {
                fixedLength = true;
                return 2;
            }
            if (convId == 465)
            {
                fixedLength = true;
                return 2;
            }

            // This check comes after the fixed-width cases, so it only stops the default width of
            // 2 from replacing a stored 1 or 2.
            if (definedValue >= 1 && definedValue <= 2)
            {
                return -1;
            }

            if ((101 <= convId && convId <= 110) ||
                (114 <= convId && convId <= 119) ||
                (151 <= convId && convId <= 160) ||
                (215 <= convId && convId <= 216)
               )
            {
                return 2;
            }
            if ((401 <= convId && convId <= 410) ||
                (414 <= convId && convId <= 418) ||
                (451 <= convId && convId <= 460)
                )
            {
                return 2;
            }

            return -1;
        }
        #endregion
    }
}
