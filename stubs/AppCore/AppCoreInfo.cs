// Replaces the UPnP discovery library: who asks for discovery (the values are informational).
namespace AppCoreSpace
{
    public class AppCoreInfo
    {
        public string ClientUUID { get; set; }
        public string ClientArea { get; set; }
        public string ClientName { get; set; }
        public string ClientVersion { get; set; }
    }
}
