// Replaces the UPnP discovery library: a found device, as its GetMainInfo reply describes it.
namespace AppCoreSpace
{
    public class DeviceInfo
    {
        public string IP { get; set; }
        public string MAC { get; set; }
        public string ModelName { get; set; }
    }
}
