/*
 * Sets defaults for a 2400 baud, 8-bit, even-parity, two-stop-bit link, with the detect exchange
 * and ten sampling commands in the base class's string formats. The file-name constructor lets
 * LoadConfig override them.
 */
using System;
using System.IO.Ports;
using System.Xml.Serialization;

namespace Dchecker.CommModule
{
    /// <summary>
    /// シリアルポート通信設定情報格納クラス（空調課向け）
    /// </summary>
    public class CommProtocolConfigM : CommProtocolConfigBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CommProtocolConfigM() {
            this.BaudRate = 2400;

            this.DataBits = 8;

            this.Parity = Parity.Even;

            this.StopBits = StopBits.Two;

            this.RecvTextTimeout = 500;            //初期は２回程度リトライできる程度のタイムアウト設定

            this.RecvRetryMax = 3;

            this.RecvRetryInterval = 200;

            // Sent as nine bytes with no added BCC and an expected response length of 1.
            this.DetectCommand = "0, 0x02 N 0xAF 0x30 0x30 0x30 0x30 0xBD 0x03, 0, 1, 0";

            // Matches any reply whose first byte is 0x4E ("N").
            this.DetectResponse = "N, 0, 1";

            // Each entry sends 0x04, "M" and two more bytes, with BCC added and a response length
            // of 21; the last two use kind 2, the rest kind 0.
            this.SampCommands = new string[] {
                "0, 0x04 M 0x00 0x00, 1, 21, 0",            //条件設定状態（一括）
                "0, 0x04 M 0x01 0x00, 1, 21, 0",            //条件設定状態（室内機）
                "0, 0x04 M 0x02 0x00, 1, 21, 0",            //条件設定状態（昇圧機）
                "0, 0x04 M 0x04 0x00, 1, 21, 0",            //室内機台数
                "0, 0x04 M 0x05 0x00, 1, 21, 0",            //ユニット定格容量
                "0, 0x04 M 0x06 0x00, 1, 21, 0",            //最大ユニット定格容量
                "0, 0x04 M 0x07 0x00, 1, 21, 0",            //昇圧機台数
                "0, 0x04 M 0x40 0x00, 1, 21, 0",            //状態監視
                "2, 0x04 M 0x41 0x00, 1, 21, 0",            //異常
                "2, 0x04 M 0x42 0x00, 1, 21, 0"             //昇圧機異常
                };
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="configFile">ファイル名</param>
        public CommProtocolConfigM(String configFile)
            : this()
        {
            this.LoadConfig(configFile);
        }
    }
}
