// Replaces the UPnP discovery library: asks each host of the SpeakerHosts setting with the speaker protocol's GetMainInfo.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace AppCoreSpace
{
    /// <summary>
    /// Finds speakers and hubs: no UPnP host can be reached, so each host named in the appSettings key
    /// SpeakerHosts (';'-separated, default 127.0.0.1) is asked GetMainInfo on the speaker port 55001,
    /// at once on Start, on every Refresh and every SpeakerPollInterval ms (default 10000) in between.
    /// A host that answers is reported, at each poll, with the MAC and model of its reply; one that then misses two
    /// polls in a row is reported undiscovered. Events are raised on pool threads, never on the caller's.
    /// </summary>
    public class AppCore : IDisposable
    {
        private const int SpeakerPort = 55001;
        private const int ProbeTimeoutMsec = 3000;
        private const int MissesBeforeLost = 2;

        private readonly AppCoreInfo _info;
        private readonly object _lock = new object();
        private readonly Dictionary<string, DeviceInfo> _devices = new Dictionary<string, DeviceInfo>();
        private readonly Dictionary<string, int> _misses = new Dictionary<string, int>();
        private readonly AutoResetEvent _wake = new AutoResetEvent(false);
        private Thread _pollThread;
        private volatile bool _running;

        public event Action<DiscoveryEventArgs> UPnPDeviceDiscovered;
        public event Action<DiscoveryEventArgs> UPnPDeviceUndiscovered;

        public AppCore(AppCoreInfo info)
        {
            _info = info;
        }

        public void StartUPnPDeviceDiscovery()
        {
            lock (_lock)
            {
                if (_running) return;
                _running = true;
                _pollThread = new Thread(PollLoop) { IsBackground = true, Name = "AppCore discovery" };
                _pollThread.Start();
            }
        }

        /// <summary>Polls again now, on the discovery thread; returns at once.</summary>
        public void RefreshUPnPDiscovery()
        {
            _wake.Set();
        }

        public void StopUPnPDeviceDiscovery()
        {
            _running = false;
            _wake.Set();
        }

        public List<DeviceInfo> GetDeviceList()
        {
            lock (_lock)
            {
                return _devices.Values.ToList();
            }
        }

        public void Dispose()
        {
            StopUPnPDeviceDiscovery();
        }

        private static string[] Hosts
        {
            get
            {
                var hosts = ConfigurationManager.AppSettings["SpeakerHosts"] ?? "127.0.0.1";
                return hosts.Split(';').Select(h => h.Trim()).Where(h => h.Length > 0).Distinct().ToArray();
            }
        }

        private static int PollInterval
        {
            get
            {
                int msec;
                return int.TryParse(ConfigurationManager.AppSettings["SpeakerPollInterval"], out msec) && msec > 0 ? msec : 10000;
            }
        }

        private void PollLoop()
        {
            while (_running)
            {
                var hosts = Hosts;
                var probes = hosts.Select(h => Task.Run(() => Probe(h))).ToArray();
                Task.WaitAll(probes);
                if (!_running) break;
                for (int i = 0; i < hosts.Length; i++)
                {
                    Update(hosts[i], probes[i].Result);
                }
                _wake.WaitOne(PollInterval);
            }
        }

        private void Update(string host, DeviceInfo found)
        {
            DeviceInfo known;
            lock (_lock)
            {
                _devices.TryGetValue(host, out known);
                if (found != null)
                {
                    _misses[host] = 0;
                    // The same device answers again: reported again, as every answer to a search is.
                    if (known != null && known.MAC == found.MAC && known.ModelName == found.ModelName) known = null;
                    _devices[host] = found;
                }
                else
                {
                    if (known == null) return;
                    int misses;
                    _misses.TryGetValue(host, out misses);
                    _misses[host] = ++misses;
                    if (misses < MissesBeforeLost) return;
                    _devices.Remove(host);
                }
            }
            // A different device at the same address: the old one is gone.
            if (known != null) Raise(UPnPDeviceUndiscovered, known);
            if (found != null) Raise(UPnPDeviceDiscovered, found);
        }

        private static void Raise(Action<DiscoveryEventArgs> handler, DeviceInfo device)
        {
            if (handler != null) Task.Run(() => handler(new DiscoveryEventArgs(device)));
        }

        /// <summary>
        /// GET /UIC?cmd=&lt;name&gt;GetMainInfo&lt;/name&gt; on host:55001; the MainInfo reply gives the
        /// MAC (spkmacaddr) and the model (spkmodelname). Null when the host doesn't answer so.
        /// </summary>
        private static DeviceInfo Probe(string host)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    if (!client.ConnectAsync(host, SpeakerPort).Wait(ProbeTimeoutMsec)) return null;
                    var stream = client.GetStream();
                    stream.ReadTimeout = ProbeTimeoutMsec;
                    var request = "GET /UIC?cmd=" + Uri.EscapeDataString("<name>GetMainInfo</name>") + " HTTP/1.1\r\n"
                                  + "Host: " + host + ":" + SpeakerPort + "\r\nConnection: close\r\n\r\n";
                    var bytes = Encoding.UTF8.GetBytes(request);
                    stream.Write(bytes, 0, bytes.Length);

                    // The speaker may push other replies on the connection first: read until MainInfo.
                    var deadline = DateTime.UtcNow.AddMilliseconds(ProbeTimeoutMsec);
                    while (DateTime.UtcNow < deadline)
                    {
                        var body = ReadResponseBody(stream);
                        if (body == null) return null;
                        var root = XElement.Parse(body);
                        if ((string)root.Element("method") != "MainInfo") continue;
                        return new DeviceInfo
                        {
                            IP = host,
                            MAC = (string)root.Descendants("spkmacaddr").FirstOrDefault(),
                            ModelName = (string)root.Descendants("spkmodelname").FirstOrDefault()
                        };
                    }
                }
            }
            catch (Exception)
            {
                // Not reachable, closed or not a speaker: not found.
            }
            return null;
        }

        /// <summary>Reads one HTTP response (headers, then Content-Length bytes); null at the end of the stream or on a status other than 200.</summary>
        private static string ReadResponseBody(NetworkStream stream)
        {
            var header = new StringBuilder();
            while (!header.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0) return null;
                header.Append((char)b);
            }
            var lines = header.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            var status = lines[0].Split(' ');
            if (status.Length < 2 || status[1] != "200") return null;
            int length = 0;
            foreach (var line in lines.Skip(1))
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && line.Substring(0, colon).Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                    length = int.Parse(line.Substring(colon + 1).Trim());
            }
            var body = new byte[length];
            int read = 0;
            while (read < length)
            {
                int n = stream.Read(body, read, length - read);
                if (n <= 0) return null;
                read += n;
            }
            return Encoding.UTF8.GetString(body);
        }
    }
}
