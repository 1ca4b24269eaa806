/*
 * Holds the serial port settings, receive timeout and retry values, and the command and reply
 * pattern strings for one device protocol, and moves them to and from XML. The static GetCommand
 * and CheckResponse parse these comma-separated strings into bytes. GetCommand fills a
 * SamplingCommand, and CheckResponse matches a received reply against a pattern that may hold
 * wildcard bytes. LoadConfig reads a file with a serializer that knows the four derived config
 * types, compares the file's ClassVersion with this object's, and on a match copies the fields in
 * through DeepCopy. WriteXml writes this object with the same serializer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;

namespace Dchecker.CommModule
{
    /// <summary>
	/// シリアルポート通信設定情報クラス
	/// </summary>
	[Serializable]
	public class CommProtocolConfigBase {
		/// <summary>
		/// LoadConfig reads this as three dot-separated parts: it compares the second part as text
		/// and parses the third as an integer, so the value must keep at least three parts with a
		/// numeric third. For example, "ClassVersion.1.0" gives major "1" and minor 0. DeepCopy
		/// does not copy this field, so after a load the object keeps its own version string.
		/// </summary>
		public String ClassVersion = "ClassVersion.1.0";     // 先頭にclassVersionを付けること

        ///////////////////////
        //  ポート属性
        //

        /// <summary>ポート属性：ボーレート(bps)</summary>
		public int BaudRate;

		/// <summary>ポート属性：データビット数</summary>
		public int DataBits;

		/// <summary>ポート属性：パリティ</summary>
		public Parity Parity;

		/// <summary>ポート属性：ストップビット</summary>
		public StopBits StopBits;

        //////////////////
        //  プロトコル属性
        //

        /// <summary>推奨プロトコル属性：受信テキスト監視タイムアウト(msec)</summary>
		public int RecvTextTimeout;

		/// <summary>推奨プロトコル属性：受信リトライ最大数</summary>
		public int RecvRetryMax;

		/// <summary>推奨プロトコル属性：受信リトライインターバル(msec)</summary>
		public int RecvRetryInterval;

		/// <summary>検出時送信コマンド</summary>
		public String DetectCommand;

		/// <summary>検出時受信応答</summary>
		public String DetectResponse;

		/// <summary>推奨プロトコル属性：サンプリングコマンド</summary>
		public string[] SampCommands;

        /// <summary>
        /// クラス内容複製
        /// </summary>
        /// <param name="src">複製元</param>
		public void DeepCopy(CommProtocolConfigBase src) {
            // Copies every setting except ClassVersion from src into this object; src.SampCommands
            // must not be null, because its Length is read.
            this.BaudRate = src.BaudRate;
			this.DataBits = src.DataBits;
			this.Parity = src.Parity;
			this.StopBits = src.StopBits;
			this.RecvTextTimeout = src.RecvTextTimeout;
			this.RecvRetryMax = src.RecvRetryMax;
			this.RecvRetryInterval = src.RecvRetryInterval;
			this.DetectCommand = src.DetectCommand;
			this.DetectResponse = src.DetectResponse;
			// Array.Resize creates the array when this one is null and otherwise reallocates it to
			// the source length; the copy then fills it, so this object never shares src's array
			// and later edits to one array leave the other alone.
			Array.Resize(ref this.SampCommands, src.SampCommands.Length);
			Array.Copy(src.SampCommands, this.SampCommands, this.SampCommands.Length);
		}
		
        /// <summary>
        /// コマンド取得
        /// </summary>
        /// <param name="src">元文字列</param>
        /// <param name="sc">サンプリングコマンド</param>
        /// <returns>バイト列コマンド</returns>
        static public byte[] GetCommand(string src, ref SamplingCommand sc) {
            // Parses "kind, bytes, addBcc, responseLength, ignoreError" into sc field by field. A
            // field that is missing or fails to parse leaves the matching member of sc as it was.
            // The result is sc.Command, so with fewer than two fields the caller gets back
            // whatever Command sc already held.
            ArrayList retTxt = new ArrayList();
            string[] arg = src.Split(',');
            if (arg.Length > 0) {
                try {
                    // Convert.ToInt16 accepts leading and trailing spaces, so the blank after each
                    // comma, as in "0, 0x03 ...", does not break the parse.
                    sc.CommandKind = Convert.ToInt16(arg[0]);
                }
                catch (Exception) {
                }
            }

            if (arg.Length > 1) {
                // Tokens are split on single spaces. The blank after the comma yields an empty
                // token, which matches neither branch and is dropped; for example " 0x02 S 0xAA"
                // gives the bytes 0x02, 0x53, 0xAA.
                foreach (var a in arg[1].Split(' ')) {
                    if (a.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) {
                        byte dd = 0x00;
                        try {
                            // A token that starts with 0x but holds no valid hex byte still adds
                            // 0x00, so the number of bytes added equals the number of hex tokens.
                            dd = Convert.ToByte(a.Substring(2), 16);
                        } catch (Exception) {
                        }
                        retTxt.Add(dd);
                    } else if (a.Length > 0) {
                        // Any other token contributes its UTF-8 bytes in order: "@" adds one byte,
                        // "AB" would add two.
                        byte[] d = System.Text.Encoding.UTF8.GetBytes(a);
                        retTxt.AddRange(d);
                    }
                }
                // Command is replaced whenever the second field exists, even when no token was
                // usable, which leaves an empty array.
                sc.Command = (byte[])(retTxt.ToArray(typeof(byte)));
            }
            
            if (arg.Length > 2) {
                try {
                    // Only the value 1 turns the flag on and any other number turns it off, while
                    // text that does not parse keeps the old value.
                    sc.AddBcc = (Convert.ToInt16(arg[2]) == 1);
                }
                catch (Exception) {
                }
            }
            if (arg.Length > 3) {
                try {
                    sc.ResponseLength = Convert.ToInt16(arg[3]);
                }
                catch (Exception) {
                }
            }
            if (arg.Length > 4) {
                try {
                    // Same rule as AddBcc: 1 means true, any other number false, unparsable text
                    // leaves the flag unchanged.
                    sc.IgnoreError = (Convert.ToInt16(arg[4]) == 1);
                }
                catch (Exception) {
                }
            }
            
            return sc.Command;
        }

        /// <summary>
        /// 応答チェック
        /// </summary>
        /// <param name="src">照合対象文字列</param>
        /// <param name="response">応答</param>
        /// <returns>true: 一致, false: 不一致</returns>
        static public bool CheckResponse(string src, byte[] response) {
            // Matches response against "pattern, start, length": pattern entry i is compared with
            // response[start + i] for i from 0 to length - 1, and a null pattern entry matches any
            // byte.
            ArrayList retTxt = new ArrayList();
            byte?[] txt = new byte?[] { 0 };
            string[] arg = src.Split(',');
            if (arg.Length > 0) {
                foreach (var a in arg[0].Split(' ')) {
                    if (a.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) {
                        byte? dd = null;
                        try {
                            // A "0x*" token stays null and so becomes a wildcard position; a 0x
                            // token whose hex fails to parse also stays null.
                            if (!a.Substring(2).StartsWith("*")) {
                                dd = Convert.ToByte(a.Substring(2), 16);
                            }
                        }
                        catch (Exception) {
                            
                        }
                        retTxt.Add(dd);
                    }
                    else if (a.Length > 0) {
                        byte[] d = System.Text.Encoding.UTF8.GetBytes(a);
                        retTxt.AddRange(d);
                    }
                }
                txt = retTxt.Cast<byte?>().ToArray();   // Mono's ArrayList.ToArray(typeof(byte?)) can't unbox into byte?
            }

            // Start and length default to 0; with a length of 0 the loop below never runs and
            // every response, even an empty one, matches.
            int sp = 0;
            if (arg.Length > 1) {
                try {
                    sp = Convert.ToInt16(arg[1]);
                }
                catch (Exception) {
                    
                }
            }

            int len = 0;
            if (arg.Length > 2) {
                try {
                    len = Convert.ToInt16(arg[2]);
                }
                catch (Exception) {
                    
                }
            }

            bool ret = true;
            // The reply must reach start + length bytes, because a position past its end fails the
            // match, while a position past the end of the pattern is not compared. For "N, 0, 1"
            // the pattern is {0x4E}, start 0 and length 1, so the match holds only when the reply
            // is non-empty and begins with 0x4E.
            for (int i = 0; i < len; i++)
            {
                int adr = sp + i;
                if (i < txt.Length && adr < response.Length) 
                {
                    if (!txt[i].HasValue) continue;
                    int? target = txt[i];
                    int res = response[sp + i];
                    if (target == res) continue;
                    ret = false;
                    break;
                }
                else if (adr >= response.Length) {
                    ret = false;
                    break;
                }
            }
            return ret;
        }
    
        /// <summary>
        /// ファイルから設定読込
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>読込成功(true)/読込失敗(false)</returns>
        public bool LoadConfig(String fileName) {
            try {
                // Giving the serializer the derived types lets it write and read them through the
                // base type, so a file written from any of the four subclasses loads here.
                System.Type[] types = { typeof(CommProtocolConfigA), typeof(CommProtocolConfigM) ,
                                        typeof(CommProtocolConfigS), typeof(CommProtocolConfigI) };
                XmlSerializer serializer = new XmlSerializer(typeof(CommProtocolConfigBase), types); 
                if (File.Exists(fileName)) {
                    CommProtocolConfigBase config;
                    // The reader rejects DTDs and resolves no external resources.
                    XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    using (System.IO.FileStream fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open)) {
                        config = (CommProtocolConfigBase)serializer.Deserialize(XmlReader.Create(fileStream, settings));
                    }

                    // クラスバージョン確認
                    String[] loadClassVersion = config.ClassVersion.Split('.');
                    // A version string with fewer than three parts, or with a non-numeric third
                    // part, throws in the comparison below and ends in the catch, so the load
                    // returns false.
                    String[] currentClassVersion = this.ClassVersion.Split('.');
                    // Loads only files with the same major version and a minor version no newer
                    // than this class; a file without a version is taken as this class's.
                    if (loadClassVersion[1].Equals(currentClassVersion[1]) && int.Parse(loadClassVersion[2]) <= int.Parse(currentClassVersion[2])) {
                        // The deserialized object may be any of the four subclasses, and only the
                        // base fields reach this object.
                        this.DeepCopy(config);
                        return true;
                    }
                }
            }
            catch (Exception e) {
                // StackFrame(true) records this method's own file and line when debug symbols are
                // present. Debug.WriteLine writes only in builds with DEBUG defined, so in other
                // builds the failure shows only as the false result.
                StackFrame st = new StackFrame(true);
                Debug.WriteLine(Path.GetFileName(st.GetFileName()) + ":" + st.GetFileLineNumber() + " " + e.Message);
            }

            // Reached for a missing file, a version mismatch or an exception; for a missing file
            // or a mismatch this object keeps the values it had before the call, which for the
            // derived constructors are their defaults.
            return false;
        }

        /// <summary>
        /// XMLファイルに設定書込
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        public void WriteXml(String fileName) {
            try {
                System.Type[] types = { typeof(CommProtocolConfigA), typeof(CommProtocolConfigM), 
                                        typeof(CommProtocolConfigS), typeof(CommProtocolConfigI) };
                XmlSerializer serializer = new XmlSerializer(typeof(CommProtocolConfigBase), types);
                // FileMode.Create replaces an existing file. A failure is only written to the
                // debug output, and the caller gets no result to check.
                using (System.IO.FileStream fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Create)) {
                    serializer.Serialize(fileStream, this);
                }
            }
            catch (Exception e) {
                StackFrame st = new StackFrame(true);
                Debug.WriteLine(Path.GetFileName(st.GetFileName()) + ":" + st.GetFileLineNumber() + " " + e.Message);
            }
        }
    }


}
