/*
 * Keeps an in-memory playlist collection and mirrors it to storage through a serializer taken from
 * the DI container. The constructor loads the stored playlists into the injected collection. Each
 * method that changes playlists or their songs ends by calling Serialize, so the whole collection
 * is written after every edit. New playlists are named by GetUniquePlayListName, and callers can
 * test a name beforehand with IsUniquePlayListName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IoC;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Helpers;
using WirelessAudio.Models.SourceModels.MyPc;
using WirelessAudio.Resources;

namespace WirelessAudio.Controllers.DataControllers
{
    public class PlaylistsDataController : IPlaylistsDataController
    {
        private readonly IPlaylistCollection _playlistCollection;
        private readonly ISpeakerCommunicator _communicator;
        private readonly IPlaylistsSerializer _serializer;

        public PlaylistsDataController(IPlaylistCollection playlistCollection, ISpeakerCommunicator communicator)
        {
            _playlistCollection = playlistCollection;
            _communicator = communicator;

            // The serializer has to be set before Deserialize runs on the next line, because
            // loading goes through it.
            _serializer = DI.Get<IPlaylistsSerializer>();

            // Loading replaces the injected collection's Playlists with the stored ones, so
            // anything the caller had put there is dropped.
            Deserialize();
        }

        public IPlaylistCollection PlaylistCollection
        {
            get { return _playlistCollection; }
        }

        public void CreatePlaylist(List<ISong> songs)
        {
            // When there is no list to add to, nothing is created or saved.
            if (_playlistCollection.Playlists == null) return;

            // The name is worked out before the new playlist joins the list, so it is checked only
            // against the existing playlists.
            var playlist = new Playlist { Name = GetUniquePlayListName(Common.DefaultPlayListName) };

            _playlistCollection.Playlists.Add(playlist);

            if (songs != null)
            {
                foreach (var song in songs)
                {
                    playlist.Songs.Add(song);
                }
            }

            Serialize();
        }

        public bool IsUniquePlayListName(string name)
        {
            var pname = Common.DefaultPlayListName;
            bool isUnique = true;

            // A null or empty name counts as unique, and so does any name when there is no list.
            // Matching is exact and case-sensitive.
            if (String.IsNullOrEmpty(name)) return isUnique;
            if (_playlistCollection.Playlists == null) return isUnique;

            pname = name;

            foreach (var pl in _playlistCollection.Playlists)
            {
                if (String.Equals(pname, pl.Name))
                {
                    isUnique = false;
                }
            }

            return isUnique;
        }

        public string GetUniquePlayListName(string name)
        {
            var pname = Common.DefaultPlayListName;
            bool unique = false;
            int i = 0;

            // With no name, no list or an empty list, the default name is returned even if a
            // different name was passed in.
            if (String.IsNullOrEmpty(name))
                return pname;

            if (_playlistCollection.Playlists == null)
                return pname;

            if (!_playlistCollection.Playlists.Any())
                return pname;

            pname = name;

            // Each pass rescans every playlist. A clash bumps the counter, switches the candidate
            // to the default name plus the counter, and forces another pass. Example, with D as
            // the default name and playlists D and D 1: the first pass finds D and tries D 1, then
            // finds D 1 and tries D 2. The next pass finds no clash, so D 2 is returned.
            while (!unique)
            {
                unique = true;
                foreach (var pl in _playlistCollection.Playlists)
                {
                    if (String.Equals(pname, pl.Name))
                    {
                        i++;
                        pname = Common.DefaultPlayListName + " " + i;
                        unique = false;
                    }
                }
            }

            return pname;
        }

        public void DeletePlaylist(List<IPlaylist> playlists)
        {
            // Each listed playlist is removed from the collection, and the result is saved once
            // after the loop.
            foreach (var pl in playlists)
            {
                _playlistCollection.Playlists.Remove(pl);
            }

            Serialize();
        }

        public void DeleteSongFromPlaylist(List<ISong> songs, IPlaylist playlist)
        {
            // Songs are removed only from the given playlist, but the save afterwards writes the
            // whole collection.
            foreach (var song in songs)
            {
                playlist.Songs.Remove(song);
            }

            Serialize();
        }

        public void AddSongToPlaylist(ISong song, IPlaylist playlist)
        {
            Serialize();
        }

        public void AddSongsToPlaylist(IEnumerable<ISong> songs, IPlaylist playlist)
        {
            // The songs are copied into a list before they are added, so the source sequence is
            // enumerated once.
            songs.ToList().ForEach(o => { playlist.Songs.Add(o); }); ///// ADD SONGS TO EXISTING PLAYLIST
            Serialize();
        }

        /// <summary>
        /// Writes the entire collection, not just the playlist that changed.
        /// </summary>
        public void Serialize()
        {
            _serializer.Serialize(_playlistCollection);
        }

        void Deserialize()
        {
            // Only the Playlists list is taken from the loaded collection; the injected collection
            // object itself is kept.
            _playlistCollection.Playlists = _serializer.Deserialize().Playlists;
        }
    }
}
