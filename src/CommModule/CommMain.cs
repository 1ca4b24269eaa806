/*
 * Runs a background command server that another process on this machine drives over UDP, and turns
 * its text commands into serial or TCP port setup, protocol detection, sampling and timed logging
 * to disk. The constructor starts mainLoop on a task. Each pass of the loop copies fresh results
 * from the active protocol object and writes log files when logging is on. It then waits up to a
 * second for one command line and answers with the command name, a comma, the result and a
 * carriage return. ComPort must open _commBase before Detect can build _commAircon on it;
 * SampStart, LogStart and LogStop answer NG while _commAircon is null. _workingSampInfo and
 * _workingSampData are shared by the loop, the log writer and the GetInfo/GetData replies, and
 * Terminate cancels the loop and disposes both the UDP and protocol objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dchecker.Models;

namespace Dchecker.CommModule
{
    public class CommMain
    {
        /// <summary>
        /// Port string handed to each protocol object in detectProtocol; portCheck replaces it with
        /// "COM" plus the number or with the whole TCP string, even when opening then fails.
        /// </summary>
        private string _comPort = "COM3";
        /// <summary>
        /// Set by portCheck when the port name ended in "[BTSC]", and passed to every TryDetect
        /// call.
        /// </summary>
        private bool _existBtsc = false;
        private CommProtocolBase _commAircon;
        private CommModelBase _commBase;
        /// <summary>
        /// Shared sampling settings; SetInfo and loadSampInfo replace the whole object, so every
        /// later command, log write and detection sees the new one.
        /// </summary>
        private SamplingInfo _workingSampInfo = new SamplingInfo("");
        /// <summary>
        /// Latest results, refilled by GetResult on each loop pass while sampling runs; the log
        /// writer and GetData with a key starting with 9 read from it.
        /// </summary>
        private SamplingData _workingSampData = new SamplingData("", new SortedDictionary<int, byte[]>());
        private UdpIpCommModel _commUdpSvr;
        private const int LISTEN_PORT = 60707;
        private const int TARGET_PORT = 60708;
        private const string TARGET_IP = "127.0.0.1";
        /// <summary>
        /// The constructor overwrites this starting value with the FileIO comm folder, so logs,
        /// saved info and GetData lookups all use that folder.
        /// </summary>
        private string _basePath = Directory.GetCurrentDirectory() + "\\" + DATA_FOLDER;

        /// <summary>
        /// Cancelled by Terminate; mainLoop checks it only at the top of each pass, so stopping can
        /// take up to one receive timeout (about a second) plus the 10 ms pause.
        /// </summary>
        private CancellationTokenSource tokenSource;

        public const string DATA_FOLDER = "CommModule";
        public const string DATA_SUBFOLDER = "Data";
        public const string DETECT_LOG_FILE = "detecting.dc3";
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Collects text lines from detection and sampling preparation; it is cleared before each
        /// Detect and again after being written to DETECT_LOG_FILE.
        /// </summary>
        private ArrayList _detectLog = new ArrayList();

        public CommMain()
        {
            _basePath = FileIO.GetInstance().COMM_FOLDER;
            
            // The UDP model is created before the loop task starts because the loop reads from it
            // on its first pass; ErrorMessage takes whatever the model reported at creation.
            _commUdpSvr = new UdpIpCommModel(LISTEN_PORT, TARGET_IP, TARGET_PORT);
            ErrorMessage = _commUdpSvr.ErrorMessage;

            tokenSource = new CancellationTokenSource();           
            
            Task.Factory.StartNew(() => {
                mainLoop();
            }, tokenSource.Token);

        }


        public void Terminate()
        {
            // The loop stops only at its next cancellation check, which can come after the
            // disposals below.
            tokenSource.Cancel();
            CloseLogViewer();

            //タスク切替中に_commAirconに新しいインスタンスをnewしたりしないよう
            //ここではDisposeだけ呼ぶ。NULLにしない

            //パイプ系の解放処理があるので先にSendだけとめておく
            if (_commUdpSvr != null) {
                _commUdpSvr.Dispose();
            }

            if (_commAircon != null) {
                _commAircon.Dispose();
            }
        }


        private void mainLoop()
        {
            // isLoggingMode and portName exist only inside this loop; portName keeps the last
            // ComPort argument for the header of the detection log file.
            bool isLoggingMode = false;
            string portName = "";

            while (true)
            {
                //中断要求があったらループを抜ける
                if (tokenSource.Token.IsCancellationRequested)
                {
                    break;
                }
                
                //サンプリングループ持続中
                if (_commAircon != null && _commAircon.IsSamplingTaskRunning())
                {
                    //サンプリング結果をコピー
                    _commAircon.GetResult(ref _workingSampData);

                    //ロギングモードによるデータ保存
                    if (isLoggingMode && _workingSampInfo.LogInterval > 0 && !string.IsNullOrEmpty(_workingSampData.Timestamp))
                    {
                        // logging returns false once the logged span reaches LogPeriod; the block
                        // below then saves the info and leaves logging mode.
                        if (!logging(ref _workingSampInfo, ref _workingSampData))
                        {
                            //ロギング終了
                            _workingSampInfo.LoggingDone = true;
                        }
                    }
                }

                //ロギング終了判定
                if (isLoggingMode && _workingSampInfo.LoggingDone)
                {
                    //ログ情報を保存
                    saveSampInfo();

                    //ロギングモードを終了
                    isLoggingMode = false;
                }

                //相手側からのコマンドを受け取る
                string[] cmds = new string[] { "" };
                // Default answer for unknown commands and failed checks; for example, Detect
                // during sampling answers "Detect,NG".
                string resultMsg = "NG";
                // Waits up to 1000 ms for one line ending with the delimiter; null means nothing
                // arrived, and no reply is sent this pass.
                string cmdLine = _commUdpSvr.ReceiveString(0, CommModelBase.DELIMITER, 1000, true);
                if (cmdLine != null)
                {
                    //改行コードを削る
                    cmdLine = cmdLine.TrimEnd('\r');

                    //カンマ区切りにする
                    cmds = cmdLine.Split(',');

                    //コマンドによる分岐
                    if (cmds[0].StartsWith("ComPort") && cmds.Length >= 2)
                    {
                        //外部向けポート指定を保存
                        portName = cmds[1];

                        //ポート指定を評価、オープン確認
                        if (_commBase != null)
                        {
                            // The old port is disposed before the new one is tried. portCheck
                            // assigns _commBase only when the port opens, so after a failure there
                            // is no port until the next ComPort.
                            _commBase.Dispose();
                            _commBase = null;
                        }
                        // For example, "ComPort,5" opens COM5 and "ComPort,TCP/host:50000"
                        // connects over TCP; the answer is OK or NG.
                        resultMsg = portCheck(portName, ref _commBase);
                    }
                    else if (cmds[0].StartsWith("Detect") && cmds.Length == 2)
                    {
                        // While sampling runs, resultMsg stays NG and nothing is reset.
                        if (_commAircon != null && _commAircon.IsSampling())
                        {
                            //サンプリング中ならエラー応答
                        }
                        else
                        {
                            //ログクリア
                            _detectLog.Clear();

                            if(_commAircon != null) {
                                // The current protocol's port is closed before detectProtocol
                                // reuses or replaces the object.
                                _commAircon.PortClose(false);
                            }

                            //通信プロトコル判別                        
                            resultMsg = detectProtocol(cmds[1], ref _commAircon, ref _detectLog);

                            //サンプリング準備
                            if (!"?".Equals(resultMsg) && !_commAircon.PrepareSampling(ref _workingSampInfo, ref _detectLog))
                            {
                                // detectProtocol leaves _commAircon null when it returns "?", so
                                // the short-circuit above keeps PrepareSampling from running in
                                // that case; a failed preparation also reports "?".
                                resultMsg = "?";
                            }

                            try {
                                // The file is rewritten on every Detect that produced lines. It is
                                // written in Shift_JIS to the current directory, not to _basePath,
                                // and its header carries the version, the port and the detection
                                // sequence.
                                if (_detectLog != null && _detectLog.Count > 0)
                                {
                                    //ファイル書き込み
                                    Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                                    Encoding enc = Encoding.GetEncoding("Shift_JIS");

                                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(Directory.GetCurrentDirectory() + "\\" + DETECT_LOG_FILE, false, enc))
                                    {
                                        sw.WriteLine("Dchecker3 Ver." + ver + " PORT=" + portName + " [" + cmds[1] + "]");
                                        foreach (string line in _detectLog)
                                        {
                                            sw.WriteLine(line);
                                        }
                                    }
                                }
                            } catch (Exception) {
                                //ファイル出力に失敗してもアプリ終了はしない
                            }
                            // Cleared again so that lines from this run do not carry into the next
                            // one.
                            _detectLog.Clear();
                        }
                    }
                    else if (cmds[0].StartsWith("SetInfo"))
                    {
                        //サンプリング情報の書き換え
                        SamplingInfo newSampInfo = (SamplingInfo)_commUdpSvr.ReceiveObject(typeof(SamplingInfo).Name, 5000);
                        // SetInfo reads a serialized SamplingInfo sent right after the command,
                        // waiting up to 5000 ms. If none arrives the old info stays, and the empty
                        // resultMsg means no text reply is sent.
                        if (newSampInfo != null)
                        {
                            _workingSampInfo = newSampInfo;
                        }
                        resultMsg = "";
                    }
                    else if (cmds[0].StartsWith("GetInfo"))
                    {
                        // A null CustomerInfo is taken to mean the info is not loaded yet, so the
                        // saved info in _basePath is read first when the file provides one.
                        if (_workingSampInfo.CustomerInfo == null)
                        {
                            loadSampInfo();
                        }
                        _commUdpSvr.SendObject(_workingSampInfo, 5000);
                        resultMsg = "";
                    }
                    else if (cmds[0].StartsWith("SampStart"))
                    {
                        //サンプリング開始
                        if (_commAircon != null)
                        {
                            // Clearing the timestamp keeps logging from acting on results left
                            // from the previous run until GetResult supplies new ones.
                            _workingSampData.Timestamp = "";
                            _workingSampData.Data.Clear();
                            _commAircon.StartSampling(ref _workingSampInfo);
                            resultMsg = "OK";
                        }
                    }
                    else if (cmds[0].StartsWith("SampStop"))
                    {
                        //サンプリング停止
                        if (_commAircon != null)
                        {
                            _commAircon.StopSampling();
                        }
                        resultMsg = "OK";
                    }
                    else if (cmds[0].StartsWith("LogStart"))
                    {
                        //ロギング開始
                        if (_commAircon != null && cmds.Length == 3)
                        {
                            //ロガーフォルダをクリア
                            if (clearFolder())
                            {
                                //ロギング情報セット
                                int.TryParse(cmds[1], out _workingSampInfo.LogInterval);
                                // TryParse writes 0 on bad text: with LogInterval 0 the loop never
                                // writes data, and with LogPeriod 0 there is no end time. For
                                // example, "LogStart,10,3600" logs one sample every 10 s for an
                                // hour.
                                long.TryParse(cmds[2], out _workingSampInfo.LogPeriod);

                                //サンプリング再開（起動）
                                _workingSampInfo.Reset();
                                // Sampling is restarted so that logged samples come from a fresh
                                // run begun after the folder was cleared.
                                _commAircon.StartSampling(ref _workingSampInfo);

                                //ロギング開始
                                isLoggingMode = true;
                                resultMsg = "OK";
                            }
                            else
                            {
                                // The log folder could not be recreated, so logging is not
                                // started.
                                resultMsg = "DATAERR";
                            }
                        }
                    }
                    else if (cmds[0].StartsWith("LogStop"))
                    {
                        //ロギング停止
                        if (_commAircon != null)
                        {
                            // Only the flag is set here; the next pass of the loop saves the info
                            // and leaves logging mode.
                            _workingSampInfo.LoggingDone = true;
                            resultMsg = "OK";
                        }
                    }
                    else if (cmds[0].StartsWith("LogStatus"))
                    {
                        //ロギング状態

                        //まだロギング中なら
                        if (isLoggingMode && !_workingSampInfo.LoggingDone)
                        {
                            resultMsg = "1";
                        }
                        else
                        {
                            resultMsg = "0";
                        }

                        //ロギング終了時刻セット
                        resultMsg += "," + _workingSampInfo.LogEndTime;
                    }
                    else if (cmds[0].StartsWith("GetData") && cmds.Length == 2)
                    {
                        //データ取得
                        SamplingData sd = searchSampData(cmds[1]);
                        // sd is null when the key is malformed or nothing matches, and it is
                        // passed to SendObject as it is; the object is the only reply.
                        _commUdpSvr.SendObject(sd, 5000);
                        resultMsg = "";
                    }

                    //応答
                    if (cmdLine != null && !string.IsNullOrEmpty(resultMsg))
                    {
                        // For example, SampStart with a protocol present answers "SampStart,OK\r";
                        // SetInfo, GetInfo and GetData set resultMsg empty so that their only
                        // reply is the object.
                        string response = cmds[0] + "," + resultMsg + "\r";
                        _commUdpSvr.SendString(response, false);
                    }
                }
                // Refreshed on every pass so callers see the UDP model's latest error text.
                ErrorMessage = _commUdpSvr.ErrorMessage;
                Thread.Sleep(10);
            }
        }


        /// <summary>
        /// 通信ポート接続確認
        /// </summary>
        private string portCheck(string portNum, ref CommModelBase comm)
        {
            // The marker is stripped before parsing, so "3[BTSC]" opens COM3 and sets _existBtsc.
            _existBtsc = portNum.EndsWith("[BTSC]");
            portNum = portNum.Replace("[BTSC]", "");
            
            // Used as the TCP port when the address has no colon part.
            int port = CommProtocolBase.RPI_PORT_NUMBER;
            string resultMsg = "NG";

            if (portNum.StartsWith("TCP"))
            {
                //PC-I/F net
                _comPort = portNum;

                //TCP/IP
                try
                {
                    //「TCP」「127.0.0.1」「50000」。「/portname」は省略可
                    string[] sArrayAddress = _comPort.Split(new char[] { '/', ':' },StringSplitOptions.RemoveEmptyEntries);

                    // Splitting on '/' and ':' with empty entries dropped turns "TCP/host:50000"
                    // into TCP, host and 50000, so index 1 is the host and index 2 the port; a bad
                    // port text leaves 0 from TryParse.
                    if (portNum.Contains(":"))
                        Int32.TryParse(sArrayAddress[2], out port);  

                    //Ipv4/6に対応
                    TcpIpCommModel CommNet = new TcpIpCommModel();
                    // Waits up to 12000 ms; comm is assigned only after a successful connect, so a
                    // failure leaves the caller's reference unchanged.
                    if (CommNet.Connect(sArrayAddress[1], port, 12000))
                    {
                        resultMsg = "OK";
                        comm = CommNet;
                    }
                }
                catch (Exception)
                {
                    resultMsg = "NG";
                }
            }
            else if (!Int32.TryParse(portNum, out port))
            {
                // The text is neither a TCP address nor a number, so nothing is opened.
                resultMsg = "NG";
            }
            else
            {
                // _comPort is set before the open is tried, so a failed open still changes the
                // name that later detection uses.
                _comPort = "COM" + portNum;

                //COM
                try{
                    SerialCommModel ser = new SerialCommModel();
                    //よく分からないけどオープンしてもクローズしてもUnauthorizedが消えない時があるので
                    //予めクローズして追い出しておく
                    ser.Close();   
                    //ここでポート番号やボーレートを適当にいじっても無駄
                    //UIモデルから引き継がれてきた空間では強制的に57600になってしまう
                    ser.Open(_comPort, 9600, 8, System.IO.Ports.Parity.None, System.IO.Ports.StopBits.One, 200);   
                    // The port is opened at 9600 baud, 8 data bits, no parity, one stop bit and a
                    // 200 ms timeout; only an open port is handed back.
                    if (ser.IsOpen())
                    {
                        resultMsg = "OK";
                        comm = ser;     //ポートが開いたら設定する
                    }
                    else
                    {
                        resultMsg = "NG";
                    }
                }catch(Exception)
                {
                    resultMsg = "NG";
                }
            }
            return resultMsg;
        }

        
        /// <summary>
        /// Tries protocols in the order of the sequence characters and keeps the first one
        /// TryDetect accepts, so "AI" tries A and then I. It returns that letter, or "?" with
        /// retComm disposed and set to null.
        /// </summary>
        private string detectProtocol(string detectSeq, ref CommProtocolBase retComm, ref ArrayList logArr)
        {
            if (string.IsNullOrEmpty(detectSeq))
            {
                // An empty sequence falls back to the shared automatic detection string.
                detectSeq = CommModelBase.AUTO_DETECT_CMD;
            }
            string ret = "?";

            //指定文字列に含まれる通信方式文字列をすべて試す
            for (int i = 0; i < detectSeq.Length; i++)
            {
                string protocol = detectSeq.Substring(i, 1);
                
                //通信方式ごとの通信クラスインスタンスを用意（インスタンス生成時に個別通信ポートクローズ）
                if (protocol.Equals("I"))
                {
                    // An object of the right type is reused; otherwise a new one is built on
                    // _comPort and replaces the reference.
                    if (retComm == null || retComm.GetType() != typeof(CommProtocolI))
                    {
                        retComm = new CommProtocolI(_comPort);
                    }
                }
                else if (protocol.Equals("M"))
                {
                    if (retComm == null || retComm.GetType() != typeof(CommProtocolM))
                    {
                        retComm = new CommProtocolM(_comPort);
                    }
                }
                else if (protocol.Equals("S"))
                {
                    if (retComm == null || retComm.GetType() != typeof(CommProtocolS))
                    {
                        retComm = new CommProtocolS(_comPort);
                    }
                }
                else
                {
                    if (retComm == null || retComm.GetType() != typeof(CommProtocolA))
                    {
                        // Any character other than I, M or S selects protocol A.
                        retComm = new CommProtocolA(_comPort);
                    }
                }

                //通信ポートのインスタンスを渡す
                retComm.SetCommModel(_commBase);

                //通信方式を判別
                bool blnChecked = false;
                // Each candidate gets the current _commBase from ComPort before TryDetect runs. On
                // success, the letter and the version-check flag are recorded in the shared
                // sampling info.
                if (retComm.TryDetect(protocol, out blnChecked, ref logArr,_existBtsc))
                {
                    _workingSampInfo.BlnSoftVerChk = blnChecked;
                    _workingSampInfo.Protocol = protocol;
                    ret = protocol;
                    break;
                }
            }

            //不一致だったならNewした物はDisposeする
            if (ret == null || "?".Equals(ret))
            {
                //メモリリークしないように解放
                retComm.Dispose();

                //Disposeだけでなく、nullを入れないと、COMモードやNetモードの切り替え時に、
                //モードが変わらないのにもかかわらずMainLoop内の処理で一から検出する場合に
                //前回のが残っているため、検出自体はしようとするが他の処理が検出済と思って
                //そこから先の処理が止まってしまう。
                retComm = null;
            }

            return ret;
        }


        private void saveSampInfo()
        {
            // Writes the shared info into _basePath; this is called after every written sample and
            // when logging ends.
            FileIO.GetInstance().WriteSampInfo(_workingSampInfo, _basePath);
        }

        private void loadSampInfo()
        {
            // A null result from the read leaves the current info in place.
            SamplingInfo loadedSampInfo = FileIO.GetInstance().ReadSampInfo(_basePath);
            if (loadedSampInfo != null)
            {
                _workingSampInfo = loadedSampInfo;
            }
        }

        /// <summary>
        /// サンプリングデータをフォルダに保存
        /// </summary>
        /// <param name="si"></param>
        /// <param name="sd"></param>
        /// <returns></returns>
        private bool logging(ref SamplingInfo si, ref SamplingData sd)
        {
            // While startTime stays MaxValue (either timestamp empty), the period check below is
            // skipped and logging does not end by time.
            DateTime startTime = DateTime.MaxValue;
            DateTime currentTime = DateTime.MinValue;

            if (!string.IsNullOrEmpty(si.LogStartTime) && !string.IsNullOrEmpty(sd.Timestamp))
            {
                startTime = FileIO.GetDateTime(si.LogStartTime);
                currentTime = FileIO.GetDateTime(sd.Timestamp);
            }

            // The next sample is due LogCounter × LogInterval seconds after the start, measured by
            // the sample's own timestamp. For example, with interval 10 and counter 3 the span is
            // 30, so the first sample stamped at least 30 s after LogStartTime is written and the
            // counter becomes 4.
            double span = si.LogCounter * si.LogInterval;
            if (currentTime >= startTime.AddSeconds(span))
            {
                //ファイルI/O
                FileIO.GetInstance().WriteSampData(si, sd, _basePath);

                si.LogCounter++;
                si.LogEndTime = sd.Timestamp;
                saveSampInfo();                
            }

            // LogEndTime is the stamp of the last written sample; with LogPeriod 3600, logging
            // ends once a written sample is an hour or more past the start, and with LogPeriod 0
            // it never ends here.
            DateTime endTime = FileIO.GetDateTime(si.LogEndTime);
            if (si.LogPeriod > 0 && startTime < DateTime.MaxValue && endTime >= startTime.AddSeconds(si.LogPeriod))
            {
                return false;    //ロギング時間終了
            }

            return true;
        }


        private bool clearFolder()
        {
            bool clear = false;

            //ロギングフォルダ以下を削除して再作成
            try
            {
                if (Directory.Exists(_basePath))
                {
                    // Deletion errors are ignored and only the recreation below decides the
                    // result, so a folder that could not be removed but still exists still counts
                    // as cleared.
                    Directory.Delete(_basePath, true);
                }
            }
            catch (Exception)
            {
                //ファイルやらフォルダに例外が発生していても次に進む
            }

            try
            {
                Directory.CreateDirectory(_basePath);
                clear = true;
            }
            catch (Exception)
            {
                //例外が発生していても処理終了はできない。
            }

            return clear;

        }

        /// <summary>
        /// サンプリングデータを探して返す
        /// </summary>
        private SamplingData searchSampData(string searchKey)
        {
            // The key must have the 14-character yyyyMMddHHmmss shape; any other length returns
            // null.
            if (searchKey.Length != "yyyyMMddHHmmss".Length)
            {
                return null;
            }

            // A key starting with 9 asks for a copy of the live working data instead of a file.
            if (searchKey.StartsWith("9")) {   //このコマンドでコピーしたSamplingDataオブジェクトをそのまま応答してくる
                return _workingSampData.Clone();
            }

            DateTime dt = FileIO.GetDateTime(searchKey);

            while (true)
            {
                searchKey = FileIO.SafeDateTimeToTimeStampString(dt, false); //"20xxyymmddHHMMSS"
                // Files are grouped into one folder per hour, named yyyyMMdd-HH under _basePath.
                string dir = "\\" + searchKey.Substring(0, 8) + "-" + searchKey.Substring(8, 2);

                dir = _basePath + dir;

                //なかったら空を応答
                if (!Directory.Exists(dir))
                {
                    // The first missing hour folder ends the search, even if folders exist for
                    // later hours.
                    break;
                }

                //yyyyMMddHHmmss_SamplingData.dat

                string tmpSearchKey = new string('?', "yyyyMMddHHmmss".Length) + "_";
                // The pattern matches any 14 characters followed by _SamplingData.dat.
                string[] fileList = Directory.GetFiles(dir, tmpSearchKey + "SamplingData.dat");
                foreach (string filePath in fileList)
                {
                    //見つけた！
                    string foundFile = Path.GetFileName(filePath);

                    // Returns the first file, in GetFiles order, whose leading timestamp is at or
                    // after the key. The string comparison works because both sides are
                    // fixed-width digit strings.
                    if (foundFile.Substring(0, "yyyyMMddHHmmss".Length).CompareTo(searchKey) >= 0)
                    {
                        return FileIO.GetInstance().ReadSampData(_workingSampInfo, "", Path.GetDirectoryName(filePath) + "\\" + foundFile).Clone();
                    }
                }

                //翌時間へ
                dt = dt.AddHours(1.0);
                searchKey = FileIO.SafeDateTimeToTimeStampString(dt, false);
                // Moves to the next hour with minutes and seconds set to zero: a key at HH:30:15
                // with no later file there continues at (HH+1):00:00, so every file in later
                // folders qualifies.
                searchKey = searchKey.Substring(0, 10)+"0000";
                dt = FileIO.GetDateTime(searchKey);

            }

            return null;
        }

        #region ログビューアのコールバック　SubFormViewパターン

        /// <summary>
        /// Must be called on a thread with a synchronization context, such as the UI thread,
        /// because the scheduler is taken from it. The viewer call runs later on that context, and
        /// nothing happens if no protocol has been detected.
        /// </summary>
        public void ShowLogViewer()
        {
            // UIスレッドで実行する
            var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();

            Task.Factory.StartNew(() =>
            {

                if (_commAircon != null)
                {
                    _commAircon.ShowLogViewer();
                }
            }, CancellationToken.None, TaskCreationOptions.None, uiScheduler);
            

        }

        public void CloseLogViewer()
        {
            if (_commAircon != null)
            {
                _commAircon.CloseLogViewer();
            }
        }
        public bool IsShowingLogViewer()
        {
            return (_commAircon != null && _commAircon.IsShowingLogViewer());
        }
        #endregion

        /// <summary>
        /// The finalizer runs the same shutdown as Terminate, so the loop and ports are released
        /// even without an explicit call.
        /// </summary>
        ~CommMain()
        {
            Terminate();
        }
    }
}
