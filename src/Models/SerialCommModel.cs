using System;
using System.IO;
using System.IO.Ports;
using System.Diagnostics;

namespace Dchecker.Models
{
  /// <summary>
  /// シリアル通信Class
  /// </summary>
  public class SerialCommModel : CommModelBase
  {
    private SerialPort _serPort;


    /// <summary>
    /// シリアル通信Classの初期化
    /// </summary>
    public SerialCommModel()
      : base()
    {
      try
      {
        _serPort = new SerialPort();
      }
      catch (Exception ex)
      {
        StackFrame sf = new StackFrame(true);
        string line_message = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message;
        AppendCommLog("-", line_message);
      }
    }


    /// <summary>
    /// シリアルポートオープン
    /// </summary>
    /// <param name="pn">ポート番号</param>
    /// <param name="br">ボーレート</param>
    /// <returns>true:正常 false:エラー</returns>
    public bool Open(string pn, int br, int db, Parity pa, StopBits sb, int waitOpen = 200)
    {
      try
      {
        _serPort.DataReceived += new SerialDataReceivedEventHandler(receiveCallback);

        _serPort.PortName = pn;
        _serPort.BaudRate = br;
        _serPort.DataBits = db;
        _serPort.Parity = pa;
        _serPort.StopBits = sb;
        _serPort.Handshake = Handshake.None;

        // オープン
        _serPort.Open();
        _serPort.DiscardInBuffer();
        _serPort.DiscardOutBuffer();

        setTitle(pn, br, db, pa, sb);

        // オープンになるまで待つ
        DateTime limitTime = DateTime.Now.AddMilliseconds(waitOpen);

        while (DateTime.Now <= limitTime)
        {
          if (_serPort.IsOpen)
          {
            break;
          }

          DoEvents();
        }
      }
      catch (Exception ex)
      {
        StackFrame sf = new StackFrame(true);
        string line_message = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message;
        AppendCommLog("-", line_message);
        return false;
      }

      return _serPort.IsOpen;
    }

    /// <summary>
    /// シリアルポートクローズ
    /// </summary>
    public void Close()
    {
      try
      {
        if (_serPort != null)
        {
          _serPort.DataReceived -= new SerialDataReceivedEventHandler(receiveCallback);
          _serPort.Close();
        }
      }
      catch (Exception ex)
      {
        StackFrame sf = new StackFrame(true);
        string line_message = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message;
        AppendCommLog("-", line_message);
      }
    }

    public bool IsOpen()
    {
      return _serPort.IsOpen;
    }


    /// <summary>
    /// COMにデータ送信
    /// </summary>
    /// <param name="sendData">送信データ</param>
    /// <param name="len">長さ</param>
    public override int SendBytes(byte[] sendData, int len, bool waitResponse)
    {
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

      // 送信
      try
      {
        if (!_serPort.IsOpen)
        {
          return 0;
        }

        _serPort.Write(sendData, 0, len);
        loggingCommData("S", sendData, len);

        return len;
      }
      catch (Exception ex)
      {
        StackFrame sf = new StackFrame(true);
        string line_message = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message;
        AppendCommLog("S", line_message);
      }

      return 0;
    }


    /// <summary>
    /// ログ画面表示
    /// </summary>
    public override void ShowLogViewer()
    {
      _commLogViewer = new CommLogViewer(this);
      _commLogViewer.Show();
      setTitle(_serPort.PortName, _serPort.BaudRate, _serPort.DataBits, _serPort.Parity, _serPort.StopBits);
    }

    private void setTitle(string pn, int br, int db, Parity pa, StopBits sb)
    {
      if (_commLogViewer != null)
      {
        _commLogViewer.Title = pn + "," + br + "," + db + "," + pa + "," + sb;
      }
    }

    /// <summary>
    /// 受信ルーチン
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void receiveCallback(object sender, SerialDataReceivedEventArgs e)
    {
      try
      {
        // 受信データー　チェック
        int len = _serPort.BytesToRead;
        if (len > 0)
        {
          byte[] buff = new byte[len];

          // 受信データーコピー
          for (int cnt = 0; cnt < len; cnt++)
          {
            byte data = (byte)_serPort.ReadByte();

            _recvDataQue.Enqueue(data);
            buff[cnt] = data;
          }
          DataReceived.Set();
          loggingCommData("R", buff, len);
        }
      }
      catch (Exception ex)
      {
        StackFrame sf = new StackFrame(true);
        string line_message = Path.GetFileName(sf.GetFileName()) + ":" + sf.GetFileLineNumber() + " " + ex.Message;
        AppendCommLog("R", line_message);
      }
    }


    #region IDisposable Support
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          try
          {
            if (_serPort != null)
            {
              _serPort.Close();
            }
            _serPort = null;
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
}
