/*
 * Playlist with a name, thumbnail and edit flag. Its Songs collection is settable, so it can be
 * replaced whole.
 */
using System.Collections.ObjectModel;

namespace WirelessAudio.Models.SourceModels.MyPc
{
    public interface IPlaylist
    {
        string Name { get; set; }
        ObservableCollection<ISong> Songs { get; set; }
        string Thumbnail { get; set; }
        bool IsEditMode { get; set; }
    }
}
