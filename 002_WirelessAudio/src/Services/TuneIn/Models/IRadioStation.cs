/*
 * Station item with settable Id, MediaId and display fields, a TuneInKind Kind, playing,
 * root-folder, favorite and selection flags, and a get-only ItemSelectCommand.
 */
using System.Windows.Input;
using WirelessAudio.Models.Enums;

namespace WirelessAudio.Services.TuneIn.Models
{
    public interface IRadioStation
    {
        int Id { get; set; }
        string MediaId { get; set; }

        string Thumbnail { get; set; }
        string StationName { get; set; }
        string MusicGenre { get; set; }

        TuneInKind Kind { get; set; }

        bool IsPlaying { get; set; }        
        bool IsRootFolder { get; set; }
        bool IsFavorite { get; set; }

        ICommand ItemSelectCommand { get; }
        bool IsSelected { get; set; }
    }
}
