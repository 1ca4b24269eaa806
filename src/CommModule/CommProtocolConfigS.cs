/*
 * Sets defaults for a 9600 baud, 8-bit, even-parity, one-stop-bit link, with the detect exchange
 * and four sampling commands. The file-name constructor lets LoadConfig override them.
 */
using System;
using System.IO.Ports;
using System.Xml.Serialization;

namespace Dchecker.CommModule
{
    /// <summary>
    /// シリアルポート通信設定情報格納クラス
    /// </summary>
    public class CommProtocolConfigS : CommProtocolConfigBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CommProtocolConfigS() {
            this.BaudRate = 9600;

            this.DataBits = 8;

            this.Parity = Parity.Even;

            this.StopBits = StopBits.One;

            this.RecvTextTimeout = 500;            //初期は２回程度リトライできる程度のタイムアウト設定

            this.RecvRetryMax = 3;

            this.RecvRetryInterval = 200;

            this.DetectCommand = "0, 0x02 S 0xAA, 0, 18, 0";

            // Matches a reply of at least 18 bytes whose first byte is 0x53 ("S"); every later
            // position is a wildcard.
            this.DetectResponse = "S 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x*, 0, 18";

            // Each command is 0x02 plus one letter, with BCC added; the first expects 6 bytes, the
            // others 18.
            this.SampCommands = new string[] {
                "0, 0x02 P, 1, 6, 0",           // ユニット間お知らせ
                "0, 0x02 S, 1, 18, 0",          // 温度
                "0, 0x02 T, 1, 18, 0",          // 高低圧
                "0, 0x02 U, 1, 18, 0"           // 特殊運転
                };
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="configFile">ファイル名</param>
        public CommProtocolConfigS(String configFile)
            : this()
        {
            this.LoadConfig(configFile);
        }
    }
}
