/*
 * Manages the exposed playlist collection: it creates playlists, adds and removes songs, deletes
 * playlists, and checks or produces unique names.
 */
using System.Collections.Generic;
using WirelessAudio.Models.SourceModels.MyPc;

namespace WirelessAudio.Controllers.DataControllers
{
    public interface IPlaylistsDataController
    {
        IPlaylistCollection PlaylistCollection { get; }

        /// <summary>
        /// songs defaults to null, so a call with no argument is legal and implementations must
        /// accept null.
        /// </summary>
        void CreatePlaylist(List<ISong> songs = null);
        bool IsUniquePlayListName(string name);
        string GetUniquePlayListName(string name);
        void Serialize();

        void AddSongToPlaylist(ISong song, IPlaylist playlist);
        void AddSongsToPlaylist(IEnumerable<ISong> songs, IPlaylist playlist);
        void DeletePlaylist(List<IPlaylist> playlist);
        void DeleteSongFromPlaylist(List<ISong> songs, IPlaylist playlist);
    }
}
