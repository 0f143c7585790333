/*
 * A single settable ObservableCollection of playlists, so the whole collection instance can be
 * swapped.
 */
using System.Collections.ObjectModel;

namespace WirelessAudio.Models.SourceModels.MyPc
{
    public interface IPlaylistCollection
    {
        ObservableCollection<IPlaylist> Playlists { get; set; }
    }
}
