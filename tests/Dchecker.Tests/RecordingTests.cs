using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using Dchecker.CommModule;
using Dchecker.Models;
using Xunit;

namespace Dchecker.Tests
{
    /// <summary>
    /// The recording path as the program joins it: DataProcModel talks to its in-process logger
    /// (CommMain) over UDP, and the logger to the unit stand-in over TCP.
    /// </summary>
    [Collection("DataProc")]
    public class RecordingTests
    {
        /// <summary>Starts the unit stand-in in this process on a free port.</summary>
        internal static int StartUnit()
        {
            int port = freePort();
            MethodInfo main = Assembly.Load("AirconUnit").EntryPoint;
            new Thread(() => main.Invoke(null, new object[] { new[] { port.ToString() } })) { IsBackground = true }.Start();
            Thread.Sleep(200);
            return port;
        }

        private static bool waitFor(Func<bool> done, int seconds)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
            {
                if (done()) return true;
            }
            return done();
        }

        [Fact]
        public void RecordsFromTheUnitAndExportsCsv()
        {
            DataProcModel dp = DataProcModel.GetInstance();
            Assert.True(string.IsNullOrEmpty(dp.ErrorMessage));
            Assert.Equal("OK", dp.SetComPort("TCP//127.0.0.1:" + StartUnit()));
            Assert.Equal("M", dp.AutoDetect("M"));
            Assert.True(dp.GetSampInfo());
            Assert.Equal(new byte[] { 0, 1 }, dp.WorkingSampInfo.IndoorUnitAdr);

            SamplingInfo si = dp.WorkingSampInfo.Clone();
            si.DataKey = "20261213100000000";
            si.CustomerInfo = new CustomerInfo("CUST-REC");
            si.LabelDefineName = DataConvModel.DEFAULT_NAME;
            si.LogInterval = 5;
            int updates = 0;
            dp.DataUpdatedEvent += (s, e) => updates++;
            dp.StartSampling(si);
            // As the data view does, logging is asked for once sampling runs.
            Assert.True(waitFor(() => dp.IsDataProcTaskRunning, 10));
            dp.LoggingStatus = DataProcModel.EnumLoggingStatus.StartReq;

            string folder = FileIO.GetInstance().GetSampInfoFolder(si);
            Assert.True(waitFor(() => FileIO.GetInstance().SamplingDataList(si, folder).Count >= 2, 60));
            Assert.True(updates > 0);
            LabelDefine temp = dp.WorkingLabelDefines.First(ld => ld.LabelStr == "Outdoor air temp.");
            Assert.Matches(@"^ *-?\d+\.\d \(C\)$", temp.ConvertedValue);
            Assert.Contains(dp.WorkingLabelDefines, ld => ld.LabelStr == "Indoor 1 fault" && !string.IsNullOrEmpty(ld.ConvertedValue));

            dp.StopLogging();
            dp.StopSampling(true);
            Assert.False(dp.IsDataProcTaskRunning);

            string csv = Path.Combine(TestHome.Folder, "rec.csv");
            dp.WriteCsvFile("CUST-REC", si.DataKey, csv);
            string[] lines = File.ReadAllLines(csv);
            Assert.StartsWith("DateTime,2:Setting state,3:Indoor units,4:Outdoor air temp.(C),", lines[0]);
            Assert.Equal(FileIO.GetInstance().SamplingDataList(si, folder).Count + 1, lines.Length);
        }

        [Fact]
        public void APortWithoutAUnitIsRefused()
        {
            DataProcModel dp = DataProcModel.GetInstance();
            // Resending the stored info when none is stored is refused.
            typeof(DataProcModel).GetField("_workingSampInfoForSending", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dp, null);
            Assert.False(dp.SetSampInfo());

            Assert.Equal("NG", dp.SetComPort("TCP//127.0.0.1:" + freePort()));
            Assert.Equal("?", dp.AutoDetect("M"));
        }

        private static int freePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void AnObjectOfMoreThan255BlocksCrossesTheLoggerLink()
        {
            int a = freePort(), b = freePort();
            using (var sender = new UdpIpCommModel(a, "127.0.0.1", b))
            using (var receiver = new UdpIpCommModel(b, "127.0.0.1", a))
            {
                var data = new SortedDictionary<int, byte[]>();
                var random = new Random(1);
                for (int key = 0; key < 300; key++)
                {
                    data[key] = new byte[1024];
                    random.NextBytes(data[key]);
                }
                var send = new Thread(() => sender.SendObject(new SamplingData("20261213100000", data), 5000));
                send.Start();
                var received = (SamplingData)receiver.ReceiveObject(typeof(SamplingData).Name, 5000);
                send.Join();

                Assert.NotNull(received);
                Assert.Equal(data[299], received.Data[299]);
            }
        }

        [Fact]
        public void ProtocolSTwoByteCommandsArePrepared()
        {
            int port = freePort();
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            var s = new CommProtocolS("TCP//127.0.0.1:" + port);
            s.SetCommModel(new TcpIpCommModel());
            var si = new SamplingInfo("") { Protocol = "S" };
            var log = new ArrayList();

            Assert.True(s.PrepareSampling(ref si, ref log));
            listener.Stop();
        }

        [Fact]
        public void ProtocolAScansEachUnitAddressOnce()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Every query "03 @ adr bcc" is answered with one unit at that address.
            new Thread(() => {
                using (NetworkStream link = listener.AcceptTcpClient().GetStream())
                {
                    var q = new byte[4];
                    while (link.Read(q, 0, 4) == 4)
                    {
                        var r = new byte[] { 0x40, q[2], 0x04, q[2], 0x00, 0 };
                        r[5] = (byte)~(r[0] + r[1] + r[2] + r[3] + r[4]);
                        link.Write(r, 0, r.Length);
                    }
                }
            }) { IsBackground = true }.Start();
            var a = new CommProtocolA("TCP//127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            var si = new SamplingInfo("");
            var log = new ArrayList();
            using (var link = new TcpIpCommModel())
            {
                a.SetCommModel(link);
                Assert.True(System.Threading.Tasks.Task.Run(() => a.PrepareSampling(ref si, ref log)).Wait(20000));
            }
            listener.Stop();
            Assert.Equal(Enumerable.Range(0x40, 15).Select(i => (byte)i), si.IndoorUnitAdr);
            Assert.Equal(Enumerable.Range(0x60, 15).Select(i => (byte)i), si.BoostUnitAdr);
        }

        [Fact]
        public void ReleasingTheLinkLetsAWaitingSenderGoOn()
        {
            int a = freePort(), b = freePort();
            using (var sender = new UdpIpCommModel(a, "127.0.0.1", b))
            using (var receiver = new UdpIpCommModel(b, "127.0.0.1", a))
            {
                sender.SendString("GetInfo\r");     // now waits for its reply
                int sent = 0;
                var next = new Thread(() => sent = sender.SendString("GetInfo\r"));
                next.Start();
                Thread.Sleep(200);
                sender.ReleaseWaiting();
                Assert.True(next.Join(5000));
                Assert.True(sent > 0);
            }
        }
    }
}
