/*
 * stop is 0, play is 1, pause is 2 and resume is 3. The default is stop.
 */
namespace WirelessAudio.Models.Enums
{
    public enum PlayStatuses
    {
        stop,
        play,
        pause,
        resume
    }
}
