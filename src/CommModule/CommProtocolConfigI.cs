/*
 * Sets the defaults used by CommProtocolI: 9600 baud, 8 data bits, even parity, one stop bit, a
 * 500 ms receive timeout, three tries 200 ms apart, a detect command with its reply pattern, and a
 * long list of sampling commands. Every string uses the formats parsed by GetCommand and
 * CheckResponse in the base class. The file-name constructor first applies these defaults, then
 * lets LoadConfig replace them from XML when the file exists and its version fits.
 */
using System;
using System.IO.Ports;
using System.Xml.Serialization;
//60Hz環境センサー通信仕様対応
namespace Dchecker.CommModule
{
    /// <summary>
    /// シリアルポート通信設定情報格納クラス
    /// </summary>
    public class CommProtocolConfigI : CommProtocolConfigBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CommProtocolConfigI() {
            this.BaudRate = 9600;

            this.DataBits = 8;

            this.Parity = Parity.Even;

            this.StopBits = StopBits.One;

            this.RecvTextTimeout = 500;            //初期は２回程度リトライできる程度のタイムアウト設定

            this.RecvRetryMax = 3;

            this.RecvRetryInterval = 200;

            // GetCommand reads this as kind 0, the bytes 0x03 0x40 0x60 0x5C ("@" is 0x40), no
            // added BCC, response length 0 and errors not ignored.
            this.DetectCommand = "0, 0x03 @ 0x60 0x5C, 0, 0, 0";

            // CheckResponse reads this as a pattern of 0x40 0x60 followed by wildcards, checked
            // from offset 0 for 18 positions. A reply matches when it has at least 18 bytes and
            // its first two bytes are 0x40 and 0x60.
            this.DetectResponse = "@ 0x60 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x*, 0, 18";

            // Each entry reads as kind, command bytes, BCC flag, response length and ignore flag;
            // every entry here sets the BCC flag, a response length of 0 and no ignore, and the
            // kind values used are 0, 1, 4 and 5. The 0x03 entries carry three command bytes, e.g.
            // "4, 0x03 @ 0x60, 1, 0, 0" gives 0x03 0x40 0x60, while the 0x04 entries add a
            // trailing 0x00, e.g. 0x04 0x40 0x70 0x00.
            this.SampCommands = new string[] {
                //    本来は空調課向けに作られたデバッグ仕様
                //    60Hz環境センサー通信仕様に従い、ここはNOP(No operation)に変更
                "0, 0x03 @ 0x00, 1, 0, 0",

                //空調通信アドレス10
                //24時間サンプリング(接続確認等)
                "0, 0x03 @ 0x10, 1, 0, 0",

                //空調通信アドレス11
                //AR22(AION)前号機対応
                //LM22(AION)前号機対応
                "0, 0x03 @ 0x11, 1, 0, 0",

                //空調通信アドレス20
                //Squall Hurricane Split
                "1, 0x03 @ 0x20, 1, 0, 0",

                //空調通信アドレス30
                //Blizzard対応
                "1, 0x03 @ 0x30, 1, 0, 0",

                //空調通信アドレス６０
                //４UNIT（100AMの場合）対応①
                //ユニット毎のセマフォ、最大運転UNIT数、能力ｺｰﾄﾞ、各弁開度目標値、吐出温度回路
                //ON/OFF毎の高低圧、各回路上下限温度に分割して、状態監視機能応答
                //電子膨張弁開度要求値
                //主電子膨張弁開度
                //膨張弁の開度目標値
                //ユニット容量
                //電子膨張弁２開度
                "4, 0x03 @ 0x60, 1, 0, 0",
                // 空調通信アドレス６１
                // 膨張弁別室用開度
                "4, 0x03 @ 0x61, 1, 0, 0",
                
                // 空調通信アドレス６２
                // 運転状態監視_Status
                "4, 0x03 @ 0x62, 1, 0, 0",
                // 空調通信アドレス６３
                // LANアドレス表示
                "4, 0x03 @ 0x63, 1, 0, 0",
                //空調通信アドレス６４
                //主用と待機用の切替回数表示機能
                "4, 0x03 @ 0x64, 1, 0, 0",
                "4, 0x03 @ 0x65, 1, 0, 0",
                "4, 0x03 @ 0x66, 1, 0, 0",
                //空調通信アドレス６７
                //能力アップ来運転の判定する回路の温度(回路0で代表)
                //電子膨張弁1(主)開度移動平均値(現在の開度)
                //電子膨張弁2(脇用）開度移動平均値（現在の開度）
                "4, 0x03 @ 0x67, 1, 0, 0",
                //空調通信アドレス６８
                //弁漏れ検知機能F90(0)実施前後の電子膨張弁移動平均
                //弁漏れ発生時の移動平均値（開度学習値）
                //弁漏れ発生時の各単体Vの動作状態
                //弁漏れ発生時のセマフォ落下状態bit0=Sem1
                "4, 0x03 @ 0x68, 1, 0, 0",
                
                //空調通信アドレス６９
                "4, 0x03 @ 0x69, 1, 0, 0",
                
                //空調通信アドレス６A
                "4, 0x03 @ 0x6A, 1, 0, 0",
                  
                //空調通信アドレス６Ｂ
                //除湿回収運転A1021/A1031(dirt17)対応 SubMicon状態監視
                "4, 0x03 @ 0x6B, 1, 0, 0",
                "4, 0x03 @ 0x6C, 1, 0, 0",
                "4, 0x03 @ 0x6D, 1, 0, 0",
                "4, 0x03 @ 0x6E, 1, 0, 0",
                "4, 0x03 @ 0x6F, 1, 0, 0",                                
                //空調通信アドレスＡ０
                //Sub64サンプリングl
                "4, 0x03 @ 0xA0, 1, 0, 0",                
                  
                //空調通信アドレスＡ１
                //Squall3参考データ      
                "4, 0x03 @ 0xA1, 1, 0, 0",
                "4, 0x03 @ 0xA2, 1, 0, 0",
                "4, 0x03 @ 0xA3, 1, 0, 0",
                "4, 0x03 @ 0xA4, 1, 0, 0",
                "4, 0x03 @ 0xA5, 1, 0, 0",
                "4, 0x03 @ 0xA6, 1, 0, 0",
                "4, 0x03 @ 0xA7, 1, 0, 0",
                "4, 0x03 @ 0xA8, 1, 0, 0",                
                //空調通信アドレスＡ９
                //Squall4 S5/S6参考データ                    
                "4, 0x03 @ 0xA9, 1, 0, 0",                
                  
                //空調通信アドレスＡ０
                "4, 0x03 @ 0xA0, 1, 0, 0",                 
                //空調通信アドレスＡＡ
                //Squall4 S5/S6参考データ
                "4, 0x03 @ 0xAA, 1, 0, 0",
                "4, 0x03 @ 0xAB, 1, 0, 0",
                "4, 0x03 @ 0xAC, 1, 0, 0",
                "4, 0x03 @ 0xAD, 1, 0, 0",
                "4, 0x03 @ 0xAE, 1, 0, 0",
                "4, 0x03 @ 0xAF, 1, 0, 0",
                
                //空調通信アドレス７０
                //主電制御用データ  主電開度１８３０～２２３０
                "5, 0x04 @ 0x70 0x00, 1, 0, 0",
                
                //空調通信アドレス７１
                //主電制御用データ  圧縮機偏差1 ts-tcave
                "5, 0x04 @ 0x71 0x00, 1, 0, 0",
                
                //空調通信アドレス７２
                //主電制御用データ  圧縮機偏差　ts-tr
                "5, 0x04 @ 0x72 0x00, 1, 0, 0",
                
                //空調通信アドレス７３
                //主電制御用データ  tcss1-te
                "5, 0x04 @ 0x73 0x00, 1, 0, 0",
                
                //空調通信アドレス７４
                //主電制御用データ  te-te2(te2はtr表示の処に出る。今はみなし温度)
                "5, 0x04 @ 0x74 0x00, 1, 0, 0",
                
                //空調通信アドレス７５
                //主電制御用データ  CAP比
                "5, 0x04 @ 0x75 0x00, 1, 0, 0",
                
                //空調通信アドレス７６
                //主電制御用データ  Vrpsサンプリング最大値
                "5, 0x04 @ 0x76 0x00, 1, 0, 0",
                
                //空調通信アドレス７７
                //主電制御用データ  Vrpsサンプリング最小値
                "5, 0x04 @ 0x77 0x00, 1, 0, 0",
                
                //空調通信アドレス７８
                //主電制御用データ  開度変更可能値
                "5, 0x04 @ 0x78 0x00, 1, 0, 0",
                
                //空調通信アドレス７９
                //主電制御用データ  対象圧縮機運転周波数
                "5, 0x04 @ 0x79 0x00, 1, 0, 0",

                //空調通信アドレス７Ａ
                //主電制御用データ  圧縮機停止時間
                "5, 0x04 @ 0x7A 0x00, 1, 0, 0",
                
                //空調通信アドレス７Ｂ
                "5, 0x04 @ 0x7B 0x00, 1, 0, 0",
                
                //空調通信アドレス７Ｃ
                //主電制御用データ  運転周波数最大値
                "5, 0x04 @ 0x7C 0x00, 1, 0, 0",
                
                //空調通信アドレス７Ｄ
                //主電制御用データ  低圧Pe最大値
                "5, 0x04 @ 0x7D 0x00, 1, 0, 0",
                
                //空調通信アドレス７Ｅ
                //主電制御用データ  低圧Pe最小値
                "5, 0x04 @ 0x7E 0x00, 1, 0, 0",
                
                //空調通信アドレス７Ｆ
                //主電制御用データ  液Temp. T2最大値
                "5, 0x04 @ 0x7F 0x00, 1, 0, 0"
            };
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="configFile">ファイル名</param>
        public CommProtocolConfigI(String configFile)
            : this()
        {
            // Runs after this() has set the defaults. When the file is missing or of another
            // version, LoadConfig returns false and the defaults stay; the result is not checked.
            this.LoadConfig(configFile);
        }
    }


}
