/*
 * play is 0 and pause is 1. The member names are lowercase as written.
 */
namespace WirelessAudio.Models.Enums
{
    public enum EPlaybackControl
    {
        play,
        pause
    }
}
