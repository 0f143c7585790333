/*
 * Callback shape for upgrade start errors: a speaker IP string plus an integer errorCode.
 */
namespace WirelessAudio.Devices
{
    public delegate void UpgradeStartErrorEventDelegate(string speakerIP, int errorCode);
}
