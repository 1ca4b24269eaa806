/*
 * Supplies protocol A's serial defaults, reply timeout and retry count from CommTimers, and the
 * detect and sampling command strings that CommProtocolConfigBase.GetCommand parses for TryDetect
 * and PrepareSampling.
 */
using System.IO.Ports;

using Dchecker.Models;



namespace Dchecker.CommModule {
    public class CommProtocolConfigA : CommProtocolConfigBase {

        public CommProtocolConfigA() : base() {
            BaudRate = 9600;
            DataBits = 8;
            Parity   = Parity.Even;
            StopBits = StopBits.One;
            RecvTextTimeout  = CommTimers.AirconRespTimeout;     // msec
            RecvRetryMax      = CommTimers.AirconCommRetry;
            // The pause slept between retries by a sendReceive such as CommProtocolM's.
            RecvRetryInterval = 200;    // msec
            DetectCommand   = "0, 0x03 @ 0x00 0xBC, 0, 0, 0";
            DetectResponse  = "@ 0x00 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x* 0x*, 0, 14";
            // PrepareSampling keys each entry with makeKeyByCommand and keeps only the first of
            // any entries whose keys match.
            SampCommands = new string[]{
                "0, 0x03 @ 0x00, 1, 0, 0",
                "0, 0x03 @ 0x10, 1, 0, 0",
                "4, 0x03 @ 0xA0, 1, 0, 0",
                "4, 0x03 @ 0xA1, 1, 0, 0",
                "4, 0x03 @ 0xA2, 1, 0, 0",
                "4, 0x03 @ 0xA3, 1, 0, 0",
                "4, 0x03 @ 0xA4, 1, 0, 0",
                "4, 0x03 @ 0xA5, 1, 0, 0",
                "4, 0x03 @ 0xA6, 1, 0, 0",
                "4, 0x03 @ 0xA7, 1, 0, 0",
                "4, 0x03 @ 0xA8, 1, 0, 0",
                "4, 0x03 @ 0xA9, 1, 0, 0",
                "4, 0x03 @ 0xA0, 1, 0, 0",
                "4, 0x03 @ 0xAA, 1, 0, 0",
                "4, 0x03 @ 0xAB, 1, 0, 0",
                "4, 0x03 @ 0xAC, 1, 0, 0",
                "4, 0x03 @ 0xAD, 1, 0, 0",
                "4, 0x03 @ 0xAE, 1, 0, 0",
                "4, 0x03 @ 0xAF, 1, 0, 0",
                "1, 0x03 @ 0x20, 1, 0, 0",  // 室内機運転情報
                "1, 0x03 @ 0x30, 1, 0, 0",  // 室内機COP用系統別情報
                "2, 0x04 @ 0x50 0x00, 1, 0, 0",
                "3, 0x04 @ 0x70 0x00, 1, 0, 0"
            };
        }
        /// <summary>
        /// this() sets all the defaults first, then the file is handed to LoadConfig.
        /// </summary>
        public CommProtocolConfigA( string configFile ) : this() {
            LoadConfig( configFile );
        }
    }
}
