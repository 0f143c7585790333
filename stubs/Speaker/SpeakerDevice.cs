// Speaker stand-in: the device's network side (HTTP/1.1 over one kept-open TCP connection on port 55001, hub port 60000).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace SpeakerStandIn
{
    /// <summary>A speaker on one address: answers the app's UIC/CPM commands from the state it keeps.</summary>
    public partial class SpeakerDevice : IDisposable
    {
        public const int Port = 55001, HubPort = 60000;
        public const string DefaultModel = "SPK-WAM750", HubModel = "WAM250-1";

        public string Ip { get; }
        public string Mac { get; }
        public string Model { get; }

        private readonly object _lock = new object();
        private readonly List<NetworkStream> _clients = new List<NetworkStream>();
        private TcpListener _listener, _hubListener;
        private Timer _timer;

        /// <param name="hts">an AV source of type bdhts (home theatre) the speaker reports: "IP,MAC,NAME"</param>
        /// <param name="buyer">the region code GetSpeakerBuyer answers (default XY); the app shows the services that region lists</param>
        public SpeakerDevice(string ip, string model = DefaultModel, string mac = null, string dataFile = null, string hts = null, string buyer = null)
        {
            Ip = ip;
            Model = model ?? DefaultModel;
            // default MAC: locally administered, from the address, so it stays the same between runs
            Mac = mac ?? "0200" + string.Concat(IPAddress.Parse(ip).GetAddressBytes().Select(b => b.ToString("X2")));  // no separators: the app makes file and XML names of it
            InitState();
            if (buyer != null) S["buyer"] = buyer;
            if (dataFile != null) _services = XElement.Load(dataFile).Elements("service").ToList();
            if (hts != null) _hts = hts.Split(',');
        }

        public void Start()
        {
            _listener = Listen(Port, ServeClient);
            if (Model == HubModel) _hubListener = Listen(HubPort, ServeHub);
            _timer = new Timer(_ => Tick(), null, 1000, 1000);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _listener?.Stop();
            _hubListener?.Stop();
            lock (_clients)
            {
                foreach (var c in _clients)
                {
                    try { c.Socket.Shutdown(SocketShutdown.Both); } catch (SocketException) { }
                    c.Socket.Close();
                }
                _clients.Clear();
            }
            _listener = _hubListener = null;
        }

        public void Dispose() => Stop();

        private TcpListener Listen(int port, Action<TcpClient> serve)
        {
            var l = new TcpListener(IPAddress.Parse(Ip), port);
            l.Start();
            new Thread(() =>
            {
                try { while (true) { var c = l.AcceptTcpClient(); new Thread(() => serve(c)) { IsBackground = true }.Start(); } }
                catch (Exception) { } // listener stopped
            }) { IsBackground = true }.Start();
            return l;
        }

        // One connection: successive GET /UIC?cmd=... or /CPM?cmd=... requests, each answered by one or more responses.
        private void ServeClient(TcpClient client)
        {
            var s = client.GetStream();
            var input = new BufferedStream(s);
            lock (_clients) _clients.Add(s);
            try
            {
                string line;
                while ((line = ReadLine(input)) != null)
                {
                    int length = 0;
                    for (string h; !string.IsNullOrEmpty(h = ReadLine(input));)
                        if (h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) int.TryParse(h.Substring(15).Trim(), out length);
                    for (int i = 0; i < length; i++) input.ReadByte();
                    if (line.Length == 0) continue;
                    // the path may hold spaces when the fragment is not URL-encoded: take all between the method and the version
                    int from = line.IndexOf(' ') + 1, to = line.LastIndexOf(" HTTP/", StringComparison.Ordinal);
                    string path = line.Substring(from, (to > from ? to : line.Length) - from).TrimStart('/'), fragment;
                    int q = path.IndexOf("?cmd=", StringComparison.Ordinal);
                    if (q >= 0) fragment = path.Substring(q + 5);
                    else if ((q = (path = Uri.UnescapeDataString(path)).IndexOf("?cmd=", StringComparison.Ordinal)) >= 0) fragment = path.Substring(q + 5);
                    else { Write(s, 404, ""); continue; }
                    // percent-encoded: a '+' can only be a form-encoded space; unencoded fragments pass unchanged
                    if (fragment.Contains('%')) fragment = Uri.UnescapeDataString(fragment.Replace('+', ' '));
                    foreach (var (reply, all) in Handle(new Request(path.Substring(0, q), fragment)))
                        if (all) Broadcast(reply); else Write(s, 200, reply.ToString(SaveOptions.DisableFormatting));
                }
            }
            catch (Exception) { } // connection closed or broken: the speaker just drops it
            finally { lock (_clients) _clients.Remove(s); client.Close(); }
        }

        private static string ReadLine(Stream s)
        {
            var bytes = new List<byte>();
            for (int b; (b = s.ReadByte()) != '\n';)
            {
                if (b < 0) return bytes.Count > 0 ? Encoding.UTF8.GetString(bytes.ToArray()) : null;
                if (b != '\r') bytes.Add((byte)b);
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        private static void Write(NetworkStream s, int status, string body)
        {
            byte[] b = Encoding.UTF8.GetBytes(body);
            byte[] head = Encoding.ASCII.GetBytes($"HTTP/1.1 {status} {(status == 200 ? "OK" : "Not Found")}\r\n" +
                $"Content-Type: text/xml; charset=utf-8\r\nContent-Length: {b.Length}\r\n\r\n");
            lock (s) { s.Write(head, 0, head.Length); s.Write(b, 0, b.Length); }
        }

        /// <summary>Sends a reply to every open connection (state changes and events, as the speaker pushes them).</summary>
        private void Broadcast(XElement reply)
        {
            NetworkStream[] all;
            lock (_clients) all = _clients.ToArray();
            foreach (var c in all)
                try { Write(c, 200, reply.ToString(SaveOptions.DisableFormatting)); } catch (Exception) { }
        }

        // Hub: get band 00 00 00 07 00 10 00 00 -> 00 00 00 08 00 10 00 00 <mode>; set 00 00 00 08 00 10 00 01 <mode> -> echo.
        private int _hubMode = 1;

        private void ServeHub(TcpClient client)
        {
            using (client)
            {
                var s = client.GetStream();
                var buf = new byte[64];
                try
                {
                    for (int n; (n = s.Read(buf, 0, buf.Length)) > 0;)
                    {
                        byte[] reply;
                        if (n >= 9 && buf[7] == 1 && buf[8] >= 1 && buf[8] <= 3) { _hubMode = buf[8]; reply = buf.Take(9).ToArray(); }
                        else reply = new byte[] { 0, 0, 0, 8, 0, 0x10, 0, 0, (byte)_hubMode };
                        s.Write(reply, 0, reply.Length);
                    }
                }
                catch (Exception e) when (e is IOException || e is SocketException) { }
            }
        }
    }
}
