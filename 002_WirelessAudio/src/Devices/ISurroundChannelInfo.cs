/*
 * Read-only speaker IP, MAC, channel string and master flag, with no setters through this
 * interface.
 */
namespace WirelessAudio.Devices
{
    public interface ISurroundChannelInfo
    {       
        string SpkIp { get; }
        string SpkMacAddr { get; }
        string Channel { get; }
        bool IsMaster { get; }
    }
}
