/*
 * Implements one device protocol on top of the shared protocol base. It frames commands with a
 * length byte and a check byte, exchanges them through the base's send and receive calls, and
 * supplies the hooks the base uses to key, trim and chain responses. prepareSampling first asks
 * for unit counts, then sweeps the indoor and booster address ranges to fill the address, model
 * and location lists of the sampling info. sendReceive retries a framed exchange until a header
 * from the queried source and a matching check byte arrive, while sendReceiveByLR makes a single
 * fixed-length exchange. Commands and responses that carry an address are keyed as type byte × 256
 * plus the unit address.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Dchecker.CommModule
{
    public class CommProtocolA : CommProtocolBase
    {
        /// <summary>
        /// Leaves _portName and _config unset; only the other constructor sets the port name and
        /// loads the settings file.
        /// </summary>
        public CommProtocolA()
        {
        }
        public CommProtocolA(string pn)
        {
            _portName = pn;
            // The retry count, retry interval and receive timeout used below come from this
            // configuration.
            _config = new CommProtocolConfigA("A_Protocol.xml");
        }

        override protected bool prepareSampling()
        {
            byte[] cmd;
            byte[] res;

            bool ret = false;

            //マルチ室内機1-2の応答
            cmd = new byte[] { 0x03, 0x40, 0x00 };
            // A reply starting with 0x40 and longer than 13 bytes gives the indoor max and count
            // from bytes 11 and 12; longer than 15 bytes also gives the booster pair from bytes 13
            // and 14. Only this query sets ret.
            res = sendReceive(cmd);
            if (res != null)
            {
                if (res[0] == 0x40 && res.Length > 13)
                {
                    _sampInfo.IndoorUnitMax = res[11];
                    _sampInfo.IndoorUnitNum = res[12];
                    ret = true;
                }
                if (res[0] == 0x40 && res.Length > 15)
                {
                    _sampInfo.BoostUnitMax = res[13];
                    _sampInfo.BoostUnitNum = res[14];
                    ret = true;
                }
            }

            //室内機検索
            _sampInfo.IndoorUnitAdr = new List<byte>();
            _sampInfo.IndoorUnitModel = new List<string>();
            _sampInfo.IndoorUnitLoc = new List<string>();
            bool roll1 = false;
            // The count from the first query is discarded and recounted by the sweep; only the max
            // is kept unless the sweep finds more units.
            _sampInfo.IndoorUnitNum = 0;
            // One sweep over the 15 addresses; a query that returns null (a receive failure or a
            // sampling timeout) ends it early.
            for (int i = 0; i < 15; i++)
            {
                cmd = new byte[] { 0x03, 0x40, (byte)(0x40 + i) };
                res = sendReceive(cmd);
                if (res != null)
                {
                    if (res[0] == 0x40 && res.Length >= 6)
                    {
                        //室内機
                        int tmpIndoorNum = res[2] - 3;
                        // Byte 2 minus 3 is the number of addresses that follow from byte 3: a
                        // value of 5 gives two units, read from bytes 3 and 4.
                        _sampInfo.IndoorUnitNum += tmpIndoorNum;

                        for (int j = 0; j < tmpIndoorNum; j++)
                        {
                            _sampInfo.IndoorUnitAdr.Add(res[3 + j]);
                            _sampInfo.IndoorUnitModel.Add("");
                            _sampInfo.IndoorUnitLoc.Add("");
                        }

                        roll1 = true;
                    }
                }
                else
                {
                    //受信タイムアウトなら即抜ける
                    break;
                }
            }
            // Sorting puts the addresses in ascending order; the parallel model and location lists
            // hold only empty strings at this point.
            _sampInfo.IndoorUnitAdr.Sort();     //ソートしてみる
            //見つからなかった時もアドレスと大きさちゃんと作っておく
            if (_sampInfo.IndoorUnitNum == 0)
            {
                // Finding no units still counts as a finished sweep, with empty lists and a zero
                // count.
                roll1 = true;
            }
            if (_sampInfo.IndoorUnitNum > _sampInfo.IndoorUnitMax)
            {
                // The max is raised so it is never below the number of units actually found.
                _sampInfo.IndoorUnitMax = _sampInfo.IndoorUnitNum;
            }


            //ブースター検索
            _sampInfo.BoostUnitAdr = new List<byte>();
            _sampInfo.BoostUnitModel = new List<string>();
            _sampInfo.BoostUnitLoc = new List<string>();
            bool roll2 = false;
            _sampInfo.BoostUnitNum = 0;
            // Same sweep for booster units, with query bytes 0x60 through 0x6E instead of 0x40
            // through 0x4E.
            for (int i = 0; i < 15; i++)
            {
                cmd = new byte[] { 0x03, 0x40, (byte)(0x60 + i) };
                res = sendReceive(cmd);
                if (res != null)
                {
                    if (res[0] == 0x40 && res.Length >= 6)
                    {
                        //ブースター
                        int tmpBoostNum = res[2] - 3;
                        _sampInfo.BoostUnitNum += tmpBoostNum;
                        for (int j = 0; j < tmpBoostNum; j++)
                        {
                            _sampInfo.BoostUnitAdr.Add(res[3 + j]);
                            _sampInfo.BoostUnitModel.Add("");
                            _sampInfo.BoostUnitLoc.Add("");
                        }

                        roll2 = true;
                    }
                }
                else
                {
                    //受信タイムアウトなら即抜ける
                    break;
                }
            }
            _sampInfo.BoostUnitAdr.Sort();      //ソートしてみる
            //見つからなかった時もアドレスと大きさちゃんと作っておく
            if (_sampInfo.BoostUnitNum == 0)
            {
                roll2 = true;
            }
            if (_sampInfo.BoostUnitNum > _sampInfo.BoostUnitMax)
            {
                _sampInfo.BoostUnitMax = _sampInfo.BoostUnitNum;
            }

            // roll1 and roll2 end true both when units answer and when none do, so the result
            // follows the first query.
            return ret && roll1 && roll2;
        }

        override protected int makeKeyByCommand(SamplingCommand sc)
        {
            // For example, Command[2] 0x50 with address 0x41 gives 0x5041, while non-address types
            // use only the type byte × 256. The key matches makeKeyByResponse when the reply
            // echoes these bytes.
            int key = sc.Command[2] * 256;  //コマンド種別
            if (isIndoorAdrCommand(sc) || isBoostAdrCommand(sc))
            {
                key += sc.Command[3];       //室内機アドレス
            }
            return key;
        }
        override protected int makeKeyByResponse(byte[] response)
        {
            // response[1] is the type and response[4] the unit address, so a reply whose bytes 1
            // and 4 equal the command's bytes 2 and 3 gets the same key as the command.
            int key = response[1] * 256;    //コマンド種別

            if (isAdrResponse(response))
            {
                key += response[4];
            }
            return key;
        }
        override protected void copyResponse(byte[] response, out byte[] result)
        {
            // Drops the three header bytes and the trailing check byte: a 10-byte response gives 6
            // bytes copied from index 3.
            result = new byte[response.Length - (3 + 1)];   //Cmd,Dst,Src,、BCC
            Array.Copy(response, 3, result, 0, result.Length);
        }

        override protected bool isContinuousResponse(SamplingCommand sc, byte[] rsp)
        {


            // For type A and C commands, a nonzero byte just before the check byte means more data
            // follows; makeNextCommand then raises the type byte by one for the next request.
            if (sc.CommandKind == CommandKind.TypeA || sc.CommandKind == CommandKind.TypeC)
            {
                //Aナビ,C新規
                int MaxIndex = rsp.Length - 2;
                if (rsp[MaxIndex] != 0x00)
                {
                    return true;
                }
            }
            return false;
        }
        override protected void makeNextCommand(ref byte[] cmd)
        {
            cmd[2] = (byte)(cmd[2] + 1);
        }
        override protected bool isIndoorAdrCommand(SamplingCommand sc)
        {
            if (sc.Command[2] == 0x50 || sc.Command[2] == 0x60)
            {
                return true;
            }
            return false;
        }
        override protected bool isBoostAdrCommand(SamplingCommand sc)
        {
            // Any type byte from 0x70 to 0x7F is a booster address command.
            if ((sc.Command[2] & 0xF0) == 0x70)
            {
                return true;
            }
            return false;
        }
        override protected bool isAdrResponse(byte[] rsp)
        {
            // Accepts the same type bytes as isIndoorAdrCommand and isBoostAdrCommand, read at
            // response index 1.
            if (rsp[1] == 0x50 || rsp[1] == 0x60 || (rsp[1] & 0xF0) == 0x70)
            {
                return true;
            }
            return false;
        }

        override protected void setUnitAdrToCommand(ref byte[] cmd, byte adr)
        {
            // The unit address sits in byte 3, the same byte makeKeyByCommand adds to the key.
            cmd[3] = adr;
        }

        override protected byte[] sendReceive(byte[] command,
                                     int recvLen = 0,
                                     bool noBcc = false)
        {
            byte[] rslt = null;
            // The command is copied so that writing the check byte leaves the caller's array
            // unchanged, and every retry sends the same framed bytes.
            byte[] tmpCommand = new byte[command.Length];
            Array.Copy(command, tmpCommand, command.Length);

            if (!noBcc)
            {
                //BCCを確定
                int len = tmpCommand[0];
                // The first byte gives the length that calcBcc covers when it sets the check byte.
                calcBcc(ref tmpCommand, len, true);
            }

            for (int i = 0; i < _config.RecvRetryMax; i++)
            {
                // Checked before every try, so a sampling timeout aborts the exchange with null.
                if (IsSamplingTimeout())
                {
                    //中断要求を確認
                    return null;
                }

                int rlen = SendCommand(tmpCommand, tmpCommand.Length);
                if (rlen == tmpCommand.Length)
                {
                    //ヘッダ部受信
                    byte[] firstHeader = ReceiveResponse(3, null, _config.RecvTextTimeout);

                    //ヘッダ部の送り元が送ったアドレスと同じ、長さがOKなら
                    if (firstHeader != null && firstHeader[0] == 0x40 && firstHeader[1] == tmpCommand[2])
                    {
                        // The header must start with 0x40 and come from the queried address
                        // (command byte 2). Its third byte is the remaining length plus one, so 6
                        // means 5 more bytes and an 8-byte frame.
                        int restLen = firstHeader[2] - 1;
                        if (restLen > 0)
                        {
                            //残りのボディ部、BCCを受信
                            byte[] seconBody = ReceiveResponse(restLen, null, _config.RecvTextTimeout);

                            //全部を保持
                            if (seconBody != null)
                            {
                                rslt = new byte[3 + restLen];
                                Array.Copy(firstHeader, rslt, firstHeader.Length);
                                Array.Copy(seconBody, 0, rslt, 3, seconBody.Length);

                                // The check byte is recomputed over every byte except the last and
                                // compared with the last. A mismatch, a short reply or a wrong
                                // source all fall through to the retry pause.
                                if (calcBcc(ref rslt, rslt.Length - 1, false) == rslt[rslt.Length - 1])
                                {
                                    //BCC検査
                                    return rslt;
                                }
                            }
                        }
                    }
                }
                //ダメだったときは、リトライへ
                System.Threading.Thread.Sleep(_config.RecvRetryInterval);
            }
            // All RecvRetryMax tries failed.
            return null;
        }


        /// <summary>
        /// Unlike sendReceive, this makes one attempt and expects a reply of exactly resLen bytes,
        /// with no header parsing and no timeout check.
        /// </summary>
        override protected byte[] sendReceiveByLR(byte[] command, int recvLen, bool noBcc, int resLen)
        {
            byte[] rslt = null;
            byte[] tmpCommand = new byte[command.Length];
            Array.Copy(command, tmpCommand, command.Length);

            if (!noBcc)
            {
                //BCCを確定
                int len = tmpCommand[0];
                calcBcc(ref tmpCommand, len, true);
            }

            // This read happens before sending, so leftover bytes are not taken as the start of
            // the reply.
            _commBase.ReceiveBytes(0, null, 0, false);	//受信バッファ消去

            int sLen = SendCommand(tmpCommand, tmpCommand.Length);
            if (sLen == tmpCommand.Length)
            {
                rslt = ReceiveResponse(resLen, null, _config.RecvTextTimeout);

                if (rslt == null)
                {
                    return null;
                }

                // A 6-byte reply must start with 0x4C and an 18-byte reply with 0x52; replies of
                // other lengths skip this first-byte check.
                if ((resLen == 0x06 && rslt[0] != 0x4C) ||
                    (resLen == 0x12 && rslt[0] != 0x52))
                {
                    return null;
                }

                // Same check-byte test as sendReceive, but a failure returns null with no retry.
                if (calcBcc(ref rslt, rslt.Length - 1, false) != rslt[rslt.Length - 1])
                {
                    return null;
                }
                return rslt;
            }
            return null;
        }
    }
}
