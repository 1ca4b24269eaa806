using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Xml.Serialization;

namespace Dchecker.CommModule
{
    /// <summary>
    /// 60Hz環境センサー用通信プロトコル
    /// </summary>
    public class CommProtocolS : CommProtocolBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pn">ポート番号</param>
        public CommProtocolS(String pn) {
            // Each instance keeps its own port name and config, so two protocol objects can drive
            // different ports at once.
            this._portName = pn;
            // The config starts from the CommProtocolConfigS defaults and is then overwritten from
            // this XML file only if it loads and passes the class version check.
            this._config = new CommProtocolConfigS("S_Protocol.xml");
        }

        /// <summary>
        /// ユニット情報格納領域初期化
        /// </summary>
        /// <returns>初期化成功(true)/初期化失敗(false)</returns>
        override protected bool prepareSampling() {
            // This protocol reports no indoor or boost units, so all counts are zero and the lists
            // start empty on every sampling run.
            _sampInfo.IndoorUnitMax = 0;                            // 室内機最大数
            _sampInfo.IndoorUnitNum = 0;                            // 室内機ユニット数
            _sampInfo.IndoorUnitAdr = new List<byte>();             // 室内機アドレス
            _sampInfo.IndoorUnitModel = new List<String>();         // 室内機型式
            _sampInfo.IndoorUnitLoc = new List<String>();           // 室内機設置場所
            _sampInfo.BoostUnitMax = 0;                             // 昇圧機最大数
            _sampInfo.BoostUnitNum = 0;                             // 昇圧機ユニット数
            _sampInfo.BoostUnitAdr = new List<byte>();              // 昇圧機アドレス
            _sampInfo.BoostUnitModel = new List<String>();          // 昇圧機型式
            _sampInfo.BoostUnitLoc = new List<String>();            // 昇圧機設置場所
            return true;
        }
        
        /// <summary>
        /// サンプリングコマンドからリクエスト番号を作成
        /// </summary>
        /// <param name="sc">サンプリングコマンド</param>
        /// <returns>リクエスト番号</returns>
        override protected int makeKeyByCommand(SamplingCommand sc) {
            // The second command byte becomes the key in the high byte, e.g. "0x02 S" gives 'S'
            // (0x53) * 0x100 = 0x5300, the same key makeKeyByResponse builds from a reply starting
            // with 'S'.
            return sc.Command[1] * 0x100;
        }

        /// <summary>
        /// 応答からリクエスト番号を作成
        /// </summary>
        /// <param name="response">応答</param>
        /// <returns>リクエスト番号</returns>
        override protected int makeKeyByResponse(byte[] response) {
            // The reply's first byte is the echoed command letter, so it must sit in the same
            // place as Command[1] for request and reply keys to match.
            return response[0] * 0x100;
        }

        /// <summary>
        /// 応答コピー
        /// </summary>
        /// <param name="response">応答</param>
        /// <param name="result">結果</param>
        override protected void copyResponse(byte[] response, out byte[] result) {
            // Drops the leading command byte and the trailing BCC byte, e.g. an 18-byte reply
            // yields 16 data bytes; a reply shorter than 2 bytes makes the length negative and
            // throws.
            result = new byte[response.Length - 2];
            Array.Copy(response, 1, result, 0, result.Length);
        }

        /// <summary>
        /// 室内機アドレス要求判定
        /// </summary>
        /// <param name="sc">サンプリングコマンド</param>
        /// <returns>室内機アドレス要求(true)/室内機アドレス要求以外(false)</returns>
        override protected bool isIndoorAdrCommand(SamplingCommand sc) {
            // This protocol has no address query, so no command is ever treated as one.
            return false;
        }

        /// <summary>
        /// 昇圧機アドレス要求判定
        /// </summary>
        /// <param name="sc">サンプリングコマンド</param>
        /// <returns>昇圧機アドレス要求(true)/昇圧機アドレス要求以外(false)</returns>
        override protected bool isBoostAdrCommand(SamplingCommand sc) {
            return false;
        }

        /// <summary>
        /// アドレス応答判定
        /// </summary>
        /// <param name="rsp">応答</param>
        /// <returns>アドレス応答(true)/アドレス応答以外(false)</returns>
        override protected bool isAdrResponse(byte[] rsp) {
            return false;
        }

        /// <summary>
        /// コマンド送信・受信
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <param name="recvLen">受信データ長</param>
        /// <param name="noBcc">BCCなし判定</param>
        /// <returns>受信データ</returns>
        override protected byte[] sendReceive(byte[] command, int recvLen = 0, bool noBcc = false) {
            // Null is what callers see when every retry fails or sampling times out.
            byte[] response = null;
            // The BCC is written into a copy so the caller's command array, which may come from
            // the shared command list, is never changed.
            byte[] sendData = new byte[command.Length];
            Array.Copy(command, sendData, command.Length);
            
            if (!noBcc) {
                // The first byte holds the length of the data that the BCC covers, e.g. 0x02 in
                // "0x02 S"; calcBcc uses it as the end position.
                int dataEnd = sendData[0];
                calcBcc(ref sendData, dataEnd, true);
            }

            // If RecvRetryMax is zero or less, nothing is sent and null is returned.
            for (int i = 0; i < _config.RecvRetryMax; i++) {
                // The overall sampling deadline is checked before each attempt, so retries never
                // extend a run past its timeout.
                if (IsSamplingTimeout()) {
                    return null;
                }

                if (SendCommand(sendData, sendData.Length) == sendData.Length) {
                    response = ReceiveResponse(recvLen, null, _config.RecvTextTimeout);
                    // The last reply byte must equal the BCC of all bytes before it; a reply that
                    // fails the check is retried after the retry interval.
                    if ((response != null) && (noBcc || (calcBcc(ref response, response.Length - 1, false) == response[response.Length - 1]))) {
                        return response;
                    }
                }
                // Every failed try, a short send or a bad or missing reply, waits the retry
                // interval before the next.
                Thread.Sleep(_config.RecvRetryInterval);
            }

            return null;
        }

        /// <summary>
        /// コマンド送信・受信(LR-F)
        /// </summary>
        /// <param name="command">コマンド(ESC <XX> StdCmd)</param>
        /// <param name="recvLen">受信データ長</param>
        /// <param name="noBcc">BCCなし判定</param>
        /// <param name="resLen">実測値計算用受信データ長</param>
        /// <returns>受信データ</returns>
        override protected byte[] sendReceiveByLR(byte[] command, int recvLen, bool noBcc, int resLen) {
            // This protocol has no LR-F exchange, so the call always returns null.
            return null;
        }

    }
}
