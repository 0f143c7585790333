/*
 * Play is 0 and Stop is 1, so the default is Play.
 */
namespace WirelessAudio.Models.Enums
{
    public enum PlayStatus
    {
        Play,
        Stop
    }
}
