// Stand-in of the discovery library's device record: the address, MAC and model of a found device.
namespace AppCoreSpace
{
    public class DeviceInfo
    {
        public string IP { get; set; }

        public string MAC { get; set; }

        public string ModelName { get; set; }
    }
}
