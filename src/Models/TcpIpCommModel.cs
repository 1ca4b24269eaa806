using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;

namespace Dchecker.Models
{
  /// <summary>
  /// TCP/IpのComm Class
  /// </summary>
  public class TcpIpCommModel : CommModelBase
  {
    #region 定数
    private const int RECV_BUFF_SIZE = 1024;
    private const int TCP_CONNECT_TIMEOUT = 1000 * 12;
    #endregion

    private string _targetIp = "";		// 接続先IPアドレス
    private TcpClient _tcpSockC = null;		// クライアント側 TCP/IP ソケット
    private TcpListener _tcpSockS = null;	// サーバー側 TCP/IP ソケット
    private int _targetPort;			// 接続先ポート番号
    private int _listenPort;			// Listenポート番号

    public string ErrorMessage { get; set; }


    /// <summary>
    ///  TCP/IPクライアントの初期化 (コネクションなし)
    /// </summary>
    public TcpIpCommModel()
      : base()
    {
    }


    /// <summary>
    ///  TCP/IPコネクション接続
    /// </summary>
    /// <param name="targetIp">対象IPアドレス</param>
    /// <param name="targetPort">対象Portアドレス</param>
    /// <param name="timeout">タイムアウト[ms](0:待たない, -1:無限)</param>
    /// <returns>TRUE:Connect成功　FALSE:Connect失敗</returns>
    public bool Connect(string targetIp, int targetPort, int timeout = TCP_CONNECT_TIMEOUT)
    {
      // TCP/IPコネクション接続
      try
      {
        IPAddress target_ip = IPAddress.Parse(targetIp);

        // TCP/IPソケット生成
        if (_tcpSockC == null)
        {
          _tcpSockC = new TcpClient(AddressFamily.InterNetwork);
        }

        // TCP/IPコネクション接続
        _targetIp = targetIp;
        _targetPort = targetPort;

        IAsyncResult asyncRes = _tcpSockC.BeginConnect(target_ip, _targetPort, null, null);
        bool success = asyncRes.AsyncWaitHandle.WaitOne(timeout);
        if (!success)
        {
          _tcpSockC.Close();
          throw new SocketException();
        }

        // データ受信開始
        if (_tcpSockC.Connected == true)
        {
          startReceiving();
          setTitle(0, targetIp, _targetPort);
          return true;
        }
      }
      catch (Exception ex)
      {
        StackFrame sf = new StackFrame(true);
        string line_message = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message;
        ErrorMessage = "TcpClient(" + targetIp + ":" + _targetPort + ") Connect error.";
      }

      // TCP/IPソケットの終了
      _tcpSockC = null;

      return false;
    }


    /// <summary>
    ///  TCP/IPコネクションListen
    /// </summary>
    /// <param name="listenPort">ポート番号</param>
    /// <param name="timeout">タイムアウト[ms](0:待たない, -1:無限)</param>
    public void Listen(int listenPort=-1, int timeout = 30 * 1000)
    {
      // TCP/IPコネクションListen
      try
      {
        if (listenPort != -1)
        {
          _listenPort = listenPort;
        }

        // TCP/IPソケット生成
        if (_tcpSockS == null)
        {
          _tcpSockS = new TcpListener(IPAddress.Any, _listenPort);
        }

        // TCP/IPソケットAccept
        _tcpSockS.Start();

        // 接続待ち受けの非同期開始
        IAsyncResult asyncRes = _tcpSockS.BeginAcceptTcpClient(acceptCallback, _tcpSockS);

        // 受信タイムアウトの場合は抜ける
        if (timeout > 0)
        {
          bool success = asyncRes.AsyncWaitHandle.WaitOne(timeout);
          if (!success)
          {
            // Acceptソケットのクローズ
            _tcpSockS.Stop();

            throw new SocketException();
          }
        }

        setTitle(_listenPort, "localhost", 0);
      }
      catch (Exception ex)
      {
        StackFrame sf = new StackFrame(true);
        string line_message = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message;
        ErrorMessage = "TcpServer(" + _listenPort + ":" + _listenPort + ") Listen error.";
      }
    }

    /// <summary>
    /// 接続待ち受けを待っていたコールバック
    /// </summary>
    /// <param name="ar"></param>
    private void acceptCallback(IAsyncResult ar)
    {
      TcpListener tcpSockS = ar.AsyncState as TcpListener;
      try
      {
        // 保存されたソケットを取り出す
        _tcpSockC = tcpSockS.EndAcceptTcpClient(ar);

        // データ受信開始
        startReceiving();
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// コネクション接続中?
    /// </summary>
    /// <returns>true:接続中　false:その他</returns>
    public bool Connected()
    {
      if (_tcpSockC != null && _tcpSockC.Connected == true)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// データ受信開始
    /// </summary>
    private void startReceiving()
    {
      if (_tcpSockC == null)
      {
        return;
      }

      // 受け取ったデータを格納するバイト配列
      try
      {
        TcpSckStateObject state = new TcpSckStateObject(RECV_BUFF_SIZE);
        state.workSocket = _tcpSockC.Client;

        state.workSocket.BeginReceive(state.buffer, 0, RECV_BUFF_SIZE, SocketFlags.None, receiveCallback, state);
      }
      catch (Exception ex)
      {
        StackFrame sf = new StackFrame(true);
        string line_message = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message;
        ErrorMessage = "TcpClient(" + _listenPort + ") BeginReceive error.";
      }
    }


    /// <summary>
    /// データの送信
    /// </summary>
    /// <param name="sendData"></param>
    /// <param name="len"></param>
    /// <returns>送信データ長さ</returns>
    public override int SendBytes(byte[] sendData, int len, bool waitResponse)
    {
      if (_tcpSockC == null || _tcpSockC.Client == null || !_tcpSockC.Connected)
      {
        return 0;
      }

      // この関数から抜けるまで or AfterDelayが終了するまで返事待ちとしてロック
      if (waitResponse && !waitReleaseWaiting())
      {
        return 0;
      }

      // 返事を待つ　？
      if (waitResponse)
      {
        _waitingResponse = waitResponse;
      }

      // TCP/IP送信
      try
      {
        // 送信処理
        int retLen = _tcpSockC.Client.Send(sendData, len, SocketFlags.None);
        loggingCommData("S", sendData, len);

        return retLen;
      }
      catch (Exception ex)
      {
        StackFrame sf = new StackFrame(true);
        string line_message = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message;
        AppendCommLog("S", line_message);
        ErrorMessage = "TcpClient(" + _targetIp + ":" + _targetPort + ") Send error.";
      }

      return 0;
    }


    /// <summary>
    /// ログ表示
    /// </summary>
    public override void ShowLogViewer()
    {
      _commLogViewer = new CommLogViewer(this);
      _commLogViewer.Show();
      setTitle(_listenPort, _targetIp, _targetPort);
    }

    private void setTitle(int listenPort, string targetIp, int targetPort)
    {
      if (_commLogViewer != null)
      {
        _commLogViewer.Title = "Listen=" + listenPort + " Target=" + targetIp + ":" + targetPort;
      }
    }

    #region 受信確認ルーチン
    /// <summary>
    /// 非同期受信
    /// </summary>
    /// <param name="ar"></param>
    private void receiveCallback(IAsyncResult ar)
    {
      TcpSckStateObject state = (TcpSckStateObject)ar.AsyncState;
      Socket workSocket = state.workSocket;

      int readSize = 0;
      try
      {
        readSize = workSocket.EndReceive(ar);   // サイズ０で切断して待ち状態へ
      }
      catch (Exception ex)
      {
        StackFrame sf = new StackFrame(true);
        string line_message = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message;
        AppendCommLog("R", line_message);
      }

      // エラーの場合はコネクションを切って、最初から
      if (readSize > 0)
      {
        byte[] buff = new byte[readSize];
        for (int index = 0; index < readSize; index++)
        {
          byte data = state.buffer[index];

          _recvDataQue.Enqueue(data);
          buff[index] = data;
        }
        DataReceived.Set();
        loggingCommData("R", buff, readSize);
      }
      else
      {
        // コネクションを切る
        workSocket.Close();
        workSocket.Dispose();

        // 受信コネクションを再度受け入れる
        if (_tcpSockS != null)
        {
          _tcpSockS.Stop();
        }
        Listen(_listenPort, 0);

        return;
      }

      // 接続中なら受信を継続
      if (workSocket.Connected == true)
      {
        // 引き続き非同期受信 (先ほど受信に使用したStateオブジェクトをそのまま使う)
        workSocket.BeginReceive(state.buffer, 0, RECV_BUFF_SIZE, SocketFlags.None, receiveCallback, state);
      }
    }
    #endregion


    #region IDisposable Support
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          // Client
          try
          {
            if (_tcpSockC != null)
            {
              if (_tcpSockC.Client != null)
              {
                _tcpSockC.Client.Shutdown(SocketShutdown.Both);
                _tcpSockC.Client.Close();
                _tcpSockC.Client.Dispose();
              }
              _tcpSockC.Close();
              _tcpSockC = null;
            }
          }
          catch (Exception)
          {
          }

          // Server
          try
          {
            if (_tcpSockS != null)
            {
              _tcpSockS.Stop();
              _tcpSockS = null;
            }
          }
          catch (Exception)
          {
          }
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }
    #endregion
  }

  public class TcpSckStateObject
  {
    public Socket workSocket = null;
    public byte[] buffer;               // 受信バッファ

    public TcpSckStateObject(int bufSize)
    {
      buffer = new byte[bufSize];
    }
  }

}
