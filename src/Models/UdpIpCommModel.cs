using System;
using System.IO;
using System.Net.Sockets;
using System.Diagnostics;

namespace Dchecker.Models
{
  /// <summary>
  /// UDP/IpのComm Class
  /// </summary>
  public class UdpIpCommModel : CommModelBase
  {
    #region 定数
    private const int RECV_BUFF_SIZE = 1024;
    #endregion

    private string _targetIp = "";	// 接続先IPアドレス
    private UdpClient _udpSock;		// UDP/IP ソケット
    private int _targetPort;		// 接続先ポート番号
    private int _listenPort;		// Listenポート番号

    public string ErrorMessage { get; set; }


    /// <summary>
    ///  UDP/IPソケットの初期化 (受信開始)
    /// </summary>
    public UdpIpCommModel(int listenPort)
      : base()
    {
      try
      {
        // リスンポート
        _listenPort = listenPort;

        // バインド
        _udpSock = new UdpClient(listenPort, AddressFamily.InterNetwork);

        // 受信開始
        startReceiving();
      }
      catch (Exception ex)
      {
        StackFrame sf = new StackFrame(true);
        string line_message = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message;
        AppendCommLog("-", line_message);
        ErrorMessage = "UdpClient(" + _listenPort + ") Open error.";
      }
    }
    public UdpIpCommModel(int listenPort, string targetIp, int targetPort) : this(listenPort)
    {
      Connect(targetIp, targetPort);
    }

    /// <summary>
    /// ログ表示
    /// </summary>
    public override void ShowLogViewer()
    {
      _commLogViewer = new CommLogViewer(this);
      _commLogViewer.Show();
      if (_udpSock != null)
      {
        setTitle(_listenPort, _targetIp, _targetPort);
      }
    }

    private void setTitle(int listenPort, string targetIp, int targetPort)
    {
      if (_commLogViewer != null)
      {
        _commLogViewer.Title = "Listen=" + listenPort + " Target=" + targetIp + ":" + targetPort;
      }
    }


    public void Connect(string targetIp, int targetPort)
    {
      if (_udpSock == null)
      {
        return;
      }

      try
      {
        _targetIp = targetIp;
        _targetPort = targetPort;

        // ターゲットアドレスの決定
        _udpSock.Connect(targetIp, targetPort);
        setTitle(_listenPort, targetIp, targetPort);
      }
      catch (Exception ex)
      {
        StackFrame sf = new StackFrame(true);
        string line_message = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message;
        ErrorMessage = "UdpClient(" + _targetIp + ":" + _targetPort + ") Connect error.";
      }
    }


    /// <summary>
    /// データ受信開始
    /// </summary>
    private void startReceiving()
    {
      if (_udpSock == null)
      {
        return;
      }

      // 受け取ったデータを格納するバイト配列
      try
      {
        SckStateObject state = new SckStateObject(RECV_BUFF_SIZE);
        state.workSocket = _udpSock.Client;

        state.workSocket.BeginReceive(state.buffer, 0, RECV_BUFF_SIZE, SocketFlags.None, receiveCallback, state);
      }
      catch (Exception ex)
      {
        StackFrame sf = new StackFrame(true);
        string line_message = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message;
        ErrorMessage = "UdpClient(" + _listenPort + ") BeginReceive error.";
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
      if (_udpSock == null)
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

      // UDP/IP送信
      try
      {
        // 送信処理
        int retLen = _udpSock.Send(sendData, len);
        loggingCommData("S", sendData, len);
        return retLen;
      }
      catch (Exception ex)
      {
        StackFrame sf = new StackFrame(true);
        string line_message = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message;
        AppendCommLog("S", line_message);
        ErrorMessage = "UdpClient(" + _targetIp + ":" + _targetPort + ") Send error.";
      }

      return 0;
    }

    #region 受信確認ルーチン
    /// <summary>
    /// 非同期受信
    /// </summary>
    /// <param name="ar"></param>
    private void receiveCallback(IAsyncResult ar)
    {
      SckStateObject state = (SckStateObject)ar.AsyncState;
      Socket workSocket = state.workSocket;

      int readSize = 0;
      try
      {
        readSize = workSocket.EndReceive(ar);   // サイズ０で切断
      }
      catch (Exception ex)
      {
        StackFrame sf = new StackFrame(true);
        string line_message = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message;
        AppendCommLog("R", line_message);
      }

      // エラーの場合はソケットを閉じる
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
            if (_udpSock != null)
            {
              if (_udpSock.Client != null)
              {
                _udpSock.Client.Shutdown(SocketShutdown.Both);
                _udpSock.Client.Close();
                _udpSock.Client.Dispose();
              }
              _udpSock.Close();
              _udpSock = null;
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

  public class SckStateObject
  {
    public Socket workSocket = null;
    public byte[] buffer;               // 受信バッファ

    public SckStateObject(int bufSize)
    {
      buffer = new byte[bufSize];
    }
  }
}
