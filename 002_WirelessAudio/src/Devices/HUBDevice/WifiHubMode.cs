/*
 * Values start at 1, so default(WifiHubMode), which is 0, names no member.
 */
namespace WirelessAudio.Devices.HUBDevice
{
    public enum WifiHubMode
    {
        WifiAutoMode = 1,
        WifiTwopointFourMode = 2,
        WifiFiveMode = 3,
    }
}
