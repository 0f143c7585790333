/*
 * A new playlist at Anghami, made from the track playing; the user types its name.
 */
namespace WirelessAudio.Models
{
    public class AnghamiPlaylist : _7DigitalPlaylist
    {
    }
}
