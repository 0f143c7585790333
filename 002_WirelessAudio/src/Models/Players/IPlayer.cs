/*
 * Player state as plain settable properties. RepeateMode is bool?, so it has three states: true,
 * false and null. ShuffleMode is a plain bool.
 */
namespace WirelessAudio.Models.Players
{
    public interface IPlayer
    {
        bool IsPlaying { get; set; }
        bool Muted { get; set; }

        int Volume { get; set; }
        int Bass { get; set; }
        int Treble { get; set; }
        int Balance { get; set; }

        bool Drc { get; set; }

        string Thumbnail { get; set; }
        string Song { get; set; }
        string Artist { get; set; }

        bool IsFavorite { get; set; }
        string MediaId { get; set; }

        string PresetIndex { get; set; }
        bool? RepeateMode { get; set; }
        bool ShuffleMode { get; set; }
    }
}
