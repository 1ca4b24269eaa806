// Stand-in for the air-conditioning unit (no real unit can be had here). Listens on TCP 127.0.0.1,
// port from the first argument (default 50000), takes a new connection at any time, and answers
// protocol M as CommProtocolM and CommProtocolConfigM expect (shared/PROTOCOL-M.md):
//   detect   02 4E AF 30 30 30 30 BD 03          -> 4E
//   04 4D 41 u cs, 04 4D 42 u cs                 -> 4D cmd 01 00 u + 15 data bytes + cs (units 0, 1)
//                                                   4D cmd 00 00 u + 15 x 00 + cs (other units)
//   04 4D c 00 cs, c = 00 01 02 04 05 06 07 40   -> 4D c 01 00 00 + 15 data bytes + cs
// A request is byte0 + 1 bytes; cs is ~(sum of the earlier bytes). The data bytes follow a counter
// that goes up with each answer, so samples differ. Anything else, or a wrong cs, gets no reply.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace AirconUnit
{
    class Program
    {
        static readonly byte[] DetectFrame = { 0x02, 0x4E, 0xAF, 0x30, 0x30, 0x30, 0x30, 0xBD, 0x03 };
        static readonly byte[] Commands = { 0x00, 0x01, 0x02, 0x04, 0x05, 0x06, 0x07, 0x40 };
        static int _counter = 0;

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 50000;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Aircon unit (protocol M) listening on 127.0.0.1:" + port);
            while (true)
            {
                Socket client = listener.AcceptSocket();
                Thread thread = new Thread(() => Serve(client));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        // Answers one connection until the program closes it.
        static void Serve(Socket client)
        {
            List<byte> pending = new List<byte>();
            byte[] buffer = new byte[1024];
            try
            {
                while (true)
                {
                    // A partial frame left alone for 500 ms is dropped, so stray bytes cannot
                    // hold up later requests.
                    if (pending.Count > 0 && !client.Poll(500000, SelectMode.SelectRead))
                    {
                        pending.Clear();
                        continue;
                    }
                    int n = client.Receive(buffer);
                    if (n == 0) break;
                    for (int i = 0; i < n; i++) pending.Add(buffer[i]);
                    HandleFrames(client, pending);
                }
            }
            catch (SocketException)
            {
            }
            finally
            {
                client.Close();
            }
        }

        // Takes every complete frame off the front of pending and answers it.
        static void HandleFrames(Socket client, List<byte> pending)
        {
            while (pending.Count > 0)
            {
                // The detect frame is the one request its length byte does not describe.
                if (pending[0] == 0x02 && pending.Count > 1 && pending[1] == 0x4E)
                {
                    if (pending.Count < DetectFrame.Length) return;
                    if (IsDetect(pending))
                    {
                        pending.RemoveRange(0, DetectFrame.Length);
                        client.Send(new byte[] { 0x4E });
                        continue;
                    }
                }
                int len = pending[0] + 1;
                if (pending.Count < len) return;
                byte[] request = pending.GetRange(0, len).ToArray();
                pending.RemoveRange(0, len);
                byte[] reply = Answer(request);
                if (reply != null) client.Send(reply);
            }
        }

        static bool IsDetect(List<byte> pending)
        {
            for (int i = 0; i < DetectFrame.Length; i++)
            {
                if (pending[i] != DetectFrame[i]) return false;
            }
            return true;
        }

        // The 21-byte reply to a protocol M request, or null for one the unit does not know.
        static byte[] Answer(byte[] request)
        {
            if (request.Length != 5 || request[1] != 0x4D || Checksum(request, 4) != request[4]) return null;
            byte cmd = request[2];
            byte unit = request[3];
            byte[] reply = new byte[21];
            reply[0] = 0x4D;
            reply[1] = cmd;
            reply[4] = unit;
            if (cmd == 0x41 || cmd == 0x42)
            {
                // Units 0 and 1 are present; others answer with bytes 2 and 3 both zero.
                if (unit <= 1) FillData(reply);
            }
            else if (Array.IndexOf(Commands, cmd) >= 0 && unit == 0)
            {
                FillData(reply);
            }
            else
            {
                return null;
            }
            reply[20] = Checksum(reply, 20);
            return reply;
        }

        static void FillData(byte[] reply)
        {
            int n = Interlocked.Increment(ref _counter);
            reply[2] = 0x01;
            for (int i = 0; i < 15; i++) reply[5 + i] = (byte)(n + i * 16);
        }

        // ~(sum of the first len bytes), as CommProtocolBase.calcBcc computes it.
        static byte Checksum(byte[] data, int len)
        {
            byte sum = 0;
            for (int i = 0; i < len; i++) sum += data[i];
            return (byte)~sum;
        }
    }
}
