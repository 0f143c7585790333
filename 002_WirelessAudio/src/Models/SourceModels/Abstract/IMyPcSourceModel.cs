/*
 * Adds to ISourceModel a settable MyPcUuid, a read-only MyPcAvailable flag, and read-only
 * playlist, album and song models.
 */
using WirelessAudio.Models.SourceModels.MyPc;
using WirelessAudio.Models.SourceModels.MyPc.Albums;
using WirelessAudio.Models.SourceModels.MyPc.Songs;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models.SourceModels.Abstract
{
    public interface IMyPcSourceModel : ISourceModel
    {
                
        string MyPcUuid { get; set; }
        bool MyPcAvailable { get; }
        IPlaylistCollection PlaylistCollection { get; }
        IAlbumsModel AlbumsModel { get; }        
        ISongsModel SongsModel { get; }
       
        
    }
}
