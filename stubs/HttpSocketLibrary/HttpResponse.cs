// Replaces the vendor HTTP client library: one response read from the connection.
namespace HttpSocketLibrary
{
    public class HttpResponse
    {
        public HttpHeader Header { get; set; }

        public string Body { get; set; }
    }

    public class HttpHeader
    {
        public int HttpStatus { get; set; }
    }
}
