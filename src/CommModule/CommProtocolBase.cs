/*
 * Drives one link to an air conditioner, serial or TCP/IP, through the CommModelBase set by
 * SetCommModel, and turns its replies into timed sampling data. TryDetect and PrepareSampling each
 * open the port, exchange commands and close it again. PrepareSampling also replaces _sampCommands
 * with only the commands that got a reply. StartSampling then runs a background loop: each cycle
 * sends those commands through sampling() and queues a SamplingData that GetResult takes out.
 * _sampLimitTime paces the loop, and IsSamplingTimeout reads it to cut a cycle short. Subclasses
 * supply framing, retries, key derivation and payload extraction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;   // for Task.Factory.StartNew

using Dchecker.Models;



namespace Dchecker.CommModule {

    /// <summary>
    /// Subclasses set _config and _portName in their constructors; every public method returns
    /// early or false until SetCommModel has supplied _commBase.
    /// </summary>
    public abstract class CommProtocolBase : IDisposable {

        // attr.
        protected CommModelBase    _commBase   = null;
        /// <summary>
        /// Holds the serial settings, retry counts, timeouts and the detect and sampling command
        /// strings; PortOpen reads it without a null check.
        /// </summary>
        protected CommProtocolConfigBase _config   = null;
        protected SamplingInfo     _sampInfo   = null;
        /// <summary>
        /// Synchronized because the sampling task enqueues while GetResult dequeues on another
        /// thread.
        /// </summary>
        protected Queue            _dataQueue  = Queue.Synchronized( new Queue() );
        /// <summary>
        /// Passed to PortOpen by TryDetect, PrepareSampling and the sampling task; for TCP it is
        /// also the fallback host when the name holds no host part.
        /// </summary>
        protected string           _portName;

        protected const int         SAMPLING_INTERVAL = 5000;   // msec
        /// <summary>
        /// A new source is created on each StartSampling; StopSampling and Dispose cancel it.
        /// </summary>
        protected CancellationTokenSource  _tokenSource = null;
        /// <summary>
        /// Set by the task itself when it starts and cleared when its loop exits; StartSampling
        /// returns early while it is true.
        /// </summary>
        protected bool              _samplingTaskRunning = false;
        /// <summary>
        /// DateTime.MaxValue means no sampling is running; otherwise it is the end of the current
        /// cycle and the start of the next one.
        /// </summary>
        protected DateTime          _sampLimitTime = DateTime.MaxValue;

        /// <summary>
        /// Default TCP port, used when the port name carries no third piece after splitting.
        /// </summary>
        public const int            RPI_PORT_NUMBER = 50000;
        public const string         RPI_AP_LONG_NAME = "NextChecker_RPi";
        public const string         RPI_AP_SHORT_NAME = "NC_RPi";

        /// <summary>
        /// Keyed by makeKeyByCommand; PrepareSampling first fills it from the config and then
        /// replaces it with the commands that got a reply.
        /// </summary>
        protected Dictionary<int, SamplingCommand>  _sampCommands = new Dictionary<int, SamplingCommand>();
        /// <summary>
        /// Array keys compare by reference, so a lookup only hits with the same array instance;
        /// PrepareSampling stores each pair under the Command array of the clone that it also puts
        /// into _sampCommands, so sampling() finds it through cmd.Command.
        /// </summary>
        protected Dictionary<byte[], byte[]> _requestResponsePair = new Dictionary<byte[], byte[]>();
        /// <summary>
        /// 0 means no stop point; otherwise the key of the first indoor command that a "@" cycle
        /// skipped for lack of time.
        /// </summary>
        protected int               _lastKey = 0;



        /// <summary>
        /// Fills _sampInfo with unit counts and addresses while the port is open; a false return
        /// makes PrepareSampling give up.
        /// </summary>
        protected abstract bool prepareSampling();
        /// <summary>
        /// Sends one command and returns the reply, or null when none was accepted; CommProtocolM
        /// appends a checksum unless noBcc, retries, and stops early once IsSamplingTimeout is
        /// true.
        /// </summary>
        protected abstract byte[] sendReceive( byte[] command, int recvLen=0, bool noBcc=false );
        /// <summary>
        /// Used for the "@" probe in TryDetect and for the memory reads in softVerChkProcess, where
        /// resLen is the expected reply length.
        /// </summary>
        protected abstract byte[] sendReceiveByLR( byte[] command, int recvLen=0, bool noBcc=false, int resLen=0 );
        /// <summary>
        /// Must be computed the same way as makeKeyByResponse, because the fill-in step in
        /// sampling() matches command entries against table keys made from replies.
        /// </summary>
        protected abstract int makeKeyByCommand( SamplingCommand sc );
        protected abstract int makeKeyByResponse( byte[] response );
        /// <summary>
        /// Produces the payload stored in the result table under the reply's key.
        /// </summary>
        protected abstract void copyResponse( byte[] response, out byte[] result );



        /// <summary>
        /// Call this before any port or sampling method.
        /// </summary>
        public void SetCommModel( CommModelBase comm ) {
            _commBase = comm;
        }

        public SamplingInfo SampInfo {
            get { return _sampInfo; }
            set { _sampInfo = value;    }
        }

        public bool IsSamplingTaskRunning() {
            return _samplingTaskRunning;
        }

        // default constructor禁止
        protected CommProtocolBase() {}



        /*
         * パブリックメソッド
         */

        /// <summary>
        /// 通信ポートを開く
        /// </summary>
        /// <param name="pn">ポート名</param>
        /// <param name="waitOpen">本メソッド内でポートOpenにかける時間</param>
        /// <param name="existBtsc">BLE-SC器対応の場合 true, デフォルトfalse</param>
        /// <returns>成否, falseで返ったら 0.5 秒以上待ってからのリトライがいいと思う</returns>
        public bool PortOpen( string pn, int waitOpen=200, bool existBtsc=false ) {
            // For TCP the port name is split on '/' and ':'; for serial it is passed to Open
            // unchanged.
            bool res = false;

            if ( _commBase == null ) return false;

            // An open serial port is closed first, so the settings from _config always apply on
            // reopening.
            if ( _commBase is SerialCommModel) {
                SerialCommModel sc = (SerialCommModel)_commBase;
                if ( sc.IsOpen() ) {
                    sc.Close();
                }
                res = sc.Open( pn, _config.BaudRate, _config.DataBits, _config.Parity, _config.StopBits, 200 );
            } else if ( _commBase is TcpIpCommModel ) {
                TcpIpCommModel tc = (TcpIpCommModel)_commBase;
                int port = RPI_PORT_NUMBER;
                // Example: "x/host:1234" gives ["x","host","1234"], so the address is "host" and
                // the port 1234; without ':' the port stays 50000, and a non-numeric third piece
                // leaves it 0, since TryParse writes 0 on failure.
                string[] names = pn.Split( new char[] { '/', ':' }, StringSplitOptions.RemoveEmptyEntries);
                if ( pn.Contains(":") && names.Length > 2 ) int.TryParse( names[2], out port );
                string addr = _portName;    // default
                if ( names.Length > 1 ) addr = names[1];
                // An existing connection is reused; res is whatever Connected reports afterwards.
                if ( tc.Connected() == false ) {
                    tc.Connect( addr, port, CommTimers.TcpConnectTimeout );
                }
                res = tc.Connected();
            }

            // Adapter handshake: send "$$$" and expect a reply starting with "CMD", then send
            // "U,<baud>,<parity letter>\r" and expect "AOK". Example: 9600 baud with even parity
            // sends "U,9600,E\r"; parities other than Odd and Even send "N". ReceiveBytes(0)
            // around each exchange drops stale bytes. A failed step returns false with the port
            // still open.
            if ( existBtsc && res ) {
                string resp;
                _commBase.ReceiveBytes(0);
                _commBase.SendString("$$$", true);
                resp = _commBase.ReceiveString( 3, null, CommTimers.BtscRespTimeout );
                _commBase.ReceiveBytes(0);
                if ( resp == null || !resp.StartsWith("CMD") ) return false;
                string cmd = "U," + _config.BaudRate.ToString() + ",";
                if ( _config.Parity == System.IO.Ports.Parity.Odd ) {
                    cmd += "O";
                } else if ( _config.Parity == System.IO.Ports.Parity.Even ) {
                    cmd += "E";
                } else {
                    cmd += "N";
                }
                cmd += "\r";
                _commBase.SendString( cmd, true );
                resp = _commBase.ReceiveString( 3, null, CommTimers.BtscRespTimeout );
                _commBase.ReceiveBytes(0);
                if ( resp == null || !resp.StartsWith("AOK") ) {
                    return false;
                }
            }
            return res;
        }


        /// <summary>
        /// ポートを閉じる
        /// </summary>
        /// <param name="force"></param>
        public void PortClose( bool force = false ) {
            // Pending received bytes are drained first. A TCP link stays connected unless force is
            // set, and PortOpen then reuses it.
            if ( _commBase == null ) return;
            _commBase.ReceiveBytes(0);
            if ( _commBase is SerialCommModel) {
                ((SerialCommModel)_commBase).Close();
            } else if ( _commBase is TcpIpCommModel ) {
                if (force) {
                    _commBase.Dispose();
                }
            }
        }


        /// <summary>
        /// ポートの現在の状態を返す
        /// </summary>
        /// <returns>true=open, false=close or error.</returns>
        public bool PortStatus() {
            bool res = false;
            if ( _commBase == null ) return res;

            // Any other model type reports false.
            if ( _commBase is SerialCommModel ) {
                res = ((SerialCommModel)_commBase).IsOpen();
            } else if ( _commBase is TcpIpCommModel ) {
                res = ((TcpIpCommModel)_commBase).Connected();
            }
            return res;
        }

        /// <summary>
        /// コマンド送信
        /// </summary>
        /// <param name="send"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public int SendCommand( byte[] sendData, int len ) {
            // Returns the count that SendBytes reports, or 0 without a comm model; CommProtocolM's
            // sendReceive treats anything other than the full length as a failed send.
            int sentLen = 0;
            if ( _commBase != null ) {
                sentLen = _commBase.SendBytes( sendData, len, false );
            }
            return sentLen;
        }


        /// <summary>
        /// 空調機からの返答受信
        /// </summary>
        /// <param name="len">期待する受信バイト数</param>
        /// <param name="delm">区切文字列</param>
        /// <param name="timeOut">受信待ちのタイムアウト時間</param>
        /// <returns>受信結果</returns>
        public byte[] ReceiveResponse( int len, object delm=null, int timeOut=0 ) {
            // Returns null when no comm model is set.
            if ( _commBase != null ) {
                return _commBase.ReceiveBytes( len, delm, timeOut );
            }
            return null;
        }



        /// <summary>
        /// [チェッカー通信設定]画面「プロトコル自動検出」用メソッド
        /// </summary>
        /// <param name="LcommandDetect">L-command検出フラグ</param>
        /// <param name="crrProtocol">現設定プロトコル</param>
        /// <returns>true=通信確立</returns>
        public bool TryDetect( string crrProtocol, out bool LcommandDetect, ref ArrayList logArr, bool existBtsc=false ) {
            // Logging stays on for this call; the log is copied into logArr and switched off again
            // even when the port fails to open, so logArr must not be null.
            LcommandDetect = false;
            bool res = false;

            if( _commBase == null ) return false;

            _commBase.CommLogEnabled = true;

            // ポートを開く
            if ( PortOpen( _portName, CommTimers.TcpConnectTimeout, existBtsc ) ) {
                try {
                    // 空調機の型式を読み通信確認
                    SamplingCommand sc = new SamplingCommand();
                    // Parses the DetectCommand string into bytes and fills sc with its response
                    // length and checksum flag.
                    byte[] detectCmd = CommProtocolConfigBase.GetCommand( _config.DetectCommand, ref sc );
                    byte[] recv;
                    _commBase.ReceiveBytes(0);   // 受信データクリア
                    // AddBcc is inverted into sendReceive's noBcc flag.
                    recv = sendReceive( detectCmd, sc.ResponseLength, !sc.AddBcc );
                    // res becomes true only when a reply matches the DetectResponse pattern.
                    if ( recv != null && CommProtocolConfigBase.CheckResponse( _config.DetectResponse, recv ) ) {
                        res = true; // とりあえず受信成功したらOK
                    }

                    // プロトコル選択が@の場合L command実施
                    if ( "@".Equals(crrProtocol) ) {
                        byte[] lCmd = new byte[] { 0x02, 0x4C };
                        byte[] recvL = sendReceiveByLR( lCmd, 0, false, 6 );
                        if ( recvL != null && recvL.Length >= 5 ) {
                            if ( recvL[0]==0x4C && recvL[1]==0x04 && recvL[2]==0x41 && recvL[3]==0x01 && recvL[4]==0x17 ) {
                                LcommandDetect = true;
                            }
                        }
                    }
                } finally {
                    // ポートを閉じる
                    PortClose();
                }
            }
            logArr.AddRange( _commBase.GetCommLog().ToArray() );
            _commBase.CommLogEnabled = false;
            return res;
        }



        /// <summary>
        /// [チェッカー通信設定]画面「送信対象一覧作成」用メソッド<br/>
        /// 空調機に実施したコマンドと受信レスポンスのリストに
        /// 空調機の接続ユニット数やユニットアドレスを SamplingInfo オブジェクトに追加して返す
        /// </summary>
        /// <returns>true=成功</returns>
        public bool PrepareSampling( ref SamplingInfo si, ref ArrayList logArr ) {
            // Like TryDetect, runs with the comm log on and copies the log to logArr on the way
            // out.
            bool res = false;

            if( _commBase == null ) return false;
            _commBase.CommLogEnabled = true;

            // Stored so that prepareSampling and the later sampling cycles work on the caller's
            // object.
            _sampInfo = si;

            // サンプリングコマンド設定をロード
            _sampCommands.Clear();
            foreach( string cmdStr in _config.SampCommands ) {
                SamplingCommand sc = new SamplingCommand();
                CommProtocolConfigBase.GetCommand( cmdStr, ref sc );
                // Key of the unaddressed template, before any unit address is written in.
                sc.Key = makeKeyByCommand(sc); // preprocess
                if ( _sampCommands.ContainsKey( sc.Key ) == false ) {
                    _sampCommands.Add( sc.Key, sc );
                }
            }

            // ポートを開く
            if ( PortOpen( _portName, CommTimers.TcpConnectTimeout, false ) ) {
                // One deadline covers all the probing; once it passes, each remaining command is
                // skipped unsent and left out of the new command list.
                DateTime deadline = DateTime.Now.AddMilliseconds( CommTimers.TryDetectTimeout );
                // Holds the high nibble of Command[2] for kind 4 or 5 commands. Example: after a
                // kind 4 command whose third byte is 0xA3 adds 0xA0, any later command whose third
                // byte lies in 0xA0–0xAF is skipped.
                List <byte> bcastListen = new List<byte>(); // @の場合ブロードキャストしないユニット管理
                Queue indoorAddr = new Queue();
                Queue boostAddr = new Queue();
                Queue adrIn = null;
                Queue adrB = null;
                try {
                    // プロトコル字のユニット数情報の準備を依頼
                    if ( prepareSampling() == false ) {
                        return false;
                    }
                    // 必須コマンド
                    Dictionary<int, SamplingCommand> nextCommList = new Dictionary<int, SamplingCommand>();

                    // サンプリングが送信するユニットアドレスのキューを作成しておく
                    if ( _sampInfo.IndoorUnitAdr.Count > 0 ) {
                        foreach ( byte ch in _sampInfo.IndoorUnitAdr ) {
                            indoorAddr.Enqueue( ch );
                        }
                    }
                    if ( _sampInfo.BoostUnitAdr.Count > 0 ) {
                        foreach( byte ch in _sampInfo.BoostUnitAdr) {
                            boostAddr.Enqueue( ch );
                        }
                    }

                    // コマンド送信・受信サイクル開始
                    _requestResponsePair.Clear();
                    foreach ( SamplingCommand nextComm in _sampCommands.Values ) {
                        // Command[2] is the first byte after length and protocol; protocol S's
                        // two-byte commands have none.
                        byte nextCommKind = (byte)(nextComm.Command.Length > 2 ? nextComm.Command[2] & 0xF0 : 0);
                        if ( bcastListen.Contains( nextCommKind ) ) continue;

                        // Cloned so that writing unit addresses never changes the template in
                        // _sampCommands.
                        SamplingCommand sc = nextComm.Clone();
                        // Fresh copies of the queues for each command.
                        adrIn = new Queue( indoorAddr );
                        adrB = new Queue( boostAddr );
                        bool skipToNextComm = false;
                        while ( true ) {   // 次が無くなるまで
                            if ( DateTime.Now >= deadline ) {
                                skipToNextComm = true;
                                break;
                            }

                            // 室内機ユニットアドレス指定の場合
                            if ( isIndoorAdrCommand( sc ) ) {
                                if ( adrIn.Count > 0 ) {
                                    setUnitAdrToCommand( ref sc.Command, (byte)adrIn.Dequeue() );
                                } else {
                                    // 室内機コマンドでアドレス指定が全て済んだら次のコマンドへ
                                    skipToNextComm = true;
                                    break;
                                }
                            } else if ( isBoostAdrCommand(nextComm) ) {
                                if ( adrB.Count > 0 ) {
                                    setUnitAdrToCommand( ref sc.Command, (byte)adrB.Dequeue() );
                                } else {
                                    // ブースターコマンドでアドレス指定が全て済んだら次のコマンドへ
                                    skipToNextComm = true;
                                    break;
                                }
                            }

                            // Drops stale bytes before the send.
                            _commBase.ReceiveBytes(0);

                            // コマンド送信
                            byte[] recv = sendReceive( sc.Command, sc.ResponseLength );

                            // 応答が無ければ次のコマンドに進む
                            if ( recv == null ) break;

                            // 次回用コマンドを登録
                            SamplingCommand scm = new SamplingCommand();
                            // Cloned after the address was written, so each addressed variant
                            // becomes its own entry; a repeated key keeps the first.
                            scm = sc.Clone();
                            scm.Key = makeKeyByCommand( scm );  // postprocess
                            if ( nextCommList.ContainsKey( scm.Key ) == false ) {
                                nextCommList.Add( scm.Key, scm );
                            }

                            // コマンドとレスポンスのペアを保存しておく
                            if ( _requestResponsePair.ContainsKey( scm.Command ) ) {
                                _requestResponsePair[scm.Command] = recv;
                            } else {
                                _requestResponsePair.Add( scm.Command, recv);
                            }

                            // 室内機ユニットアドレスが複数あるとき
                            if ( sc.CommandKind == CommandKind.TypeC ) {
                                if ( isIndoorAdrCommand( sc ) && (adrIn.Count > 0) ) continue;
                                if ( isBoostAdrCommand( nextComm ) && (adrB.Count > 0) ) continue;
                            }

                            // A continuing reply lets makeNextCommand rewrite the command and, for
                            // TypeC, restarts the address queues. A reply that is neither
                            // continuing nor an address reply ends this command.
                            if ( isContinuousResponse( sc,  recv ) ) {  // @プロトコルが代表的
                                // 次のコマンド準備
                                makeNextCommand( ref sc.Command );

                                // 室内機ユニットアドレスを戻す
                                if ( sc.CommandKind == CommandKind.TypeC ) {
                                    adrIn = new Queue( indoorAddr );
                                    adrB = new Queue( boostAddr );
                                }
                            } else if ( isAdrResponse( recv ) == false ) {
                                skipToNextComm = true;
                                break;
                            }
                        }
                        // Only the exit on a missing reply leaves skipToNextComm false, so that is
                        // the only path that records a kind 4 or 5 command's nibble in
                        // bcastListen.
                        if ( skipToNextComm ) continue;
                        if ( (nextComm.CommandKind == 4) || (nextComm.CommandKind == 5) ) {
                            if ( bcastListen.Contains( nextCommKind ) == false ) bcastListen.Add( nextCommKind );
                        }
                    }
                    // From now on sampling() sends only the commands that answered here.
                    _sampCommands = nextCommList;
                    res = true;
                } finally {
                    // 本メソッドを抜けるときはポートを閉じる
                    PortClose();
                    indoorAddr = null;
                    boostAddr = null;
                    adrIn = null;
                    adrB = null;
                }
            }
            // Reached only when the port failed to open or probing finished.
            logArr.AddRange( _commBase.GetCommLog().ToArray() );
            _commBase.CommLogEnabled = false;
            return res;
        }



        /// <summary>
        /// 応答に続きがあるか判定する
        /// </summary>
        protected virtual bool isContinuousResponse( SamplingCommand sc, byte[] rsp ) {
            // The reply is not inspected; with the base makeNextCommand, which changes nothing, a
            // TypeA command is sent again until a reply is missing or the deadline passes.
            if ( sc.CommandKind == CommandKind.TypeA ) return true;
            return false;
        }

        protected virtual void makeNextCommand( ref byte[] cmd ) {}

        /// <summary>
        /// Base rule: kind 2 counts as indoor-addressed; CommProtocolM narrows it to two command
        /// codes.
        /// </summary>
        protected virtual bool isIndoorAdrCommand( SamplingCommand sc ) {
            if ( sc.CommandKind == 2 ) return true;
            return false;
        }

        protected virtual bool isBoostAdrCommand( SamplingCommand sc ) {
            if ( sc.CommandKind == 2 ) return true;
            return false;
        }

        /// <summary>
        /// In the base class no reply counts as an address reply, so a reply that is not continuing
        /// ends the command after one send unless TypeC addresses remain.
        /// </summary>
        protected virtual bool isAdrResponse( byte[] rsp ) {
            return false;
        }

        /// <summary>
        /// No-op in the base class; CommProtocolM writes the address into byte 3.
        /// </summary>
        protected virtual void setUnitAdrToCommand( ref byte[] cmd, byte adr ) {}



        /// <summary>
        /// [運転サンプリング]窓 「サンプリング開始」用メソッド。
        /// LoggingUnitChainで選択した空調機ユニットからのデータをサンプリングし、チェーン表示
        /// をアップデート、ログファイルを作成していく処理。
        /// Taskで監視
        /// </summary>
        public void StartSampling( ref SamplingInfo si ) {
            // Only one sampling task runs at a time, but _sampInfo is replaced even while a task
            // is running, and that task then reads the new object.
            if ( _commBase == null ) return;

            _sampInfo = si;
            if ( _samplingTaskRunning ) return;

            // サンプリングタスクを起動
            SortedDictionary <int, byte[]>      prev_result = new SortedDictionary <int, byte[]>();
            _lastKey = 0;   // A-protocolの室内機番号最大値検知用

            // Passing the token to StartNew means a task cancelled before it starts never runs, so
            // neither flag is set.
            _tokenSource = new CancellationTokenSource();
            Task.Factory.StartNew( () => {
                _samplingTaskRunning = true;

                // タスク開始同期
                Stopwatch sw = new Stopwatch();
                // Aligns the first cycle to a wall-clock second divisible by 5, polling every 10
                // ms; a start at 12:00:03.4 begins at 12:00:05.
                while ( (DateTime.Now.Second % 5) != 0 ) {
                    Thread.Sleep(10);
                }
                // From here IsSampling reports true.
                _sampLimitTime = DateTime.Now;
                SamplingData sd;

                for ( ;; ) {
                    // TaskCanselが来たら抜ける
                    if ( _tokenSource.Token.IsCancellationRequested ) break;
                    
                    sw.Restart();

                    // ログ開始時刻が未設定ならサンプリング開始時刻を設定する
                    if ( string.IsNullOrEmpty( _sampInfo.LogStartTime) ) {
                        if ( _sampInfo.LogInterval > 0 ) {
                            _sampInfo.LogStartTime = FileIO.SafeDateTimeToTimeStampString( _sampLimitTime );
                        }
                    }

                    // The next cycle starts from the previous deadline, not from now, so cycles
                    // stay on a fixed grid. With a 5000 ms interval starting at 12:00:05, the
                    // deadline is 12:00:10 and IsSamplingTimeout turns true at 12:00:09.5. An
                    // overrunning cycle skips the sleep below and starts the next one at once.
                    DateTime cycleStart = _sampLimitTime; // 送受信完了目安時間を定義
                    _sampLimitTime = _sampLimitTime.AddMilliseconds( CommTimers.AirconSamplingInterval ); // 次のサンプリング開始時間を設定

                    // A port closed between cycles is reopened here; the result is not checked,
                    // and sampling then gets no replies.
                    if ( PortStatus() == false ) {
                        PortOpen( _portName );
                    }
                    SortedDictionary <int, byte[]> result = sampling();
                    if ( result == null && prev_result != null) result = prev_result;
                    prev_result = result;
                    sd = new SamplingData( FileIO.SafeDateTimeToTimeStampString( cycleStart), result );
                    // Nothing limits the queue; GetResult always takes the oldest entry.
                    _dataQueue.Enqueue( sd );

                    sw.Stop();
                    // [debug] サンプリング時間目安を記録する
                    #region "◆debug 時間計測用ログ記録"
                    string msg = "[CommProtocol] " + DateTime.Now.ToString("HHmmss.fff") + " " + _sampInfo.Protocol + " protocol sampling. "
                                 + sw.ElapsedMilliseconds.ToString() + " msec Elapsed.";
                    _commBase.AppendCommLog( "-", msg );
                    #endregion
                    
                    // 次のサンプリング開始時刻までスリープする
                    while ( DateTime.Now < _sampLimitTime ) {
                        if ( _tokenSource.Token.IsCancellationRequested ) {
                            break;
                        }
                        Thread.Sleep(10);
                    }
                }
                // Set only after the loop has ended.
                _sampInfo.LoggingDone = true;
                _samplingTaskRunning = false;
            }, _tokenSource.Token );
        }


        /// <summary>
        /// [運転サンプリング]窓 「サンプリング停止」用メソッド
        /// </summary>
        public void StopSampling() {
            // _sampLimitTime is reset at once, so IsSampling turns false before the task has
            // stopped; the forced close also disposes a TCP link.
            if ( _tokenSource != null ) {
                _tokenSource.Cancel();
            }
            _sampLimitTime = DateTime.MaxValue;
            PortClose( true );
        }

        /// <summary>
        /// サンプリング中か
        /// </summary>
        public bool IsSampling() {
            return _sampLimitTime == DateTime.MaxValue ? false : true;
        }

        /// <summary>
        /// 今回のサンプリング周期の残り時間が無くなったか
        /// </summary>
        public bool IsSamplingTimeout() {
            // The last 500 ms of each cycle count as timed out, so sends are not started too close
            // to the next cycle.
            if ( _sampLimitTime >= DateTime.MaxValue ) return false;
            return _sampLimitTime.AddMilliseconds( -500 ) < DateTime.Now;
        }


        /// <summary>
        /// [運転サンプリング]窓 「最終データ取り出し」用メソッド
        /// </summary>
        public void GetResult( ref SamplingData sd ) {
            // sd stays unchanged when the queue is empty; otherwise it receives a clone of the
            // oldest entry.
            if ( _dataQueue.Count > 0 ) {
                sd = null;
                sd = ((SamplingData)_dataQueue.Dequeue()).Clone();
                _dataQueue.TrimToSize();
            }
        }


        /// <summary>
        /// 「通信ログを表示する」チェックボックスの ON
        /// </summary>
        public void ShowLogViewer() {
            // The viewer calls are simply forwarded and do nothing without a comm model.
            if ( _commBase != null ) {
                _commBase.ShowLogViewer();
            }
        }


        /// <summary>
        /// 「通信ログを表示する」チェックボックスの OFF
        /// </summary>
        public void CloseLogViewer() {
            if ( _commBase != null ) {
                _commBase.CloseLogViewer();
            }
        }


        /// <summary>
        /// ログビューアが表示されているか
        /// </summary>
        /// <returns></returns>
        public bool IsShowingLogViewer() {
            if ( _commBase == null ) return false;
            return _commBase.IsShowingLogViewer();
        }



        /*
         * 内部処理用プライベートメソッド
         */


        /// <summary>
        /// 室内機・ブーストからサンプリング
        /// </summary>
        protected SortedDictionary <int, byte[]> sampling() {            
            // Returns a table keyed by makeKeyByResponse, or null on any exception, which makes
            // StartSampling repeat the previous table.
            if ( _commBase == null ) return null;

            // サンプリングデータ生成
            var table = new SortedDictionary <int, byte[]>();
            
            try
            {
                // Counts the commands visited; reaching _sampCommands.Count marks the last one and
                // ends the loop.
                int cntForInt = 0;
                foreach (int key in _sampCommands.Keys)
                {
                    cntForInt++;
                    var cmd = _sampCommands[key];

                    // A protocolで、途中まで取れたならFailSafe処理には行かずに通信を終了する
                    // The skipped indoor commands are sent again from the next cycle on: the stop
                    // key is reset when the last command is reached, as after its reply below.
                    if (_sampInfo.Protocol.Equals("@") && isIndoorAdrCommand(cmd) && _lastKey > 0 && key >= _lastKey)
                    {
                        // When the skipped command is also the last one, the stop key is cleared
                        // here, since no reply will clear it.
                        if (cntForInt == _sampCommands.Count) _lastKey = 0;
                        continue;
                    }


                    // In a timed-out cycle nothing is sent. For "@", an indoor command that is not
                    // the last sets the restart key and jumps the counter to the end, which ends
                    // the loop. Other protocols walk on unsent to the last command.
                    if (IsSamplingTimeout())
                    {
                        // A protocolのとき
                        if (_sampInfo.Protocol.Equals("@"))
                        {
                            // 最大数まで取れてなかったらここでフェールセーフ。取れてたら終了。
                            if (isIndoorAdrCommand(cmd) && cntForInt < _sampCommands.Count)
                            {
                                _lastKey = key;
                                cntForInt = _sampCommands.Count;
                            }
                        }
                    }
                    else
                    {
                        // Stale bytes are dropped before each send.
                        _commBase.ReceiveBytes(0);
                        byte[] recv = sendReceive(cmd.Command, cmd.ResponseLength);

                        if (recv != null)
                        {
                            // A protocol処理
                            if ("@".Equals(_sampInfo.Protocol) && _sampInfo.BlnSoftVerChk)
                            {
                                // 室内機MCU Ver取得処理
                                // CA: LRamAddress(12A0), HRamaddress(12B0)
                                if (recv.Length > 16 && recv[1] == 0x50)
                                {
                                    recv = softVerChkProcess("0xCA", "0x2D", recv, 1);
                                }

                                // EE: DRamAddress(2D78)
                                if (recv.Length > 18 && recv[1] == 0x50)
                                {
                                    recv = softVerChkProcess("0xEE", "0x2D", recv, 2);
                                }

                                // 88: Hram(2CC4)
                                if (recv.Length > 18 && recv[1] == 0x10)
                                {
                                    recv = softVerChkProcess("0x88", "0x2C", recv, 3);
                                }

                                // 8A: (2618)
                                if (recv.Length > 14 && recv[1] == 0x30)
                                {
                                    recv = softVerChkProcess("0x8A", "0x26", recv, 4);
                                }
                            }

                            // 取得したデータを保存する
                            saveResult(ref table, recv);

                            // A Protocolの時はペアを覚えておくことで次回以降のコマンド送出を省く
                            if (_requestResponsePair.ContainsKey(cmd.Command))
                            {
                                _requestResponsePair[cmd.Command] = recv;
                            }
                            else
                            {
                                _requestResponsePair.Add(cmd.Command, recv);
                            }
                            // 取れたものを見ていって最後のやつまで飛んでなかったら、飛ばされたやつがあるので元に戻す。（再走する）
                            if (cntForInt == _sampCommands.Count) _lastKey = 0;
                        }
                    }
                    // 今回が最後のコマンドならお終い
                    if (cntForInt == _sampCommands.Count) break;
                    
                }
            }
            catch ( Exception ex )
            {
                // The gap filling below is skipped on this path.
                return null;
            }

            // 途中取得分を補完する（結果送った）
            int cnt = 0;
            // For each command that has a stored reply whose key is missing from this cycle's
            // table, indoor-addressed ones add the stored reply; cnt counts every missing one,
            // indoor or not.
            foreach (int key in _sampCommands.Keys)
            {
                var cmd = _sampCommands[key];
                if (_requestResponsePair.ContainsKey(cmd.Command))
                {
                    var val = _requestResponsePair[cmd.Command];
                    int saveKey = makeKeyByResponse(val);
                    if (!table.ContainsKey(saveKey))
                    {
                        if (isIndoorAdrCommand(cmd))
                        {
                            saveResult(ref table, val);
                        }
                        cnt++;
                    }
                }
            }
            // When at least as many stored replies were missing as there are pairs, as in a cycle
            // that received nothing, the store is emptied, so these old replies are not used
            // again.
            if (cnt >= _requestResponsePair.Count) _requestResponsePair.Clear();

            return table;
        }

        /// <summary>
        /// Both address strings are parsed after their two-character prefix, e.g. "0x2D" gives
        /// 0x2D. It sends {0x04, 0x52, low, high} asking for 18 bytes and patches the reply only
        /// when exactly 18 bytes arrive; otherwise srcResponse comes back unchanged.
        /// CommProtocolM's sendReceiveByLR always returns null, so it patches nothing there.
        /// </summary>
        private byte[] softVerChkProcess(string strLRamAddress, string strHRamAddress, byte[] srcResponse, int iChk)
        {
            char[] chrStr = strLRamAddress.Substring(2).ToUpper().ToCharArray();
            byte cmdLO = (byte)((hexcharToByte(chrStr[0]) << 4) | (hexcharToByte(chrStr[1])));

            chrStr = strHRamAddress.Substring(2).ToUpper().ToCharArray();
            byte cmdHO = (byte)((hexcharToByte(chrStr[0]) << 4) | (hexcharToByte(chrStr[1])));

            var command = new byte[] { 0x04, 0x52, cmdLO, cmdHO };
            byte[] recv = sendReceiveByLR(command, 0, false, 18);

            if (recv != null && recv.Length == 18)
            {
                if (iChk == 1)
                {
                    byte[] byteTemp = new byte[4];
                    // Cases 1 and 2 patch the caller's array in place.
                    Array.Copy(recv, 1, byteTemp, 0, 4);

                    // CA: LRamAddress(12A0), HRamaddress(12B0)
                    // 取得値をX10して2バイトに格納する
                    Int16 Data = (Int16)(bytesToFloat(byteTemp) * 10);
                    byte Data0 = (byte)((Data)&0xFF);
                    byte Data1 = (byte)((Data >> 8) & 0xFF);

                    srcResponse[14] = Data0;
                    srcResponse[15] = Data1;
                }
                else if (iChk == 2)
                {
                    byte[] byteTemp = new byte[4];
                    Array.Copy(recv, 1, byteTemp, 0, 4);

                    /// <summary>EE: DRamAddress(2D78)</summary>
                    Int16 Data = (Int16)(bytesToFloat(byteTemp) * 10);
                    byte Data0 = (byte)((Data)&0xFF);
                    byte Data1 = (byte)((Data >> 8) & 0xFF);

                    srcResponse[16] = Data0;
                    srcResponse[17] = Data1;
                }
                else if (iChk == 3)
                {
                    byte[] byteTemp = new byte[4];
                    Array.Copy(recv, 1, byteTemp, 0, 4);

                    /// <summary>88: Hram(2CC4)</summary>
                    Int16 Data = (Int16)(bytesToFloat(byteTemp) * 2);

                    srcResponse[17] = (byte) Data;
                }
                else if (iChk == 4)
                {
                    byte[] byteTemp = new byte[2];
                    Array.Copy(recv, 1, byteTemp, 0, 2);

                    /// <summary>2618：前段ﾌ ﾟ ﾚ ﾋ ﾓ ﾁﾄ運転情報(小数点有り)</summary>
                    byte Data = (byte)(bytesToShort(byteTemp, true) * 0.2);

                    // A new 16-byte reply: bytes 0–12 are kept, the old bytes 13–14 move to 14–15,
                    // the new value goes in at 13 and byte 2 becomes 0x0E; bytes past index 14 of
                    // the source are dropped.
                    byte[] Store = new byte[16];
                    Array.Copy(srcResponse, 0, Store, 0, 13);
                    Array.Copy(srcResponse, 13, Store, 14, 2);

                    Store[13] = Data;
                    Store[2] = 0x0E;

                    srcResponse = Store;
                }
            }
            return srcResponse;
        }

        ///<summary>
        /// ２バイトワードを数値に変換して返す
        ///</summary>
        ///<param name="buf">変換する対象の２バイトデータ</param>
        private short bytesToShort(byte[] buf, bool asc)
        {
            // Returns Int16.MinValue for null or more than two bytes; asc reads the last byte as
            // most significant, so {0x34,0x12} gives 0x1234, while false reads {0x12,0x34} to the
            // same value.
            if (buf == null || buf.Length > 2)
                return Int16.MinValue;

            short ret = 0;

            if (asc)
            {
                for (int ii = buf.Length - 1; ii >= 0; ii--)
                {
                    ret <<= 8;
                    ret += (short)(buf[ii] & 0xff);
                }
            }
            else
            {
                for (int ii = 0; ii < buf.Length; ii++)
                {
                    ret <<= 8;
                    ret += (short)(buf[ii] & 0xff);
                }
            }

            return ret;
        }

        /// <summary>
        /// サンプリングした結果のbyte配列を単精度浮動小数点数(float)に変換する。
        /// </summary>
        /// <param name="b">単精度浮動小数点数(IEEE754形式)を格納しているbyte配列</param>
        /// <returns>単精度浮動小数点数</returns>
        private float bytesToFloat(byte[] b)
        {
            // NaN unless exactly four bytes; they are assembled low byte first, so
            // {0x00,0x00,0x80,0x3F} becomes 0x3F800000, which reads as 1.0.
            if (b == null || b.Length != 4)
                return float.NaN;

            int bits = (((((b[0] & 0xFF) + ((b[1] & 0xFF) << 8)) & 0xFFFF) | ((b[2] & 0xFF) << 16)) & 0xFFFFFF) | ((b[3] & 0xFF) << 24);

            return BitConverter.ToSingle(BitConverter.GetBytes(bits), 0);
        }

        private byte hexcharToByte(char c)
        {
            // Expects an uppercase hex digit; any other character gives IndexOf -1, which the cast
            // turns into 255.
            return (byte) ("0123456789ABCDEF".IndexOf(c));
        }


        /// <summary>
        /// サンプリングした結果をKeyと対にして記録する。
        /// </summary>
        protected void saveResult( ref SortedDictionary <int, byte[]> table, byte[] response ) {
            // A reply shorter than 4 bytes makes this size negative and throws. The copied bytes
            // are then replaced by whatever copyResponse produces.
            byte[] sendData = new byte[response.Length-4];   // data (ACK, Data... の Data部のみ
            Array.Copy( response, 3, sendData, 0, sendData.Length );

            copyResponse( response, out sendData );

            int key = makeKeyByResponse( response );
            // キーが未登録の場合のみ追加する
            if ( table.ContainsKey(key) == false ) {
                table.Add( key, sendData );
            }
        }


        /// <summary>
        /// サンプリングレスポンスのチェックサム計算
        /// </summary>
        protected byte calcBcc( ref byte[] src, int len, bool addBcc=false ) {
            // Byte sum with wraparound, then inverted: {0x04,0x4D,0x41,0x00} sums to 0x92, giving
            // 0x6D.
            byte res = 0;
            for ( int i=0; i<len; i++ ) {
                res += src[i];  // 先頭からlenバイトの合計
            }
            res = (byte)(~res); // ビット反転
            // ref is needed because Resize replaces the array; an array already longer than len
            // has byte len overwritten rather than grown.
            if ( addBcc ) {
                if ( src.Length <= len ) {
                    Array.Resize( ref src, len + 1 );
                }
                src[len] = res;
            }
            return res;
        }


        /// <summary>
        /// IDisposable
        /// </summary>
        protected virtual void Dispose( bool disposing ) {
            // Stops the sampling task, releases the token source and the comm model, and drops the
            // collections; any exception is only written to debug output.
            if ( disposing ) {
                try {
                    if ( _tokenSource != null ) _tokenSource.Cancel();
                    if ( _tokenSource != null ) _tokenSource.Dispose();
                    if ( _commBase != null ) _commBase.Dispose();
                    _sampInfo = null;
                    _dataQueue = null;
                    _sampCommands = null;
                } catch ( Exception ex ) {
                    System.Diagnostics.Debug.WriteLine( ex.Message );
                }
            }
        }
        public void Dispose() {
            Dispose( true );
        }
    }



    /// <summary>
    /// Clone copies Command into a new array so that address writes on the clone leave the original
    /// alone. CompareTo compares Key with a boxed int, not with another SamplingCommand: Key 5
    /// against 7 gives -1, and a non-int throws ArgumentException.
    /// </summary>
    public class SamplingCommand : IComparable {
        public int Key = 0;
        public int CommandKind = 0;
        public byte[] Command = new byte[1];
        /// <summary>
        /// TryDetect passes the inverse of this as sendReceive's noBcc.
        /// </summary>
        public bool AddBcc = true;
        /// <summary>
        /// Passed to sendReceive as the expected reply length.
        /// </summary>
        public int ResponseLength = 0;
        public bool IgnoreError = false;

        public SamplingCommand Clone() {
            SamplingCommand sc = new SamplingCommand();
            sc.Key = this.Key;
            sc.CommandKind = this.CommandKind;
            sc.Command = new byte[this.Command.Length];
            Array.Copy( this.Command, sc.Command, this.Command.Length );
            sc.AddBcc = this.AddBcc;
            sc.ResponseLength = this.ResponseLength;
            sc.IgnoreError = this.IgnoreError;
            return sc;
        }

        public int CompareTo( object obj ) {
            if ( obj == null ) throw new ArgumentNullException();
            int val2;
            try {
                val2 = (int)obj;
            } catch ( Exception ex ) {
                throw new ArgumentException();
            }
            if ( this.Key < val2 ) {
                return -1;
            } else if ( this.Key > val2 ) {
                return 1;
            } else {
                return 0;
            }
        }
    }

}
