// Replaces the vendor HTTP client library: HTTP/1.1 over one kept-open TCP connection per speaker.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace HttpSocketLibrary
{
    /// <summary>
    /// Each action goes out as "GET /action" on the one connection; a background thread reads the
    /// responses (status line, headers, body) in arrival order and raises OnHttpResponse for each,
    /// including those the speaker sends without being asked. Responses are not paired with requests.
    /// </summary>
    public class HttpSocket : IHttpSocket
    {
        private readonly string _ip;
        private readonly int _port;
        private readonly object _lock = new object();
        private TcpClient _client;
        private NetworkStream _stream;
        private volatile bool _disposed;

        public HttpSocket(string ip, int port)
        {
            _ip = ip;
            _port = port;
            ContentEncoding = Encoding.UTF8;
        }

        public Encoding ContentEncoding { get; set; }

        public string MobileUUID { get; set; }

        public string MobileName { get; set; }

        public string MobileVersion { get; set; }

        public event Action<HttpResponse> OnHttpResponse;

        public void Connect()
        {
            lock (_lock)
            {
                if (_disposed)
                    throw new SocketException((int)SocketError.NotConnected);
                var client = new TcpClient();
                try
                {
                    client.Connect(_ip, _port);
                }
                catch (SocketException)
                {
                    client.Close();
                    throw;
                }
                _client = client;
                _stream = client.GetStream();
                var reader = new Thread(ReadLoop) { IsBackground = true, Name = "HttpSocket " + _ip };
                reader.Start(_stream);
            }
        }

        public void SendAction(string action)
        {
            try
            {
                byte[] request = Encoding.ASCII.GetBytes(
                    "GET /" + EscapeAction(action) + " HTTP/1.1\r\n" +
                    "Host: " + _ip + ":" + _port + "\r\n" +
                    Header("MobileUUID", MobileUUID) + Header("MobileName", MobileName) +
                    Header("MobileVersion", MobileVersion) + "\r\n");
                lock (_lock)
                {
                    if (_stream == null)
                        Connect();
                    _stream.Write(request, 0, request.Length);
                }
            }
            catch (SocketException)
            {
                throw;
            }
            catch (Exception e)
            {
                var socketError = e.InnerException as SocketException;
                throw socketError ?? new SocketException((int)SocketError.NotConnected);
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _disposed = true;
                CloseConnection(_stream);
            }
        }

        private static string Header(string name, string value)
        {
            return string.IsNullOrEmpty(value) ? "" : name + ": " + value + "\r\n";
        }

        /// <summary>The part up to and including "?cmd=" stays as it is, the rest is percent-encoded.</summary>
        private string EscapeAction(string action)
        {
            int start = action.IndexOf("cmd=", StringComparison.Ordinal);
            start = start < 0 ? 0 : start + 4;
            var escaped = new StringBuilder(action.Substring(0, start));
            foreach (byte b in ContentEncoding.GetBytes(action.Substring(start)))
            {
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~')
                    escaped.Append(c);
                else
                    escaped.Append('%').Append(b.ToString("X2"));
            }
            return escaped.ToString();
        }

        /// <summary>Closes the connection, so that the next SendAction opens a new one.</summary>
        private void CloseConnection(NetworkStream stream)
        {
            lock (_lock)
            {
                if (stream == null || _stream != stream)
                    return;
                _stream = null;
                stream.Close();
                _client.Close();
            }
        }

        private void ReadLoop(object state)
        {
            var stream = (NetworkStream)state;
            var input = new BufferedStream(stream);
            try
            {
                HttpResponse response;
                while ((response = ReadResponse(input)) != null)
                {
                    try
                    {
                        OnHttpResponse?.Invoke(response);
                    }
                    catch (Exception)
                    {
                        // A failing handler must not end the reading of the connection.
                    }
                }
            }
            catch (Exception)
            {
                // Connection reset, closed by Dispose, or a malformed response: the connection is over.
            }
            CloseConnection(stream);
        }

        /// <summary>Reads one response; null at the end of the stream.</summary>
        private HttpResponse ReadResponse(Stream input)
        {
            string statusLine = ReadLine(input);
            while (statusLine == "")
                statusLine = ReadLine(input);
            if (statusLine == null)
                return null;
            string[] status = statusLine.Split(' ');
            if (status.Length < 2 || !status[0].StartsWith("HTTP/", StringComparison.Ordinal))
                throw new InvalidDataException("Bad status line: " + statusLine);

            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string line;
            while (!string.IsNullOrEmpty(line = ReadLine(input)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }

            byte[] body;
            string value;
            if (headers.TryGetValue("Transfer-Encoding", out value) && value.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
                body = ReadChunked(input);
            else if (headers.TryGetValue("Content-Length", out value))
                body = ReadExactly(input, int.Parse(value.Trim()));
            else if (headers.TryGetValue("Connection", out value) && value.Equals("close", StringComparison.OrdinalIgnoreCase))
                body = ReadToEnd(input);
            else
                body = new byte[0];

            return new HttpResponse
            {
                Header = new HttpHeader { HttpStatus = int.Parse(status[1]) },
                Body = ContentEncoding.GetString(body)
            };
        }

        private static byte[] ReadChunked(Stream input)
        {
            var body = new MemoryStream();
            while (true)
            {
                string sizeLine = ReadLine(input) ?? throw new EndOfStreamException();
                int size = Convert.ToInt32(sizeLine.Split(';')[0].Trim(), 16);
                if (size == 0)
                {
                    while (!string.IsNullOrEmpty(ReadLine(input))) { }
                    return body.ToArray();
                }
                byte[] chunk = ReadExactly(input, size);
                body.Write(chunk, 0, chunk.Length);
                ReadLine(input);
            }
        }

        private static byte[] ReadExactly(Stream input, int count)
        {
            var buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = input.Read(buffer, offset, count - offset);
                if (read == 0)
                    throw new EndOfStreamException();
                offset += read;
            }
            return buffer;
        }

        private static byte[] ReadToEnd(Stream input)
        {
            var body = new MemoryStream();
            input.CopyTo(body);
            return body.ToArray();
        }

        /// <summary>One header line without its CRLF; null at the end of the stream.</summary>
        private static string ReadLine(Stream input)
        {
            var line = new StringBuilder();
            int b;
            while ((b = input.ReadByte()) != -1)
            {
                if (b == '\n')
                    return line.ToString().TrimEnd('\r');
                line.Append((char)b);
            }
            return line.Length > 0 ? line.ToString() : null;
        }
    }
}
