/*
 * play is 0 and stop is 1. ToString() returns the lowercase names.
 */
namespace WirelessAudio.Models.Enums
{
    public enum EPlayStatus { play, stop }
}
