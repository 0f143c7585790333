// Replaces the vendor HTTP client library: the client the communicator sends speaker commands through.
using System;
using System.Text;

namespace HttpSocketLibrary
{
    public interface IHttpSocket : IDisposable
    {
        Encoding ContentEncoding { get; set; }

        string MobileUUID { get; set; }

        string MobileName { get; set; }

        string MobileVersion { get; set; }

        /// <summary>Raised on the reading thread for every response, asked for or not.</summary>
        event Action<HttpResponse> OnHttpResponse;

        /// <summary>Opens the connection; SocketException when the host can't be reached.</summary>
        void Connect();

        /// <summary>Sends the action as a GET of "/action"; throws nothing but SocketException.</summary>
        void SendAction(string action);
    }
}
