/*
 * Get-only observable song list with ClearAllSongs and a parameterless OnSongsListUpdated.
 */
using System.Collections.ObjectModel;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models.SourceModels.MyPc.Songs
{
    public interface ISongsModel : IModelBase
    {
        ObservableCollection<ISong> SongsList { get; }

        void ClearAllSongs();

        void OnSongsListUpdated();
    }
}
