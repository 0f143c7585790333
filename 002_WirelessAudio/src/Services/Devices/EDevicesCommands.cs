/*
 * Navigate is 0 and is the default. Unknown is 4.
 */
namespace WirelessAudio.Services.Devices
{
    public enum EDevicesCommands
    {
        Navigate,
        PlayItemOnDifferentDevice,
        PlayFolder,
        Play,
        Unknown
    }
}
