/*
 * Keeps one shared model between the application and a local logger service, which it reaches over
 * UDP on the loopback address. It sends text commands terminated by a carriage return and reads
 * back either "Command,result" lines or serialized SamplingInfo and SamplingData objects.
 * StartSampling sends the sampling settings, asks the service to start sampling, and then starts
 * dataProcTask on a background task. That loop polls about every two seconds and drives
 * LoggingStatus, which callers set to StartReq, StopReq or Terminate. On each pass it stores
 * fetched samples through FileIO, packs them by hour, converts the newest sample through the label
 * definitions and raises DataUpdatedEvent. WriteCsvFile reads stored samples back and exports them
 * through the same label definitions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dchecker.CommModule;
using Dchecker.Properties;

namespace Dchecker.Models
{
    public class DataProcModel : IDisposable
    {
        /// <summary>
        /// Flag values for SetThreadExecutionState; they match the Win32 ES_SYSTEM_REQUIRED,
        /// ES_DISPLAY_REQUIRED and ES_CONTINUOUS constants and can be combined with bitwise OR.
        /// </summary>
        [Flags]
        public enum ExecutionState : uint
        {
            Null = 0,
            SystemRequired = 0x00000001,
            DisplayRequired = 0x00000002,
            Continuous = 0x80000000
        }
        /// <summary>
        /// P/Invoke into kernel32; the call returns the thread's previous execution state, or zero
        /// when it fails.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetThreadExecutionState")]
        private static extern ExecutionState SetThreadExecutionState(ExecutionState esFlags);
        
        //
        // singleton instance
        //
        static DataProcModel singleton = new DataProcModel();

        //
        // public functions
        // 
        [DebuggerStepThrough]
        public static DataProcModel GetInstance()
        {
            // The instance is built by the static field initializer, so the first use of the type
            // runs initialize() and opens the UDP port. Construction problems are recorded in
            // ErrorMessage instead of being thrown.
            return singleton;
        }

        //
        // public members
        //
        public event EventHandler DataUpdatedEvent;
        /// <summary>
        /// The getter and setter use different fields. Get returns the info last received from the
        /// service through GetSampInfo. Set stores the info that SetSampInfo or StartSampling will
        /// send later. Reading the property right after setting it therefore does not return the
        /// value just set.
        /// </summary>
        public SamplingInfo WorkingSampInfo
        {
            get
            {
                return _workingSampInfoForReceiving;
            }
            set
            {
                _workingSampInfoForSending = value;
            }
        }
        /// <summary>
        /// Holds the sample that dataProcTask chose as current; the loop replaces the reference
        /// rather than editing the object.
        /// </summary>
        public SamplingData WorkingSampData
        {
            get
            {
                return _workingSampData;
            }
        }
        public GraphSetting WorkingGraphSetting { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Logging state machine. Callers write StartReq, StopReq or Terminate; dataProcTask moves
        /// through Starting, Logging, Stopping and back to Idling.
        /// </summary>
        public enum EnumLoggingStatus
        {
            Idling = 0,
            StartReq = 1,
            Starting = 2,
            Logging = 3,
            StopReq = 4,
            Stopping = 5,
            Terminate = 6
        };
        /// <summary>
        /// Public field written both by callers and by the background loop; the loop reads it once
        /// per pass to pick a branch.
        /// </summary>
        public EnumLoggingStatus LoggingStatus;
        public DataConvModel DataConverter
        {
            get
            {
                return _dataConverter;
            }
        }
        public LabelDefine[] WorkingLabelDefines
        {
            get
            {
                return _workingLabelDefines;
            }
        }
        /// <summary>
        /// True from the first line of dataProcTask until its loop exits; StartSampling and
        /// StopSampling use it to decide whether a task exists.
        /// </summary>
        public bool IsDataProcTaskRunning
        {
            get
            {
                return _dataProcTaskRunning;
            }
        }

        // private members
        SamplingInfo _workingSampInfoForSending = null;
        /// <summary>
        /// Refreshed from the service by GetSampInfo on most loop passes; storage paths for
        /// logging, packing and cleanup are taken from it.
        /// </summary>
        SamplingInfo _workingSampInfoForReceiving = null;
        SamplingData _workingSampData = null;
        DataConvModel _dataConverter = null;
        LabelDefine[] _workingLabelDefines = null;
        bool _dataProcTaskRunning = false;
        /// <summary>
        /// Timestamp of the last sample fetched outside the logging path; a logged sample replaces
        /// WorkingSampData only when it compares later than this.
        /// </summary>
        string _lastSamplingTime { get; set; }
        /// <summary>
        /// Timestamp of the last sample written to storage; it is the search key for the next
        /// GetData while logging.
        /// </summary>
        string _lastLoggedTime { get; set; }
        /// <summary>
        /// Used only for the log viewer window calls and for the first error message at start-up.
        /// </summary>
        CommMain commMain = null;
        /// <summary>
        /// UDP link to the service: local port 60708, remote port 60707 on 127.0.0.1.
        /// </summary>
        UdpIpCommModel cliPort = null;
        /// <summary>
        /// Three states. True means pending send info should be sent on the next loop pass. Null
        /// means the info was just sent. False means the last pass read the info back from the
        /// service. A StartReq is acted on only when this is false, so logging begins after at
        /// least one read-back following a send.
        /// </summary>
        bool? _sendWorkingInfoRequest = false;

        /// <summary>
        /// Created anew by each StartSampling call; the loop checks it on each pass and cancels it
        /// itself when handling Terminate.
        /// </summary>
        CancellationTokenSource _dataProcTaskTokenSource = null;

        //
        // private functions
        //
        private DataProcModel()
        {
            // Runs once, from the singleton initializer.
            initialize();
        }
        private void initialize()
        {

            // Each step below writes ErrorMessage only while it is still empty, so the first
            // failure is the one kept. A thrown exception is turned into a message instead of
            // escaping the constructor.
            try
            {
                //ローカライズ設定の反映
                Resources.Culture = System.Globalization.CultureInfo.GetCultureInfo(FileIO.GetInstance().SysSettings.Clone().LocaleString);
                //コミュニケーション初期化
                commMain = new CommMain();
                if (string.IsNullOrEmpty(ErrorMessage))
                {
                    ErrorMessage = commMain.ErrorMessage;
                }
                // DataLoggerServiceとの通信コネクション
                cliPort = new UdpIpCommModel(60708, "127.0.0.1", 60707);
                if (string.IsNullOrEmpty(ErrorMessage))
                {
                    ErrorMessage = cliPort.ErrorMessage;
                }
            }
            catch (Exception e)
            {
                // StackFrame(true) describes this method's own frame; the file name and line
                // number are filled in only when debug symbols are available.
                StackFrame sf = new StackFrame(true);
                string message = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber().ToString() + " " + e.Message;
                if (string.IsNullOrEmpty(ErrorMessage))
                {
                    ErrorMessage = message;
                }
            }
        }

        // LabelDefine 生成
        public bool SetupLabelDefines(bool force = false)
        {
            // Without force, labels are loaded only when send info is pending and none are loaded
            // yet, so repeated calls keep the existing set. With force, they are always reloaded.
            if (force || _workingSampInfoForSending != null)
            {
                if (force || WorkingLabelDefines == null)
                {   // DataSheetフォルダの *.ldd を適用する
                    // Looks first for "<LabelDefineName>.ldd" in the sampling info folder. If that
                    // file is missing, the bare LabelDefineName is passed on and LoadLabelDefine
                    // resolves it.
                    string filename = FileIO.GetInstance().GetSampInfoFolder(_workingSampInfoForSending);
                    filename += "\\" + _workingSampInfoForSending.LabelDefineName + ".ldd";
                    if (!File.Exists(filename))
                    {
                        filename = _workingSampInfoForSending.LabelDefineName;
                    }
                    var systemSettings = FileIO.GetInstance().SysSettings.Clone();
                    // A new converter is built on each load from a clone of the send info plus the
                    // current system settings; every later conversion goes through this converter.
                    _dataConverter = new DataConvModel(_workingSampInfoForSending.Clone(),systemSettings);
                    _workingLabelDefines = _dataConverter.LoadLabelDefine(filename, systemSettings.LocaleString, _workingSampInfoForSending);
                }
            }
            // Reports whether label definitions exist, whether or not this call reloaded them.
            return _workingLabelDefines != null;
        }
        // LabelDefine 取得
        public LabelDefine GetLabelDefine(int index)
        {
            // Returns a clone, so edits by the caller do not reach the working set until
            // UpdateLabelDefine is called. An index at or past the end gives null.
            LabelDefine[] lds = WorkingLabelDefines;
            if (lds == null || index >= lds.Length)
            {
                return null;
            }
            return lds[index].Clone();
        }
        // LabelDefine 更新
        public bool UpdateLabelDefine(List<LabelDefine> ldList)
        {
            if (WorkingLabelDefines == null)
            {
                return false;
            }
            // 所有定義の書き換え
            LabelDefine[] lds = WorkingLabelDefines;
            foreach (LabelDefine ld in ldList)
            {
                // Entries are matched by their 1-based Index. For example, Index 5 maps to slot 4
                // and is copied in only if slot 4 also carries Index 5; an entry that does not
                // match is skipped.
                int n = ld.Index - 1;
                if (lds[n].Index == ld.Index)
                {
                    lds[n].MemberCopy(ld);
                }
            }
            // Returns true whenever definitions are loaded, even if no entry matched.
            return true;
        }
        // LabelDefine 更新、すべてのデータ項目名を原本にもどす。
        public void RestoreAllLabelName()
        {
            if (WorkingLabelDefines == null)
            {
                return;
            }
            foreach (LabelDefine ld in WorkingLabelDefines)
            {
                // Undoes label renames, including the delimiter replacement done by WriteCsvFile.
                ld.LabelStr = ld.OriginalLabelStr;
            }
        }
        // LabelDefine 保存（ファイル書き込み）
        public void SaveLabelDefine()
        {
            if (_workingSampInfoForSending == null)
            {
                return;
            }
            LabelDefine[] lds = WorkingLabelDefines;
            if (lds == null || lds.Length == 0)
            {
                return;
            }
            string sampInfofolder = FileIO.GetInstance().GetSampInfoFolder(_workingSampInfoForSending);
            // Writes the working definitions under LabelDefineName into the folder of the pending
            // send info, using a converter built just for this call.
            var converter = new DataConvModel(_workingSampInfoForSending);
            converter.SerializeLabelDefine(_workingSampInfoForSending.LabelDefineName, lds, true, sampInfofolder);
        }

        // 取得したデータを変換する
        LabelDefine[] convertSampData(SamplingData sd = null, bool forCSV = false)
        {
            // Defaults to the current working sample; it returns null when there is no sample or
            // no label definitions.
            if (sd == null)
            {
                sd = WorkingSampData;
            }
            if (sd == null || WorkingLabelDefines == null)
            {
                return null;
            }
            for (int n = 0; n < WorkingLabelDefines.Length; n++)
            {
                // Converts every definition in place and sets ConvertedValue to the converted text
                // or null. The shared working array is returned, not copies, so callers that
                // change the entries change the working set.
                var convertedData = _dataConverter.GetConvertedValue(ref WorkingLabelDefines[n], sd, forCSV);
                if (convertedData != null)
                {
                    WorkingLabelDefines[n].ConvertedValue = convertedData.ToString();
                }
                else
                {
                    WorkingLabelDefines[n].ConvertedValue = null;
                }
            }
            return WorkingLabelDefines;
        }

        // 取得したデータを変換する
        public LabelDefine ConvertSampData(int index, SamplingData sd = null)
        {
            // Unlike convertSampData, this does not check for loaded definitions. When no sample
            // is available it skips conversion and returns a clone of the entry's previous value.
            if (sd == null)
            {
                sd = WorkingSampData;
            }
            if (sd != null)
            {
                var convertedData = _dataConverter.GetConvertedValue(ref WorkingLabelDefines[index], sd, false);
                if (convertedData != null)
                {
                    WorkingLabelDefines[index].ConvertedValue = convertedData.ToString();
                }
                else
                {
                    WorkingLabelDefines[index].ConvertedValue = null;
                }
            }
            return WorkingLabelDefines[index].Clone();
        }

        //
        // Communication to DataLoggerService
        //
        public void ShowLogViewer()
        {
            // These three calls forward directly to the log viewer held by commMain.
            commMain.ShowLogViewer();
        }
        public void CloseLogViewer()
        {
            commMain.CloseLogViewer();
        }
        public bool IsShowingLogViewer()
        {
            return commMain.IsShowingLogViewer();
        }

        // ComPort 設定
        public string SetComPort(string portNum = null, bool enableBTSC = false)
        {
            // An empty argument falls back to the ComPort from the system settings.
            var systemSettings = FileIO.GetInstance().SysSettings.Clone();
            if (string.IsNullOrEmpty(portNum))
            {
                portNum = systemSettings.ComPort;
            }
            // Normalizes TCP addresses by splitting on '/', '(', ')' and ':' and dropping empty
            // pieces. For example, "TCP//(hostA)::5000" becomes ["TCP","hostA","5000"] and then
            // "TCP//hostA:5000". With no port piece, only "TCP//hostA" is produced.
            if (portNum.StartsWith("TCP"))
            {
                // TCP//(XXXX)::PORT Normalize...
                var ar = portNum.Split(new char[] { '/', '(', ')', ':' }, StringSplitOptions.RemoveEmptyEntries);
                portNum = "TCP//" + ar[1];
                if (ar.Length > 2 && !string.IsNullOrEmpty(ar[2]))
                {
                    portNum += ":" + ar[2];
                }
            }
            if (enableBTSC)
            {
                // The "[BTSC]" tag is appended after normalization, so it also follows a TCP
                // address.
                portNum += "[BTSC]";
            }
            // The timer set is chosen from the configured ComPort, not from the portNum argument.
            if (systemSettings.ComPort.Contains("[3G]"))
            {
                CommTimers.SetLongTimers();
            }
            else
            {
                CommTimers.SetShortTimers();
            }
            string cmd = "ComPort";
            // The service replies "ComPort,<result>\r" within 15 s. The second field is returned;
            // "NG" is returned on a timeout or a reply for another command.
            cliPort.SendString(cmd + "," + portNum + "\r");
            string resp = cliPort.ReceiveString(0, CommModelBase.DELIMITER, 15000);
            if (resp != null && resp.StartsWith(cmd))
            {
                return resp.Split(',')[1].TrimEnd('\r');
            }
            return "NG";
        }

        // 自動検出
        public string AutoDetect(string detSeq)
        {
            // Detection gets a 90 s reply window. The result field is returned, or "?" when no
            // matching reply arrives.
            string cmd = "Detect";
            cliPort.SendString(cmd + "," + detSeq + "\r");
            string resp = cliPort.ReceiveString(0, CommModelBase.DELIMITER, 90000);
            if (resp != null && resp.StartsWith(cmd))
            {
                return resp.Split(',')[1].TrimEnd('\r');
            }
            return "?";
        }

        // サンプリング情報 設定
        public bool SetSampInfo(SamplingInfo si = null)
        {
            // A given info becomes the pending send info as a clone and is sent. With null, a
            // clone of the stored pending info is resent. False is returned when neither exists.
            if (si != null)
            {
                _workingSampInfoForSending = si.Clone();
            }
            if (si == null)
            {
                si = _workingSampInfoForSending?.Clone();
            }
            if (si == null)
            {
                return false;
            }
            string cmd = "SetInfo";
            // The command line goes first, then the serialized object within 5 s. ReleaseWaiting
            // ends the exchange, and the result of SendObject is returned.
            cliPort.SendString(cmd + "\r");
            bool ret = cliPort.SendObject(si, 5000);
            cliPort.ReleaseWaiting();
            return ret;
        }

        // サンプリング情報 取得
        public bool GetSampInfo()
        {
            string cmd = "GetInfo";
            cliPort.SendString(cmd + "\r");
            // A received object is cloned into the receiving info; on a timeout the previous
            // receiving info is kept and false is returned.
            SamplingInfo si = (SamplingInfo)cliPort.ReceiveObject(typeof(SamplingInfo).Name, 5000);
            cliPort.ReleaseWaiting();
            if (si != null)
            {
                _workingSampInfoForReceiving = si.Clone();
                return true;
            }
            return false;
        }

        // サンプリング情報 取得
        public SamplingData GetSampData(string searchKey, bool greaterThan = false)
        {
            if (greaterThan)
            {
                // Moves the key forward one second before sending, for example 12:00:00 to
                // 12:00:01. The dataProcTask loop uses this to ask for the sample after the one it
                // last logged.
                searchKey = FileIO.SafeDateTimeToTimeStampString(FileIO.GetDateTime(searchKey).AddSeconds(1), false);
            }
            string cmd = "GetData";
            cliPort.SendString(cmd + "," + searchKey + "\r");
            // The reply is a serialized SamplingData within 5 s. A clone is returned, or null when
            // nothing matching arrives.
            SamplingData sd = (SamplingData)cliPort.ReceiveObject(typeof(SamplingData).Name, 5000);
            cliPort.ReleaseWaiting();
            if (sd != null)
            {
                return sd.Clone();
            }
            return null;
        }

        // サンプリング開始
        string startSampling()
        {
            string cmd = "SampStart";
            cliPort.SendString(cmd + "\r");
            string resp = cliPort.ReceiveString(0, CommModelBase.DELIMITER, 3000);
            if (resp != null && resp.StartsWith(cmd))
            {
                // On a matching reply only the result field is returned. Otherwise the raw reply
                // comes back, which may be null or another command's line, so callers compare
                // against "OK".
                resp = resp.Split(',')[1].TrimEnd('\r');
            }
            return resp;
        }

        // サンプリング開始
        public void StartSampling(SamplingInfo si = null)
        {
            // A given info is queued for sending. If the task is already running, queuing is all
            // that happens, and the loop sends it on its next pass.
            if (si != null)
            { 
                _workingSampInfoForSending = si.Clone();
                _sendWorkingInfoRequest = true;
            }

            if (!_dataProcTaskRunning)
            {
                // 繰り返し コマンド発行
                // CM6からはすぐに応答が無いのでポーリング試行する
                for (int retry = 5; retry > 0; retry--)
                {
                    // Up to five attempts 50 ms apart. If all attempts fail, the code still goes
                    // on to start sampling.
                    if (SetSampInfo(null))
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(50);
                }
                // 繰り返し コマンド発行
                // サンプリングスレッドが上記を待っている間に応答が無いのでポーリング試行する
                for (int retry = 5; retry > 0; retry--)
                {
                    // Same retry pattern for SampStart; a final failure is not reported to the
                    // caller.
                    if (startSampling() == "OK")
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(50);
                }
                // Null marks the info as already sent, so the loop's first pass reads it back and
                // sets the flag to false.
                _sendWorkingInfoRequest = null;
                
                // データ処理タスク開始
                _dataProcTaskTokenSource = new CancellationTokenSource();
                // The token only stops the task from starting if it is already cancelled; the loop
                // checks cancellation itself.
                Task.Factory.StartNew(() => dataProcTask(), _dataProcTaskTokenSource.Token);
            }
        }

        // サンプリング停止
        string stopSampling()
        {
            string cmd = "SampStop";
            cliPort.SendString(cmd + "\r");
            // The SampStop reply has a 2 s window and is parsed the same way as startSampling's.
            string resp = cliPort.ReceiveString(0, CommModelBase.DELIMITER, 2000);
            if (resp != null && resp.StartsWith(cmd))
            {
                resp = resp.Split(',')[1].TrimEnd('\r');
            }
            return resp;
        }

        // サンプリング停止
        public void StopSampling(bool waitTerminate = false)
        {
            // Only signals the loop; the loop sends SampStop and cancels. When no task is running,
            // nothing is sent to the service.
            if (_dataProcTaskRunning)
            {
                LoggingStatus = EnumLoggingStatus.Terminate;
            }
            // Blocks the caller, checking every 50 ms for up to 10 s, and returns after the
            // timeout even if the task is still running.
            if (waitTerminate)
            {
                Task.Factory.StartNew(() =>
                {
                    DateTime expireTime = DateTime.Now.AddSeconds(10);
                    while (DateTime.Now < expireTime)
                    {
                        if (!_dataProcTaskRunning)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(50);
                    }
                }).Wait();
            }
        }

        // 記録開始
        string startLogging(int interval, long period)
        {
            string cmd = "LogStart";
            // Sends "LogStart,<interval>,<period>\r"; the reply is parsed like the other commands,
            // with "NG" on failure.
            cliPort.SendString(cmd + "," + interval.ToString() + "," + period.ToString() + "\r");
            string resp = cliPort.ReceiveString(0, CommModelBase.DELIMITER, 3000);
            if (resp != null && resp.StartsWith(cmd))
            {
                return resp.Split(',')[1].TrimEnd('\r');
            }
            return "NG";
        }
        public void StartLogging(int interval, long period)
        {
            // 繰り返し コマンド発行
            // CM6からはすぐに応答が無いのでポーリング試行する
            for (int retry = 5; retry > 0; retry--)
            {
                // Up to five attempts 50 ms apart with no result returned. dataProcTask confirms
                // the start later through LogStatus.
                if (startLogging(interval, period) == "OK")
                {
                    break;
                }
                System.Threading.Thread.Sleep(50);
            }
        }

        // 記録停止
        string stopLogging()
        {
            string cmd = "LogStop";
            cliPort.SendString(cmd + "\r");
            string resp = cliPort.ReceiveString(0, CommModelBase.DELIMITER, 2000);
            if (resp != null && resp.StartsWith(cmd))
            {
                return resp.Split(',')[1].TrimEnd('\r');
            }
            return "NG";
        }
        public void StopLogging()
        {
            // 繰り返し コマンド発行
            for (int retry = 5; retry > 0; retry--)
            {
                // Up to five LogStop attempts 50 ms apart; a final failure is not reported.
                if (stopLogging() == "OK")
                {
                    break;
                }
                System.Threading.Thread.Sleep(50);
            }
        }

        // 記録中？
        bool isLogging(ref string lastLogTime)
        {
            // Parses "LogStatus,<flag>,<time>". True is returned only when the flag is "1". A
            // third field overwrites lastLogTime, and a missing field leaves it unchanged.
            bool ret = false;
            string cmd = "LogStatus";
            cliPort.SendString(cmd + "\r");
            string resp = cliPort.ReceiveString(0, CommModelBase.DELIMITER, 2000);
            if (resp != null && resp.StartsWith(cmd))
            {
                // LogStatus,1,yyyymmddhhmmss
                string[] op = resp.Split(',');
                if (op.Length > 1 && op[1].TrimEnd('\r').Equals("1"))
                {
                    ret = true;
                }
                if (op.Length > 2)
                {
                    lastLogTime = op[2].TrimEnd('\r');
                }
            }
            return ret;
        }

        // ExportData としてCSVファイル作成
        public void WriteCsvFile(string custId, string dataKey, string filePath)
        {
            // Reads stored data back and writes it as CSV.
            List<LabelDefine> ldList = new List<LabelDefine>();
            int lineCount = 0;  // for debug
            int CSVColumnCount = 0;  // for debug

            // データストレージから対象のデータを取得
            CustomerInfo custInfo = FileIO.GetInstance().ReadCustomerInfo(custId);
            SamplingInfo samInfo = FileIO.GetInstance().ReadSampInfo(custInfo, dataKey);
            // When either record is missing, the method returns before any file is created.
            if (custInfo == null || samInfo == null)
            {
                // データ無し
                return;
            }
            // サンプリング情報 (今以ってDataProcModelの管轄にあるPOINTSの解釈で持ってきている)
            _workingSampInfoForSending = samInfo;
            _workingSampInfoForReceiving = samInfo;
            // サンプリング情報からラベル定義 をセットアップ
            SetupLabelDefines(true);

            // 指定されたサンプリングデータのリストを取得
            string sampInfofolder = FileIO.GetInstance().GetSampInfoFolder(samInfo);
            // Gives the stored sample timestamps, which serve as row keys.
            var dataList = FileIO.GetInstance().SamplingDataList(samInfo, sampInfofolder, false);
            bool headOut = false;
            StringBuilder sb = new StringBuilder();

            // When the current culture writes 0.1 as "0,1", ";" is used as the separator so
            // decimal commas do not split columns; otherwise ",".
            string delimiter = (((0.1).ToString().Contains(',')) ? ";" : ",");
            var sw = new System.Diagnostics.Stopwatch();
            sw.Restart();

            // The file is overwritten, not appended to.
            using (var sr = new System.IO.StreamWriter(filePath, false, Encoding.GetEncoding("utf-8")))
            {
                if (dataList != null && dataList.Count > 0)
                {
                    // for loop "行"
                    SortedList<string, SamplingData> packData = null;
                    // Samples are read in packs, each a sorted map of timestamps to samples. A
                    // pack is reused while the following keys are found in it. On a miss the pack
                    // is dropped, that row falls back to a single-sample read, and the next row
                    // loads a fresh pack.
                    for (int n = 0; n < dataList.Count; n++)
                    {
                        SamplingData ssData = null;

                        if (packData == null)
                        {
                            packData = FileIO.GetInstance().ReadSampDataPack(samInfo, dataList[n]);
                        }
                        if (packData != null)
                        {
                            // データパックから取り出し
                            if (packData.ContainsKey(dataList[n]))
                            {
                                ssData = packData[dataList[n]].Clone();
                            }
                            else
                            {
                                packData = null;
                            }
                        }
                        if (ssData == null)
                        {
                            ssData = FileIO.GetInstance().ReadSampData(samInfo, dataList[n], "");
                        }
                        if (ssData != null)
                        {
                            // Converts for CSV. Null means no label definitions, and the loop
                            // stops, leaving only the rows already written.
                            LabelDefine[] lds = convertSampData(ssData, true);
                            if (lds == null)
                            {
                                break;
                            }
                            // The header is built from the first converted row only, and its
                            // columns fix the layout for every later row. Only enabled definitions
                            // with a non-empty value on that row are included.
                            if (!headOut)
                            {
                                // ヘッダー出力
                                sb.Append("DateTime");
                                CSVColumnCount++;
                                int indoorCount = 0;
                                int lastIndorUnitAdr = -1;
                                bool indorUnitFlag = false;
                                foreach (LabelDefine ld in lds)
                                {
                                    if (!string.IsNullOrEmpty(ld.ConvertedValue) && ld.Enabled)
                                    {
                                        // CSV出力時には以下を抑止(Indoor Unit1分のみ出力する)
                                        if (indorUnitFlag == false)
                                        {
                                            // A value starting with "#$NextIndoor$#" marks the
                                            // start of the per-indoor-unit entries and is skipped
                                            // itself. After that marker, no further values are
                                            // checked for it.
                                            if (ld.ConvertedValue.StartsWith("#$NextIndoor$#"))
                                            {
                                                indorUnitFlag = true;
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            // indoorCount rises each time IndoorUnitAdr changes,
                                            // and the header stops once it passes IndoorUnitNum +
                                            // BoostUnitNum. For example, with 2 + 1 the fourth
                                            // distinct run of addresses ends the header.
                                            if (lastIndorUnitAdr != ld.IndoorUnitAdr) indoorCount++;
                                            lastIndorUnitAdr = ld.IndoorUnitAdr;
                                            if (samInfo.IndoorUnitNum + samInfo.BoostUnitNum < indoorCount)
                                            {
                                                break;
                                            }
                                        }

                                        // ラベル削除を抑止
                                        if (ld.ConvId < 900)
                                        {
                                            if (ld.LabelStr.Contains(delimiter))
                                            {
                                                // The replacement is made on the working definition
                                                // itself, so its label stays changed until
                                                // RestoreAllLabelName or a reload.
                                                ld.LabelStr = ld.LabelStr.Replace(delimiter, "_");  // 区切り文字"," を含んでいれば置き換え
                                            }
                                            sb.Append(delimiter);
                                            sb.Append(ld.Index.ToString());
                                            sb.Append(":");
                                            sb.Append(ld.LabelStr);
                                            CSVColumnCount++;
                                            // These are references into the working array, so each
                                            // row's convertSampData refreshes their
                                            // ConvertedValue.
                                            ldList.Add(ld); // ヘッダーが有効な場合は、その値へのアクセスのため保持
                                        }
                                        
                                    }
                                }
                                // The header line is written, and the buffer is cleared before the
                                // first data row.
                                sr.Write(sb);
                                sr.Write("\r\n");
                                headOut = true;
                            }
                            // 値出力
                            lineCount = 0;  // for debug
                            sb.Clear();
                            // date
                            sb.Append(FileIO.DateTimeFormatter(dataList[n]));
                            lineCount++;   // for debug
                            // data
                            foreach (LabelDefine ld in ldList)
                            {
                                if (string.IsNullOrEmpty(ld.ConvertedValue))
                                {
                                    // Empty values are written as "---". This value is stored on
                                    // the definition and stays until the next conversion
                                    // overwrites it.
                                    ld.ConvertedValue = "---";   //null値だと表示されないので空データの場合は " - " を表示する
                                }

                                // ラベル削除を抑止
                                if (ld.ConvId < 900)
                                {
                                    if (ld.ConvertedValue.Contains(delimiter))
                                    {
                                        // Delimiters inside values are replaced with "_" so each
                                        // row keeps the header's column count.
                                        ld.ConvertedValue = ld.ConvertedValue.Replace(delimiter, "_");  // 区切り文字"," を含んでいれば置き換え
                                    }
                                    sb.Append(delimiter);
                                    sb.Append(ld.ConvertedValue);
                                    lineCount++;   // for debug
                                }
                            }
                            sr.Write(sb);
                            sr.Write("\r\n");
                        }
                    }
                }
            }
            sw.Stop();
        }

        //
        // internal threads
        //

        // データ処理タスク
        private void dataProcTask()
        {
            // Any status set before this line, such as a StartReq, is overwritten with Idling.
            _dataProcTaskRunning = true;
            LoggingStatus = EnumLoggingStatus.Idling;
            _lastSamplingTime = "";
            _lastLoggedTime = "";
            string lastPackedTime = "";
            string lastUpdatedDataTime = "";
            // When true, the 2-second pacing is skipped, so passes repeat after only the trailing
            // 300 ms sleep; this is used while a stop is being completed.
            bool sampFailed = false;

            DateTime lastUpdateTime = default(DateTime);

            // Up to three attempts, 50 ms apart, to read the service's sampling info before the
            // loop starts.
            for (int retry = 3; retry > 0; retry--)
            {
                if (GetSampInfo())
                {
                    break;
                }
                System.Threading.Thread.Sleep(50);
            }
            // Definitions are loaded only if no converter exists yet. Without force this needs
            // pending send info.
            if (_dataConverter == null)
            {
                SetupLabelDefines();
            }

            // Starting from the minimum time makes the first pass run at once.
            lastUpdateTime = FileIO.GetInstance().DateTime_SafeMinValue;

            while (true)
            {
                // 終了要求の確認
                if (_dataProcTaskTokenSource.Token.IsCancellationRequested)
                {
                    break;
                }

                // 定期間隔
                if (!sampFailed)
                {
                    DateTime now = DateTime.Now;
                    // With sampFailed false, the loop takes 300 ms naps until 2 s have passed
                    // since the last pass, so passes run about every 2 s.
                    if (now.Subtract(lastUpdateTime) < new TimeSpan(0, 0, 2))
                    {
                        System.Threading.Thread.Sleep(300);
                        continue;
                    }
                }

                lastUpdateTime = DateTime.Now;

                // サンプリング情報の受領 記憶側と通信先が異なれば送る
                if (_sendWorkingInfoRequest == true)
                {
                    SetSampInfo();
                    _sendWorkingInfoRequest = null;
                }
                else
                {
                    GetSampInfo();
                    _sendWorkingInfoRequest = false;
                }

                // ロギング中か？
                string stopLoggedTime = "";
                // Checked on every pass. stopLoggedTime receives the service's last logged time,
                // or stays empty.
                bool isLoggingAlive = isLogging(ref stopLoggedTime);

                bool dataPackFlag = false;
                if (LoggingStatus == EnumLoggingStatus.Logging || LoggingStatus == EnumLoggingStatus.StopReq || LoggingStatus == EnumLoggingStatus.Stopping)
                {
                    if (string.IsNullOrEmpty(_lastLoggedTime))
                    {
                        // On the first logging pass, logging resumes from the LogEndTime the
                        // service reported.
                        _lastLoggedTime = _workingSampInfoForReceiving.LogEndTime;
                    }

                    // ログ済みなら新しいデータを読む
                    if (!string.IsNullOrEmpty(_lastLoggedTime))
                    {
                        // A fetch happens while either pointer differs. When _lastLoggedTime
                        // equals LogEndTime the exact key is asked for; otherwise the key one
                        // second later is.
                        if ((lastPackedTime != _lastLoggedTime) || (lastPackedTime != _workingSampInfoForReceiving.LogEndTime))
                        {
                            bool greaterThan = (_lastLoggedTime != _workingSampInfoForReceiving.LogEndTime);
                            SamplingData ssData = GetSampData(_lastLoggedTime, greaterThan);

                            if (ssData != null)
                            {
                                // ログに記録する
                                if (logging(ssData))
                                {
                                    // ログに記録されたなら
                                    _lastLoggedTime = ssData.Timestamp;
                                    if (!string.IsNullOrEmpty(lastPackedTime))
                                    {
                                        // 時の変化をチェック。変化していればpacking処理
                                        if (_lastLoggedTime.Substring(8, 2) != lastPackedTime.Substring(8, 2))
                                        {
                                            var packDataList = FileIO.GetInstance().PackingSampData(_workingSampInfoForReceiving, lastPackedTime);
                                            {
                                                if (packDataList != null)
                                                {
                                                    int count = packDataList.Count;
                                                }
                                            }
                                            packDataList = null;
                                        }
                                    }
                                    lastPackedTime = _lastLoggedTime;
                                }

                                // ラベル定義に変換する
                                // 取得データの日時がサンプリングデータと異なる場合のみ置換
                                if (string.Compare(_lastSamplingTime, ssData.Timestamp) < 0)
                                {
                                    _workingSampData = ssData;
                                }
                                // Skips the separate fetch of a current sample on this pass.
                                dataPackFlag = true;
                            }
                        }
                    }

                    // ロギング終了要求
                    if (LoggingStatus == EnumLoggingStatus.StopReq)
                    {
                        // StopLogging retries LogStop up to five times; Stopping then waits for
                        // the data to catch up.
                        StopLogging();
                        LoggingStatus = EnumLoggingStatus.Stopping;
                    }
                    // ロギング終了処理中
                    else if (LoggingStatus == EnumLoggingStatus.Stopping)
                    {
                        // サービス側と終了日時が異なるならパケットが届いているので遅延させる
                        if (string.Compare(_lastLoggedTime, stopLoggedTime) >= 0)
                        {
                            // 終了化確定
                            // 取得していれば これまでのデータをパックする
                            for (int retry = 3; retry > 0; retry--)
                            {
                                if (GetSampInfo())
                                {
                                    break;
                                }
                                System.Threading.Thread.Sleep(50);
                            }
                            // Packs everything up to the current time, then cleans up.
                            string lastTimeStr = FileIO.SafeDateTimeToTimeStampString(DateTime.Now, false);
                            var packDataList = FileIO.GetInstance().PackingSampData(_workingSampInfoForReceiving, lastTimeStr);
                            {
                                if (packDataList != null)
                                {
                                    int count = packDataList.Count;
                                }
                            }
                            string samplingDataFolder = FileIO.GetInstance().GetSampInfoFolder(_workingSampInfoForReceiving);
                            var localDataList = FileIO.GetInstance().SamplingDataList(_workingSampInfoForReceiving, samplingDataFolder);


                            // データ収集中に作成されたログファイルを、サンプリングフォルダへコピーする
                            string sourceFile = Directory.GetCurrentDirectory() + "\\detecting.dc3";
                            // WorkingSampInfo returns the receiving info, so this is the same
                            // folder as above.
                            string destFile = FileIO.GetInstance().GetSampInfoFolder(WorkingSampInfo);
                            if (File.Exists(sourceFile) && Directory.Exists(destFile))
                            {
                                try
                                {
                                    // Copy errors are ignored so the stop can still reach the
                                    // cleanup below.
                                    File.Copy(sourceFile, destFile + "\\detecting.dc3", true);

                                }
                                catch (Exception)
                                {

                                }
                            }


                            // サンプリング領域削除
                            FileIO.GetInstance().RemoveSamplingData(_workingSampInfoForReceiving, false, true);
                            // Back to Idling, with normal 2-second pacing restored on the next
                            // pass.
                            LoggingStatus = EnumLoggingStatus.Idling;
                            sampFailed = false;
                        }
                        // サービス側からGetInfoで終了が得られないので伸長する
                        else
                        {
                            sampFailed = true;
                        }

                    }
                }
                // ロギング開始要求
                else if (LoggingStatus == EnumLoggingStatus.StartReq)
                {
                    // The interval and period come from the pending send info. An interval of zero
                    // drops the request back to Idling without logging.
                    int interval = _workingSampInfoForSending.LogInterval;
                    if (interval == 0)
                    {
                        //記録間隔０のログ取得はNG
                        LoggingStatus = EnumLoggingStatus.Idling;
                    }
                    else if (_sendWorkingInfoRequest == false)
                    {
                        // This is reached only after a pass that read the info back. While the
                        // flag is true or null, the status stays StartReq and is retried next
                        // pass.
                        long period = _workingSampInfoForSending.LogPeriod;
                        // サンプリング情報の送信後に記録開始する
                        StartLogging(interval, period);

                        LoggingStatus = EnumLoggingStatus.Starting;
                    }
                }
                // ロギング開始応答待機中
                else if (LoggingStatus == EnumLoggingStatus.Starting)
                {
                    // 記録中の返答を検出
                    if (isLoggingAlive)
                    {
                        // Starting becomes Logging only when LogStatus reports "1".
                        LoggingStatus = EnumLoggingStatus.Logging;
                    }
                }
                // 終了要求
                else if (LoggingStatus == EnumLoggingStatus.Terminate)
                {
                    // SampStop is tried up to three times, 100 ms apart, then the token is
                    // cancelled and the loop exits.
                    for (int retry = 3; retry > 0; retry--)
                    {
                        if (stopSampling() == "OK")
                        {
                            break;
                        }
                        // コマンド送信後のポーリンク
                        System.Threading.Thread.Sleep(100);
                    }
                    _dataProcTaskTokenSource.Cancel();
                    break;
                }

                // ラベル定義に変換する為のデータ獲得
                if (!dataPackFlag)
                {
                    // Outside the logging path, this fixed key is sent on each pass. A returned
                    // sample becomes the working sample and sets _lastSamplingTime.
                    SamplingData ssData = GetSampData("99999999999999");
                    if (ssData != null)
                    {
                        // 再取得してストレージ保存した場合は差し替える
                        _workingSampData = ssData.Clone();
                        _lastSamplingTime = _workingSampData.Timestamp;
                    }
                }

                // ラベル変換
                // 取得したデータのタイムスタンプが変化した時だけ処理してデータ更新イベントを上げる
                if (_dataConverter != null && WorkingSampData != null && lastUpdatedDataTime != WorkingSampData.Timestamp)
                {
                    convertSampData();
                    if (DataUpdatedEvent != null)
                    {
                        DataUpdatedEvent(this, System.EventArgs.Empty);
                    }
                    lastUpdatedDataTime = WorkingSampData.Timestamp;
                }

                // サンプリングを終えているなら
                if (!isLoggingAlive && !string.IsNullOrEmpty(stopLoggedTime) && LoggingStatus == EnumLoggingStatus.Logging)
                {
                    LoggingStatus = EnumLoggingStatus.Stopping;
                    sampFailed = true;
                }

                // エラーの連絡を受けているか
                ErrorMessage = cliPort.ErrorMessage;

                // ポーリング間隔
                System.Threading.Thread.Sleep(300);	// 記録中の頻度でポーリングする為
            }
            // Reached after Terminate or a cancellation; the running flag drops last so
            // StopSampling's wait sees the final status.
            LoggingStatus = EnumLoggingStatus.Idling;
            _dataProcTaskRunning = false;
        }

        // ログの記録
        private bool logging(SamplingData sd)
        {
            // Writing needs receiving info, a sample and a non-empty customer id; otherwise false
            // is returned and nothing is written.
            if (_workingSampInfoForReceiving == null || sd == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(_workingSampInfoForReceiving.CustomerInfo.Id))
            {
                return false;
            }
            try
            {
                // The customer info, the sampling info and the sample are written on every call.
                FileIO.GetInstance().WriteCustomerInfo(_workingSampInfoForReceiving.CustomerInfo);
                FileIO.GetInstance().WriteSampInfo(_workingSampInfoForReceiving);
                FileIO.GetInstance().WriteSampData(_workingSampInfoForReceiving, sd);

                return true;
            }
            catch (Exception e)
            {
                // A failed write is swallowed and false is returned, so the caller keeps its
                // pointer and retries on the next pass.
                StackFrame sf = new StackFrame(1, true);
                string message = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber().ToString() + " " + e.Message;
            }
            return false;
        }

        //
        // Implementation of IDisposable pattern
        //
        protected virtual void Dispose(bool disposing)
        {
            // Releases the UDP port and closes the log viewer. Any exception during this is
            // swallowed.
            if (disposing)
            {
                try
                {
                    if (cliPort != null)
                    {
                        cliPort.Dispose();
                    }
                    cliPort = null;
                    CloseLogViewer();
                    commMain = null;
                }
                catch (System.Exception)
                {

                }
            }
        }

        /// <summary>
        /// Public entry for the dispose pattern; it runs the managed cleanup path.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        ~DataProcModel()
        {
        }
    }
}
