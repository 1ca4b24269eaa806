/*
 * Implements the base protocol over a length-prefixed frame with an inverted-sum checksum.
 * prepareSampling finds indoor units by querying addresses 0 to 6. makeKeyByCommand and
 * makeKeyByResponse are built so that an addressed command and its reply share one key.
 * sendReceive retries within the cycle deadline, while sendReceiveByLR always returns null, so the
 * "@" probe and the version reads get no reply.
 */
using System;
using System.Collections.Generic;   // for List<T>
using System.IO.Ports;
using System.Threading;


namespace Dchecker.CommModule {
    //
    // PAROX2 axA マルチ室外機メーカ変更用プロトコルM
    //
    public class CommProtocolM : CommProtocolBase {

        public CommProtocolM( string pn ) {
            _portName = pn;
            // Only a file name is given, so it is resolved against the current directory.
            _config = new CommProtocolConfigM( "M_Protocol.xml" );
        }

        /// <summary>
        /// Resets every unit list and allows up to 7 indoor units and no boosters.
        /// </summary>
        protected override bool prepareSampling() {
            bool res = false;

            // 空調サンプリング情報オブジェクトを初期化する
            _sampInfo.IndoorUnitMax   = 7;
            _sampInfo.IndoorUnitNum   = 0;
            _sampInfo.IndoorUnitAdr   = new List<byte>();
            _sampInfo.IndoorUnitModel = new List<string>();
            _sampInfo.IndoorUnitLoc   = new List<string>();
            _sampInfo.BoostUnitMax    = 0;
            _sampInfo.BoostUnitNum    = 0;
            _sampInfo.BoostUnitAdr    = new List<byte>();
            _sampInfo.BoostUnitModel  = new List<string>();
            _sampInfo.BoostUnitLoc    = new List<string>();

            // 
            // ** コマンドおよびレスポンスの値は、検針アプリ側の空調機モジュールと対向するため
            // ** PAROX2 axA側の値と異なります
            //
            for ( int i=0; i<_sampInfo.IndoorUnitMax; i++ ) {
                byte[] cmd = new byte[]{ 0x04, 0x4D, 0x41, (byte)i };   // Len, "M", cmd1,cmd2
                // Asks for a 21-byte reply with a checksum.
                byte[] resp = sendReceive( cmd, 21 );
                if ( resp != null && resp.Length >= 21 ) {
                    // A unit counts only when the reply echoes its address at byte 4 and byte 2 or
                    // 3 is non-zero.
                    if ( resp[4] == (byte)(i) ) {
                        if ( resp[2] != 0 || resp[3] != 0 ) {
                            _sampInfo.IndoorUnitNum++;
                            _sampInfo.IndoorUnitAdr.Add((byte)i);
                            _sampInfo.IndoorUnitModel.Add("");
                            _sampInfo.IndoorUnitLoc.Add("");
                        }
                    }
                    // Any reply of at least 21 bytes makes the call succeed, even when no unit is
                    // counted.
                    res = true;
                }
            }
            _sampInfo.IndoorUnitAdr.Sort();
            return res;
        }

        protected override int makeKeyByCommand( SamplingCommand sc ) {
            // Example: {0x04,0x4D,0x41,0x03} gives 0x41*256+3 = 16643; unaddressed commands use
            // only the code times 256.
            int key = sc.Command[2] * 256;
            if ( isIndoorAdrCommand(sc) || isBoostAdrCommand(sc) ) {
                key += sc.Command[3];
            }
            return key;
        }

        protected override int makeKeyByResponse( byte[] response ) {
            // A reply with byte 1 = 0x41 and byte 4 = 3 also gives 16643, matching its command.
            int key = response[1]*256;
            if ( isAdrResponse( response ) ) {
                key += response[4];
            }
            return key;
        }

        protected override void copyResponse( byte[] response, out byte[] result ) {
            // Drops the first two bytes and the trailing checksum: a 21-byte reply yields bytes 2
            // to 19.
            result = new byte[response.Length - 3];
            Array.Copy( response, 2, result, 0, result.Length );
        }


        /// <summary>
        /// Only kind 2 commands with one of these two codes in byte 2 take an indoor unit address.
        /// </summary>
        protected override bool isIndoorAdrCommand( SamplingCommand sc ) {
            if ( sc.CommandKind == 2 ) {
                if ( sc.Command[2] == 0x41 || sc.Command[2] == 0x42 ) {
                    return true;
                }
            }
            return false;
        }

        protected override bool isAdrResponse( byte[] rsp ) {
            if ( rsp[1] == 0x41 || rsp[1] == 0x42 ) {
                return true;
            }
            return false;
        }

        protected override void setUnitAdrToCommand( ref byte[] cmd, byte adr ) {
            cmd[3] = adr;
        }

        /// <summary>
        /// 空調機とのコマンド・レスポンスシーケンスおよび再送制御含む
        /// </summary>
        protected override byte[] sendReceive( byte[] command, int recvLen=0, bool noBcc=false ) {
            byte[] buff = null;
            // Copied so that appending the checksum never grows the caller's array.
            byte[] sendData = new byte[command.Length];
            Array.Copy( command, sendData, command.Length );
            if ( noBcc == false ) {
                int len = sendData[0];
                // Byte 0 is the frame length, so {0x04,0x4D,0x41,0x00} gets checksum 0x6D at index
                // 4 and 5 bytes are sent.
                calcBcc( ref sendData, len, true );     // 先頭バイトの長さ分の合計をビット反転したものをチェックサムとして付加
            }
            for ( int i=0; i<_config.RecvRetryMax; i++ ) {
                // Each try first checks the cycle deadline; a RecvRetryMax of 0 returns null
                // without sending.
                if ( IsSamplingTimeout() ) return null;
                if ( SendCommand( sendData, sendData.Length ) == sendData.Length ) {
                    buff = ReceiveResponse( recvLen, null, _config.RecvTextTimeout );

                    // 受信データおよび送受信以上無し判断
                    if ( buff != null ) {
                        // A reply is accepted when its last byte equals the checksum of all the
                        // others; otherwise the call sleeps and retries.
                        if ( noBcc || calcBcc( ref buff, buff.Length-1 ) == buff[buff.Length-1] ) {
                            return buff;
                        }
                    }
                }
                Thread.Sleep(_config.RecvRetryInterval);
            }
            return null;
        }

        protected override byte[] sendReceiveByLR( byte[] command, int recvLen, bool noBcc, int resLen ) {
            return null;
        }
    }
}
