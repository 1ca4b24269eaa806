/*
 * Adapts the protocol class CommProtocolA to the device described by CommProtocolConfigI. The
 * constructor stores the port name and loads that config. prepareSampling sets up a single indoor
 * unit at address 0 and no boost units. The address-request and address-reply checks always answer
 * false, so no sampling command or reply is treated as an address exchange, and the LR send path
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;

namespace Dchecker.CommModule
{
    /// <summary>
    /// 60Hz用通信プロトコルクラス
    /// </summary>
    public class CommProtocolI : CommProtocolA
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pn">ポート番号</param>
        public CommProtocolI(String pn) {
            this._portName = pn;
            // The config file name is relative, so it is resolved against the current working
            // directory; without a usable file the CommProtocolConfigI defaults apply.
            this._config = new CommProtocolConfigI("I_Protocol.xml");
        }

        /// <summary>
        /// ユニット情報格納領域初期化
        /// </summary>
        /// <returns>初期化成功(true)/初期化失敗(false)</returns>
        override protected bool prepareSampling() {
            // The three indoor lists each get one entry, address 0 with an empty model and
            // location, matching the indoor counts of 1. The boost lists stay empty to match the
            // boost counts of 0.
            _sampInfo.IndoorUnitMax = 1;                                // 室内機最大数
            _sampInfo.BoostUnitMax = 0;                                 // 昇圧機最大数
            _sampInfo.IndoorUnitNum = 1;                                // 室内機ユニット数
            _sampInfo.BoostUnitNum = 0;                                 // 昇圧機ユニット数
            _sampInfo.IndoorUnitAdr = new List<byte>();                 // 室内機アドレス
            _sampInfo.IndoorUnitModel = new List<String>();             // 室内機型式
            _sampInfo.IndoorUnitLoc = new List<String>();               // 室内機設置場所
            _sampInfo.IndoorUnitAdr.Add(0);
            _sampInfo.IndoorUnitModel.Add("");
            _sampInfo.IndoorUnitLoc.Add("");
            _sampInfo.BoostUnitAdr = new List<byte>();                  // 昇圧機アドレス
            _sampInfo.BoostUnitModel = new List<String>();              // 昇圧機型式
            _sampInfo.BoostUnitLoc = new List<String>();                // 昇圧機設置場所
            return true;
        }

        /// <summary>
        /// 室内機アドレス要求判定
        /// </summary>
        /// <param name="sc">サンプリングコマンド</param>
        /// <returns>室内機アドレス要求(true)/室内機アドレス要求以外(false)</returns>
        override protected bool isIndoorAdrCommand(SamplingCommand sc)
        {
            return false;
        }

        /// <summary>
        /// 昇圧機アドレス要求判定
        /// </summary>
        /// <param name="sc">サンプリングコマンド</param>
        /// <returns>昇圧機アドレス要求(true)/昇圧機アドレス要求以外(false)</returns>
        override protected bool isBoostAdrCommand(SamplingCommand sc)
        {
            return false;
        }

        /// <summary>
        /// アドレス応答判定
        /// </summary>
        /// <param name="rsp">応答</param>
        /// <returns>アドレス応答(true)/アドレス応答以外(false)</returns>
        override protected bool isAdrResponse(byte[] rsp)
        {
            return false;
        }

        /// <summary>
        /// コマンド送信・受信(LR-F)
        /// </summary>
        /// <param name="command">コマンド(ESC <XX> StdCmd)</param>
        /// <param name="recvLen">受信データ長</param>
        /// <param name="noBcc">BCCなし判定</param>
        /// <param name="resLen">実測値計算用受信データ長</param>
        /// <returns>受信データ</returns>
        override protected byte[] sendReceiveByLR(byte[] command, int recvLen, bool noBcc, int resLen)
        {
            // Returns null on every call without using the port.
            return null;
        }
    }
}
