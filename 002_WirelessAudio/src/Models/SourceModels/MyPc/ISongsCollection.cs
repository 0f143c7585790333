/*
 * Get-only observable song list plus a settable IsAllSelected flag.
 */
using System.Collections.ObjectModel;

namespace WirelessAudio.Models.SourceModels.MyPc
{
    public interface ISongsCollection
    {
        ObservableCollection<ISong> SongsList { get; }
        bool IsAllSelected { get; set; }
    }
}
