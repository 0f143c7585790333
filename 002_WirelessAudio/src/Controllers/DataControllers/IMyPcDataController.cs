/*
 * Contract for the MyPc source data. It inherits SourceModel and IDisposable from
 * ISourceDataController, exposes songs, albums and playlists, and offers request methods that all
 * return void, so callers see outcomes only outside these calls.
 */
using System.Collections.Generic;
using WirelessAudio.Models.Enums;
using WirelessAudio.Models.SourceModels.MyPc;
using WirelessAudio.Models.SourceModels.MyPc.Albums;
using WirelessAudio.Models.SourceModels.MyPc.Songs;

namespace WirelessAudio.Controllers.DataControllers
{
    public interface IMyPcDataController : ISourceDataController
    {
        ISongsModel SongsModel { get; }
        IAlbumsModel AlbumsModel { get; }
        IPlaylistsDataController PlaylistsDataController { get; }

        void SelectMyPc();

        void GetSongs();
        void GetAlbums();
        void GetFolders();
        void GetArtists();

        /// <summary>
        /// playTime defaults to 0. C# compiles optional defaults into each call site, so changing
        /// the default affects only callers that are rebuilt.
        /// </summary>
        void PlaySong(string objectId, int playTime = 0);
        void PlayAlbum(string albumId, string firstSongId);
        void PlayPlayList(List<ISong> songsToPlay);
        void StopSong(string objectId);
        void SearchQuery(string query, EMyPcItem item);
        void GetAlbumsDetails(string albumId);
    }
}
