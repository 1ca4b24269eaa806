/*
 * Provides a shared byte-stream protocol layer for a device link. Derived classes implement
 * SendBytes, and this base turns raw bytes into Shift-JIS strings, CR-terminated lines and framed,
 * acknowledged object transfers. ReceiveBytes is the only code here that drains the protected
 * receive queue. The send and receive helpers coordinate through the _waitingResponse and
 * _objectSendRecv flags, guarded by _waitingRespLock. Passing releaseWaiting to a receive method
 * calls ReleaseWaiting, which wakes a thread blocked in waitReleaseWaiting. The class also keeps
 * an optional hex-dump communication log and offers static helpers that read Wi-Fi state through
 * netsh and find a device by UDP multicast.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Linq;

namespace Dchecker.Models
{
    public abstract class CommModelBase : Livet.NotificationObject, IDisposable
    {
        public static string AUTO_DETECT_CMD = "@@@@@@@@@@@@@@@MMMIIISSS";

        /// <summary>
        /// Shift-JIS is the one encoding for every string conversion here: SendString,
        /// ReceiveString, the object signature and trailer lines, and the text column of the log.
        /// </summary>
        public const string TEXT_ENCODING = "shift-jis";
        /// <summary>
        /// A carriage return ends the object signature line and the trailer line, and ReceiveObject
        /// reads up to it.
        /// </summary>
        public const byte DELIMITER = 0x0D;
        public const byte COMMA = 0x2C;

        /// <summary>
        /// Holds received bytes boxed one per element; ReceiveBytes casts each dequeued element and
        /// the delimiter to byte, so elements must be boxed bytes for Contains and the casts to
        /// work.
        /// </summary>
        protected Queue   _recvDataQue = Queue.Synchronized(new Queue());
        protected object  _waitingRespLock = new object();

        /// <summary>
        /// waitReleaseWaiting blocks only when this is set; ReleaseWaiting and a wait timeout are
        /// the places here that clear it.
        /// </summary>
        protected bool    _waitingResponse;
        /// <summary>
        /// Stays true for a whole SendObject or ReceiveObject transfer, which keeps
        /// waitReleaseWaiting waiting even after _waitingResponse is cleared.
        /// </summary>
        protected bool    _objectSendRecv;
        protected bool    _commLogEnabled;
        protected Queue   _commLogQue = Queue.Synchronized(new Queue());
        protected CommLogViewer _commLogViewer;

        public bool CommLogEnabled
        {
            get { return _commLogEnabled; }
            set { _commLogEnabled = value; }
        }

        public abstract int SendBytes(byte[] sendData, int len, bool waitResponse);

        /// <summary>
        /// Sends every encoded byte; the length passed is the byte count, which exceeds the string
        /// length when double-byte characters are present.
        /// </summary>
        public int SendString(string sendData, bool waitResponse = true)
        {
            byte[] bytArr = System.Text.Encoding.GetEncoding(TEXT_ENCODING).GetBytes(sendData);
            return SendBytes(bytArr, bytArr.GetLength(0), waitResponse);
        }

        /// <summary>
        /// ReceiveBytes waits on this for at most 50 ms per poll, so a receive still notices new
        /// bytes within that interval even if the event is never set.
        /// </summary>
        protected AutoResetEvent DataReceived = new AutoResetEvent(false);

        /// <summary>
        /// Returns false if a pending response never comes. Each Monitor.Wait lasts up to 15
        /// seconds, and the loop continues while either flag is set, so every pulse re-checks both
        /// flags. A wait that times out clears both flags. On success, and also when nothing was
        /// pending, it flushes the receive queue through ReceiveBytes(0) before returning true.
        /// </summary>
        protected bool waitReleaseWaiting()
        {
            lock (_waitingRespLock)
            {
                if (_waitingResponse)
                {
                    bool signal = false;
                    while (_waitingResponse || _objectSendRecv)
                    {
                        // Waiting gives up the lock, so that ReleaseWaiting can take it and wake this.
                        signal = Monitor.Wait(_waitingRespLock, 15 * 1000);
                        if (!signal) {
                            break;
                        }
                    }
                    if (!signal) {
                        _waitingResponse = false;
                        _objectSendRecv = false;
                        return false;  // タイムアウト
                    }
                }
                ReceiveBytes(0);
                return true;
            }
        }

        /// <summary>
        /// The flag is changed inside the lock, so a waiter cannot miss the change between checking
        /// the flag and calling Monitor.Wait; PulseAll wakes every waiter.
        /// </summary>
        public void ReleaseWaiting() 
        {
            lock (_waitingRespLock)
            {
                _waitingResponse = false;
                Monitor.PulseAll(_waitingRespLock);
            }
        }

        /// <summary>
        /// Works in three modes. With len 0 and no delimiter, it flushes the queue. With len &gt;
        /// 0, it waits until that many bytes are queued. With a delimiter, it waits until that byte
        /// is queued, then returns everything up to and including it, and len is not used as a cap.
        /// Returns null on timeout. timeOut is in milliseconds from the call, so the default of 0
        /// gives up after at most one 50 ms wait unless the data is already queued.
        /// </summary>
        public byte[] ReceiveBytes(int len, object delm = null, int timeOut=0, bool releaseWaiting=false)
        {
            byte[] buf = null;
        
            if (_recvDataQue != null)
            {
                // Queueにデータが溜まるまで待つ
                DateTime limitTime = DateTime.Now.AddMilliseconds(timeOut);
                if (len == 0 && delm == null)
                {
                    // 受信データバッファクリアという意味で呼ばれている
                    limitTime = DateTime.Now.AddMilliseconds(10);
                    while (DateTime.Now < limitTime) {
                        if (_recvDataQue.Count > 0) {
                            _recvDataQue.Dequeue();
                            limitTime = DateTime.Now.AddMilliseconds(10);
                        }
                    }
                    goto EXIT;
                }
        
                // With len 0, only the delimiter check or the deadline can end this loop. For
                // example, with len 4, 3 bytes queued and a 1000 ms timeOut, it polls about twenty
                // times and then returns null if no further byte arrives.
                while (len == 0 || _recvDataQue.Count < len)
                {
                    if (delm != null && _recvDataQue.Contains((byte)delm)) {
                        break;
                    }
                    if (DateTime.Now > limitTime) {
                        goto EXIT;
                    }
                    DataReceived.WaitOne(50);
                }
        
                // 受信バッファにデータがある
                lock (_recvDataQue)
                {
                    if (_recvDataQue.Count >= len)
                    {
                        List<byte> bufList = new List<byte>();
                        // When a delimiter is given, the loop runs until that byte is read; if the
                        // queue empties first, the bytes already dequeued are dropped and null is
                        // returned.
                        for (int i=0; i < len || delm != null; i++)
                        {
                            if (_recvDataQue.Count == 0) {
                                goto EXIT;
                            }
                            byte b = (byte)_recvDataQue.Dequeue();
                            bufList.Add(b);
                            if (delm != null && b == (byte)delm) {
                                break;
                            }
                        }
                        buf = bufList.ToArray();
                    }
                }
            }
        
        EXIT:
            if (releaseWaiting) {
                ReleaseWaiting();
            }
            return buf;
        }

        /// <summary>
        /// Unlike ReceiveBytes, this releases waiting callers by default; when no bytes are
        /// returned the result is null rather than an empty string.
        /// </summary>
        public string ReceiveString(int len, object delm = null, int timeOut=0, bool releaseWaiting=true)
        {
            string ret = null;

            byte[] buf = ReceiveBytes(len, delm, timeOut, releaseWaiting);
            if (buf != null)
            {
                ret = System.Text.Encoding.GetEncoding(TEXT_ENCODING).GetString(buf, 0, buf.Length);
            }
            
            return ret;
        }

        /// <summary>
        /// Sends the serialized object in three parts. First comes a signature line of
        /// sendData.ToString() plus CR. Then come numbered blocks, each with a 4-byte big-endian
        /// header (block number, payload length) and up to 1020 payload bytes. Last comes a trailer
        /// of four zero bytes, the type name and CR. Each block must be echoed back with the same
        /// header within 1 second, or false is returned. A null object sends only the trailer, with
        /// the name "null".
        /// </summary>
        public bool SendObject(object sendData, int timeOut=0)
        {
            if (sendData != null)
            {
                _objectSendRecv = true;
                using (MemoryStream st = FileIO.SerializeToStream(sendData, true)) {
                    st.Position = 0;
                    Byte[] buf    = new Byte[1024];
                    // buflen starts at 4 so that payload bytes land after the header slots, which
                    // are filled in only when the block is sent.
                    int    buflen = 4;
                    int    blkno  = 1;

                    //  オブジェクトストリームのシグネチャを送出
                    SendString(sendData.ToString() + "\r", false);

                    int s;
                    do
                    {
                        s = st.ReadByte();
                        if (s != -1)
                        {
                            buf[buflen++] = (byte)s;
                        }

                        //  バッファフル または EOF を検出したら、データ送信
                        if (buflen == buf.Length || (s == -1) && (buflen > 4))
                        {
                            // Header example: block 2 carrying 1020 bytes is 00 02 03 FC.
                            buf[0] = (byte)( blkno/256);
                            buf[1] = (byte)( blkno&255);
                            buf[2] = (byte)((buflen-4)/256);
                            buf[3] = (byte)((buflen-4)&255);
                            int res = SendBytes(buf, buflen, false);

                            byte[] ret = ReceiveBytes(4, null, 1000, false);
                            if (ret == null) {
                                _objectSendRecv = false;
                                return false;
                            }
                            int retBlkno = ret[0] * 256 + ret[1];
                            int retDatalen = ret[2] * 256 + ret[3];
                            // The acknowledged length is compared with SendBytes' return value
                            // minus the header, so it matches only if SendBytes reports the full
                            // length it was given.
                            if (retBlkno != blkno || retDatalen != res-4)
                            {
                                _objectSendRecv = false;
                                return false;
                            }

                            blkno++;
                            buflen = 4;
                        }
                    } while (s != -1);
                }
            }

            // The leading zero bytes read as block number 0, which ReceiveObject takes as the end
            // of the transfer.
            SendString("\0\0\0\0" + ((sendData == null) ? ("null") : (sendData.GetType().Name)) + "\r", false);
            _objectSendRecv = false;
            return true;
        }

        /// <summary>
        /// Works as the counterpart of SendObject. The signature line must end with objName, and
        /// blocks must arrive numbered 1, 2, 3 in order. Each block is acknowledged by echoing its
        /// number and length before the next one is read. Any timeout, gap or short block ends the
        /// loop. The stream is deserialized only when the zero-numbered trailer also ends with
        /// objName; otherwise null is returned.
        /// </summary>
        public object ReceiveObject(string objName, int timeOut=0)
        {
            string sig = ReceiveString(0, DELIMITER, timeOut, false);
            if (sig == null || !sig.TrimEnd('\r').EndsWith(objName)) {
                return null;
            }

        	Stopwatch oStopWatch = new Stopwatch();
            oStopWatch.Start();

            bool resultValue = false;
            _objectSendRecv = true;
            using (MemoryStream st = new MemoryStream()) {
                int blkno = 1;
                while (true)
                {
                    byte[] buf = ReceiveBytes(4, null, timeOut, false);
                    if (buf == null) {
                        break;
                    }
                    int recvBlkno = buf[0] * 256 + buf[1];
                    // Block number 0 is the trailer; its four zero bytes are already consumed, so
                    // the rest of the line up to CR holds the type name.
                    if (recvBlkno == 0) {
                        buf = ReceiveBytes(0, DELIMITER, timeOut, false);
                        try
                        {
                            // If the trailer line timed out, buf is null and GetString throws,
                            // which the catch turns into a failed transfer.
                            sig = System.Text.Encoding.GetEncoding(TEXT_ENCODING).GetString(buf, 0, buf.Length);
                            if (!String.IsNullOrEmpty(sig) && sig.TrimEnd('\r').EndsWith(objName)) {
                                resultValue = true;
                            }
                            break;
                        }
                        catch (Exception)
                        {
                            break;
                        }
                    }
                    else if (recvBlkno != blkno) {
                        break;
                    }

                    // The length is the big-endian value of header bytes 2 and 3; a zero length
                    // ends the transfer without success.
                    int blkLen = (buf[2] * 256) + (buf[3] & 255);
                    if (blkLen <= 0) {
                        break;
                    }

                    buf = ReceiveBytes(blkLen, null, timeOut, false);
                    if (buf == null || blkLen != buf.Length) {
                        break;
                    }

                    byte[] response = new byte[4];
                    response[0] = (byte)( blkno/256);
                    response[1] = (byte)( blkno&255);
                    response[2] = (byte)(blkLen/256);
                    response[3] = (byte)(blkLen&255);

                    // The acknowledgement goes out before the payload is stored, and carries the
                    // same block number and length that SendObject compares against.
                    SendBytes(response, response.Length, false);

                    foreach (byte b in buf) {
                        st.WriteByte(b);
                    }
                    blkno++;
                }
                _objectSendRecv = false;
                oStopWatch.Stop();

                if (resultValue) {
                    return FileIO.DeserializeFromStream(st, true);
                }
            }
            
            return null;
        }

        #region CommLog
        /// <summary>
        /// Formats bytes as a hex dump of 16 per row. Each byte takes 3 characters in the hex
        /// column, so a row is 48 hex characters and the matching text slice starts at i / 3. For
        /// example, 20 bytes give 60 hex and 20 text characters, padded to 96 and 32, producing
        /// rows for bytes 0-15 and 16-19, the second row padded with spaces. A len of 0 means the
        /// whole array.
        /// </summary>
        protected void loggingCommData(string direction, byte[] bytArr, int len = 0)
        {
            if (!_commLogEnabled) {
                return;
            }

            int i = 0;
            string hexVal = "";
            string asciiVal = "";
            if (len == 0) {
                len = bytArr.Length;
            }
            for (i = 0; i <= len - 1; i++)
            {
                hexVal += string.Format("{0:X2}", bytArr[i]) + " ";
                // Asciiコード（32～127）
                if (bytArr[i] >= 32 & bytArr[i] <= 127) {
                    asciiVal += System.Text.Encoding.GetEncoding(TEXT_ENCODING).GetString(bytArr, i, 1);
                }
                else {
                    asciiVal += ".";
                }
            }
            // Padding both columns to whole rows keeps the Substring calls below within range on a
            // final partial row.
            if (hexVal.Length % 48 > 0) {
                hexVal = hexVal.PadRight(hexVal.Length + (48 - hexVal.Length % 48));
            }
            if (asciiVal.Length % 16 > 0) {
                asciiVal = asciiVal.PadRight(asciiVal.Length + (16 - asciiVal.Length % 16));
            }

            for (i = 0; i <= hexVal.Length - 1; i = i + 48)
            {
                if (hexVal.Length - i >= 48) {
                    len = 48;
                }
                else {
                    len = hexVal.Length - i;
                }
                AppendCommLog(direction, hexVal.Substring(i, len) + "- " + asciiVal.Substring(i / 3, len / 3));
            }
        }

        /// <summary>
        /// Drains every queued log line under the lock, so each line is returned once. When logging
        /// is disabled it returns an empty list and leaves any queued lines in place.
        /// </summary>
        public ArrayList GetCommLog()
        {
            ArrayList ret = new ArrayList();

            if (!_commLogEnabled) {
                return ret;
            }

            lock (_commLogQue) {
                while (_commLogQue.Count > 0)
                {
                    ret.Add(_commLogQue.Dequeue());
                }
                _commLogQue.TrimToSize();
            }
            return ret;
        }
        public void AppendCommLog(string direction, string logMsg)
        {
            if (!_commLogEnabled) {
                return;
            }

            // Each entry starts with a time such as "13:05:42 123 ", followed by the direction and
            // the message.
            _commLogQue.Enqueue(DateTime.Now.ToString("HH:mm:ss fff ") + direction + " " + logMsg);
        }

        public abstract void ShowLogViewer();
        public void CloseLogViewer()
        {
            if (_commLogViewer != null) {
                _commLogViewer.Close();
            }
            _commLogViewer = null;
        }
        /// <summary>
        /// True only while a viewer exists and has not requested to close.
        /// </summary>
        public bool IsShowingLogViewer()
        {
            return (_commLogViewer != null && !_commLogViewer.RequestClose);
        }

        #endregion

        /// <summary>
        /// Processes pending dispatcher work on the current thread: the nested frame runs until
        /// ExitFrames sets Continue to false. ExitFrames is queued at Background priority, behind
        /// higher-priority items.
        /// </summary>
        public void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), frame);
            Dispatcher.PushFrame(frame);
        }
        public object ExitFrames(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null;
        }

        #region WI-FI Util
        /// <summary>
        /// Runs netsh wlan show interfaces through the command shell after switching the console
        /// code page to 437. It keeps the text after the first colon, up to any second colon, on
        /// two lines: the first line containing Name (into ifName) and the first SSID line that is
        /// not a BSSID line. Returns an empty string when no SSID line is found; ifName is null
        /// when no Name line exists.
        /// </summary>
        public static string GetConnectedSSID(ref string ifName)
        {
            Process p = new Process
            {
                StartInfo =
                {
                    FileName = Environment.GetEnvironmentVariable("ComSpec"),
                    Arguments = "/c chcp.com 437 && " + "netsh.exe wlan show interfaces",
                    UseShellExecute        = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow         = true,
                }
            };
            p.Start();
            string outStr = p.StandardOutput.ReadToEnd();
            p.Close();

            ifName = outStr.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(l => l.Contains("Name"));
            if (ifName != null && ifName.Contains(":")) {
                ifName = ifName.Split(':')[1].TrimStart();
            }

            string ssid = outStr.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(l => l.Contains("SSID") && !l.Contains("BSSID"));
            if (ssid != null && ssid.Contains(":")) {
                return ssid.Split(':')[1].TrimStart();
            }
            return "";
        }

        /// <summary>
        /// Reads the IPv4 configuration of the named interface. It returns the text after the first
        /// colon on the first line containing both Default and Gateway, or an empty string.
        /// </summary>
        public static string GetDefaultGateway(string ifName)
        {
            Process p = new Process
            {
                StartInfo =
                {
                    FileName = Environment.GetEnvironmentVariable("ComSpec"),
                    Arguments = "/c chcp.com 437 && " + "netsh.exe interface ipv4 show config \"" + ifName + "\"",
                    UseShellExecute        = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow         = true,
                }
            };
            p.Start();
            string outStr = p.StandardOutput.ReadToEnd();
            p.Close();

            string data = outStr.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(l => l.Contains("Default") && l.Contains("Gateway"));
            if (data != null && data.Contains(":")) {
                return data.Split(':')[1].TrimStart();
            }
            return "";
        }
        #endregion WI-FI Util

        public static string GetNextCheckerRPiIpAddress()
        {
            string IP_MULTICAST           = "224.0.0.1";
            int    UDP_LOCAL_PORT         = 60000;
            string respStr = "";
            IPAddress groupAddress = IPAddress.Parse(IP_MULTICAST);

            Byte[] sendBytes = Encoding.GetEncoding(TEXT_ENCODING).GetBytes("ServiceDiagnosisTool\0\0\0\0");

            try {
                using (UdpClient udpSender = new UdpClient(UDP_LOCAL_PORT, AddressFamily.InterNetwork)) {
                    // A time-to-live of 1 keeps the probe on the local network segment. Disabling
                    // loopback stops this host from receiving its own probe as a reply.
                    udpSender.JoinMulticastGroup(groupAddress, 1);
                    udpSender.MulticastLoopback = false;
                    udpSender.Client.ReceiveTimeout = 1500;
                    for (int retry = 3; retry > 0; retry--) {
                        udpSender.Send(sendBytes, sendBytes.Length, new IPEndPoint(groupAddress, UDP_LOCAL_PORT));
                        IPEndPoint ep = new IPEndPoint(groupAddress, UDP_LOCAL_PORT);

                        byte[] resp;
                        try {
                            resp = udpSender.Receive(ref ep);
                        }
                        catch (SocketException) {
                            continue;   // a receive timeout goes on to the next try
                        }
                        if (ep != null && resp.Length == sendBytes.Length) {
                            respStr = ep.Address.ToString();
                            break;
                        }
                    }

                    udpSender.DropMulticastGroup(groupAddress);
                    udpSender.Close();
                }
            }
            catch (Exception) {
            }

            return respStr;
        }

#region IDisposable Members

        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            Dispose(true);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                try {
                    if (_commLogViewer != null) {
                        _commLogViewer.Close();
                    }
                    _recvDataQue.Clear();
                    _commLogQue.Clear();
                }
                catch (Exception) {
                }
            }
        }

        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method
        // does not get called.
        // It gives your base class the opportunity to finalize.
        // Do not provide destructors in types derived from this class.
        ~CommModelBase()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }
#endregion
    }
}
