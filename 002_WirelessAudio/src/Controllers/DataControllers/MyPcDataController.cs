/*
 * Keeps the local PC media library model in step with the speaker. Public methods build DMS
 * request strings and enqueue them on the communicator's queue. Handlers subscribed in the
 * constructor parse the XML replies and update songs, albums and the now-playing flags. Music-list
 * and DMS replies are used only when their device_udn matches the PC's DMS id, and song and album
 * list changes run through DispatcherWrapper.STASyncInvoke. A typical path: SelectMyPc enqueues a
 * set-DMS request, the current-DMS reply clears the songs and calls GetSongs, and the music-list
 * reply fills SongsList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Helpers;
using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.Logging;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.Models.SourceModels.Abstract;
using WirelessAudio.Models.SourceModels.MyPc;
using WirelessAudio.Models.SourceModels.MyPc.Albums;
using WirelessAudio.Models.SourceModels.MyPc.Songs;
using WirelessAudio.Services;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services.MyPC.ViewModels;

namespace WirelessAudio.Controllers.DataControllers
{
    public class MyPcDataController : IMyPcDataController
    {
        private readonly IMyPcSourceModel _myPcSourceModel;
        private readonly ISpeakerCommunicator _communicator;
        private readonly IPlaylistsDataController _playlistsDataController;

        /// <summary>
        /// Items currently flagged IsPlaying, remembered so the next music-info reply can clear
        /// their flag before marking the new item.
        /// </summary>
        private ISong _nowPlayingSong;
        private IAlbum _nowPlayingAlbum;

        #region Public Properties

        public ISongsModel SongsModel
        {
            get { return _myPcSourceModel.SongsModel; }
        }

        public IAlbumsModel AlbumsModel
        {
            get { return _myPcSourceModel.AlbumsModel; }
        }

        #endregion

        #region Constructor / Destructor

        public MyPcDataController(IMyPcSourceModel myPcSourceModel, ISpeakerCommunicator communicator)
        {
            _communicator = communicator;
            _myPcSourceModel = myPcSourceModel;
            // The playlists controller shares this communicator and the model's playlist
            // collection.
            _playlistsDataController = new PlaylistsDataController(_myPcSourceModel.PlaylistCollection, _communicator);

            // Replies whose device_udn differs from this id are ignored; SelectMyPc refreshes the
            // id.
            _myPcSourceModel.MyPcUuid = DmsHelper.GetMyPcDmsUuid1();

            // Handlers receive an untyped parameter; each one that uses it casts it to XElement
            // and returns on anything else.
            _communicator.SpeakerResponseEventProvider.OnCurrentDmsResponse += OnCurrentDmsResponse;
            _communicator.SpeakerResponseEventProvider.OnReturnDmsResponse += OnReturnDmsResponse;
            _communicator.SpeakerResponseEventProvider.OnMusicListResponse += OnMusicListResponse;
            _communicator.SpeakerResponseEventProvider.OnMusicInfoResponse += OnMusicInfoResponse;
            _communicator.SpeakerResponseEventProvider.OnSearchMusicListResponse += OnSearchMusicListResponse;
            _communicator.SpeakerResponseEventProvider.OnPlaybackStatusResponse += OnPlaybackStatusResponse;

            _communicator.SpeakerResponseEventProvider.OnEndPlaybackEventResponse +=
                OnStopPlaybackEventResponse;
        }

        /// <summary>
        /// Detaches the same seven handlers the constructor attached, so the communicator stops
        /// calling into this instance.
        /// </summary>
        public void Dispose()
        {
            _communicator.SpeakerResponseEventProvider.OnCurrentDmsResponse -= OnCurrentDmsResponse;
            _communicator.SpeakerResponseEventProvider.OnReturnDmsResponse -= OnReturnDmsResponse;
            _communicator.SpeakerResponseEventProvider.OnMusicListResponse -= OnMusicListResponse;
            _communicator.SpeakerResponseEventProvider.OnMusicInfoResponse -= OnMusicInfoResponse;
            _communicator.SpeakerResponseEventProvider.OnSearchMusicListResponse -= OnSearchMusicListResponse;
            _communicator.SpeakerResponseEventProvider.OnPlaybackStatusResponse -= OnPlaybackStatusResponse;

            _communicator.SpeakerResponseEventProvider.OnEndPlaybackEventResponse -=
                OnStopPlaybackEventResponse;
        }

        #endregion

        public ISourceModel SourceModel
        {
            get { return _myPcSourceModel; }
        }

        public IPlaylistsDataController PlaylistsDataController
        {
            get { return _playlistsDataController; }
        }

        /// <summary>
        /// Replaces SongsList with the search hits rather than appending to them, and, unlike the
        /// music-list handlers, does not check device_udn; the rebuild and OnSongsListUpdated both
        /// run inside STASyncInvoke.
        /// </summary>
        private void OnSearchMusicListResponse(object parameter)
        {
            var data = parameter as XElement;
            if (data == null)
            {
                return;
            }

            var syncAction = new Action(() =>
            {
                var songsList = data.Descendants("music");
                _myPcSourceModel.SongsModel.ClearAllSongs();
                foreach (var song in songsList)
                {
                    _myPcSourceModel.SongsModel.SongsList.Add(new Song
                    {
                        Artist = XmlServiceHelper.GetElementValue(song, "artist"),
                        Name = XmlServiceHelper.GetElementValue(song, "name"),
                        Thumbnail = XmlServiceHelper.GetElementValue(song, "thumbnail"),
                        Title = XmlServiceHelper.GetElementValue(song, "title"),
                        ObjectID = XmlServiceHelper.GetElementAttrValue(song, "object_id")
                    });
                }

                _myPcSourceModel.SongsModel.OnSongsListUpdated();
            });

            DispatcherWrapper.STASyncInvoke(syncAction);
        }

        /// <summary>
        /// Moves the IsPlaying flag: it first clears the previous song and album, then uses
        /// playbacktype to find the new item. For example, "playlist" with parentid "al_7" and
        /// objectid "s3" looks up album al_7 and flags its song s3, while "folder" flags the album
        /// whose ObjectID equals parentid. Any case that finds no match leaves nothing flagged.
        /// </summary>
        private void OnMusicInfoResponse(object parameter)
        {
            var data = parameter as XElement;
            if (data == null)
            {
                return;
            }

            // objectid is matched against song ObjectIDs, and parentid against album ObjectIDs or
            // the literal "songs".
            var objectId = XmlServiceHelper.GetElementValue(data, "objectid");
            var parentId = XmlServiceHelper.GetElementValue(data, "parentid");
            if (_nowPlayingSong != null)
            {
                _nowPlayingSong.IsPlaying = false;
                _nowPlayingSong = null;
            }
            if (_nowPlayingAlbum != null)
            {
                _nowPlayingAlbum.IsPlaying = false;
                _nowPlayingAlbum = null;
            }

            var playback_type = XmlServiceHelper.GetElementValue(data, "playbacktype");

            if (playback_type == "folder")
            {
                _nowPlayingAlbum =
                    _myPcSourceModel.AlbumsModel.AlbumsList.FirstOrDefault(a => a.ObjectID == parentId);
            }
            else if (playback_type == "playlist")
            {
                // Ids starting with "al_" are looked up among the loaded albums; "songs" means the
                // flat songs list.
                if (parentId.StartsWith("al_"))
                {
                    var parentAlbum =
                        _myPcSourceModel.AlbumsModel.AlbumsList.FirstOrDefault(a => a.ObjectID == parentId);
                    if (parentAlbum != null)
                    {
                        _nowPlayingSong =
                            parentAlbum.SongsList.FirstOrDefault(s => s.ObjectID == objectId);
                    }
                }
                else if (parentId == "songs")
                {
                    _nowPlayingSong =
                        _myPcSourceModel.SongsModel.SongsList.FirstOrDefault(s => s.ObjectID == objectId);
                }
            }

            if (_nowPlayingSong != null)
            {
                _nowPlayingSong.IsPlaying = true;
            }
            if (_nowPlayingAlbum != null)
            {
                _nowPlayingAlbum.IsPlaying = true;
            }
        }

        /// <summary>
        /// Every playback-status reply clears the current song's flag but keeps the reference,
        /// which the next music-info reply clears; the album flag is left as it is.
        /// </summary>
        private void OnPlaybackStatusResponse(object parameter)
        {
            if (_nowPlayingSong != null)
            {
                _nowPlayingSong.IsPlaying = false;
            }
        }

        /// <summary>
        /// When the speaker reports this PC as its current DMS, the songs list is cleared and the
        /// first page of songs is requested again.
        /// </summary>
        private void OnCurrentDmsResponse(object parameter)
        {
            var data = parameter as XElement;
            if (data == null)
            {
                return;
            }

            var udn = XmlServiceHelper.GetElementValue(data, "device_udn");
            if (udn != _myPcSourceModel.MyPcUuid)
            {
                return;
            }

            // Clearing first matters because OnSongsResponse only appends, so without it a reload
            // would add the same songs again.
            DispatcherWrapper.STASyncInvoke(new Action(() => _myPcSourceModel.SongsModel.ClearAllSongs()));
            GetSongs();
        }

        /// <summary>
        /// Only checks the device; a matching reply triggers nothing further.
        /// </summary>
        private void OnReturnDmsResponse(object parameter)
        {
            var data = parameter as XElement;
            if (data == null)
            {
                return;
            }

            var udn = XmlServiceHelper.GetElementValue(data, "device_udn");
            if (udn != _myPcSourceModel.MyPcUuid)
            {
                return;
            }
        }

        /// <summary>
        /// Routes a matching reply by its filter element; the folder and artist handlers are empty,
        /// and any other filter is dropped.
        /// </summary>
        private void OnMusicListResponse(object parameter)
        {
            var data = parameter as XElement;
            if (data == null)
            {
                return;
            }

            var fromId = XmlServiceHelper.GetElementValue(data, "device_udn");
            if (fromId != _myPcSourceModel.MyPcUuid)
            {
                return;
            }

            var responsePlaylistType = XmlServiceHelper.GetElementValue(data, "filter");
            switch (responsePlaylistType)
            {
                case "songs":
                    OnSongsResponse(data);
                    break;
                case "folder":
                    OnFoldersResponse(data);
                    break;
                case "album":
                    OnAlbumsResponse(data);
                    break;
                case "artist":
                    OnArtistResponse(data);
                    break;
            }
        }

        /// <summary>
        /// Appends without clearing, relying on OnCurrentDmsResponse to clear first; the parentid
        /// values are only logged here.
        /// </summary>
        private void OnSongsResponse(XElement data)
        {
            var parentId = XmlServiceHelper.GetElementValue(data, "parentid");
            var parentId2 = XmlServiceHelper.GetElementValue(data, "parentid2");
            Logger.GetLogger.Debug(string.Format("ParentId / ParentId2 : {0} / {1}", parentId, parentId2));

            var syncAction = new Action(() =>
            {
                var songsList = data.Descendants("music");
                foreach (var song in songsList)
                {
                    _myPcSourceModel.SongsModel.SongsList.Add(new Song
                    {
                        Artist = XmlServiceHelper.GetElementValue(song, "artist"),
                        Name = XmlServiceHelper.GetElementValue(song, "name"),
                        Thumbnail = XmlServiceHelper.GetElementValue(song, "thumbnail"),
                        Title = XmlServiceHelper.GetElementValue(song, "title"),
                        ObjectID = XmlServiceHelper.GetElementAttrValue(song, "object_id")
                    });
                }

                _myPcSourceModel.SongsModel.OnSongsListUpdated();
            });

            DispatcherWrapper.STASyncInvoke(syncAction);
        }

        /// <summary>
        /// A reply whose parentid is "album" carries the album list itself; any other parentid is
        /// an album ObjectID, and its entries become that album's tracks. A reply with no music
        /// entries changes nothing, and tracks for an album not in AlbumsList are discarded.
        /// </summary>
        private void OnAlbumsResponse(XElement data)
        {
            var syncAction = new Action(() =>
            {
                // Get "parentid" value to know if we need to create albums
                // or songs in album list
                var albumsSongs = data.Descendants("music").ToList();
                if (!albumsSongs.Any())
                {
                    // Do nothing
                    return;
                }

                var parentId = XmlServiceHelper.GetElementValue(data, "parentid");
                if (parentId == "album")
                {
                    var newAlbumsList = new List<IAlbum>();
                    foreach (var album in albumsSongs)
                    {
                        newAlbumsList.Add(new Album
                        {
                            Artist = XmlServiceHelper.GetElementValue(album, "artist"),
                            Name = XmlServiceHelper.GetElementValue(album, "name"),
                            Thumbnail = XmlServiceHelper.GetElementValue(album, "thumbnail"),
                            Title = XmlServiceHelper.GetElementValue(album, "title"),
                            ObjectID = XmlServiceHelper.GetElementAttrValue(album, "object_id"),
                            Type = XmlServiceHelper.GetElementValue(album, "type")
                        });
                    }

                    _myPcSourceModel.AlbumsModel.AddAlbumsRange(newAlbumsList);
                    _myPcSourceModel.AlbumsModel.Updataed();
                    return;
                }

                // else... Get Songs By That Album
                var parentAlbum =
                    _myPcSourceModel.AlbumsModel.AlbumsList.FirstOrDefault(a => a.ObjectID == parentId);
                if (parentAlbum != null)
                {
                    var newTracksList = new List<ISong>();
                    foreach (var track in albumsSongs)
                    {
                        newTracksList.Add(new Song
                        {
                            Artist = XmlServiceHelper.GetElementValue(track, "artist"),
                            Name = XmlServiceHelper.GetElementValue(track, "name"),
                            Thumbnail = XmlServiceHelper.GetElementValue(track, "thumbnail"),
                            Title = XmlServiceHelper.GetElementValue(track, "title"),
                            ObjectID = XmlServiceHelper.GetElementAttrValue(track, "object_id")
                        });
                    }

                    parentAlbum.AddSongsRange(newTracksList);
                    parentAlbum.Updated();
                }
            });

            DispatcherWrapper.STASyncInvoke(syncAction);
        }

        private void OnFoldersResponse(XElement data)
        {
        }

        private void OnArtistResponse(XElement data)
        {
        }

        private void OnStopPlaybackEventResponse(object parameter)
        {
        }

        /// <summary>
        /// Only enqueues the request; the songs arrive later through the subscribed handlers, which
        /// append them to SongsList.
        /// </summary>
        public void GetSongs()
        {
            var request = RequestsFactoryDms.GetMusicListBySongs(_myPcSourceModel.MyPcUuid, "songs", "songs",
                "title", 0, 100);
            _communicator.RequestsQueueManager.EnqueueRequest(request);
        }

        /// <summary>
        /// GetAlbums and GetArtists pass the category name as both arguments, whereas
        /// GetAlbumsDetails passes the album id as the second argument.
        /// </summary>
        public void GetAlbums()
        {
            var request = RequestsFactoryDms.GetMusicListByID(_myPcSourceModel.MyPcUuid, "album", "album",
                0, 100);
            _communicator.RequestsQueueManager.EnqueueRequest(request);
        }

        public void GetFolders()
        {
            var request = RequestsFactoryDms.GetMusicListByCategory(_myPcSourceModel.MyPcUuid, "folder", "folder",
                0, 100);
            _communicator.RequestsQueueManager.EnqueueRequest(request);
        }

        public void GetArtists()
        {
            var request = RequestsFactoryDms.GetMusicListByID(_myPcSourceModel.MyPcUuid, "artist", "artist",
                0, 100);
            _communicator.RequestsQueueManager.EnqueueRequest(request);
        }

        /// <summary>
        /// Refreshes the PC's DMS id first; when it is null, nothing is enqueued.
        /// </summary>
        public void SelectMyPc()
        {
            _myPcSourceModel.MyPcUuid = DmsHelper.GetMyPcDmsUuid1();
            if (_myPcSourceModel.MyPcUuid != null)
            {
                var setDmsRequest = RequestsFactoryDms.SetDMS(_myPcSourceModel.MyPcUuid);
                _communicator.RequestsQueueManager.EnqueueRequest(setDmsRequest);
            }
        }

        public void PlaySong(string objectId, int playTime = 0)
        {
        }

        /// <summary>
        /// The songs are copied into an object list because the factory takes it by ref; the count
        /// is read before that call. The same list, including any change the factory makes to it,
        /// is then stored in the MyPcPlaylists singleton under the PC's DMS id.
        /// </summary>
        public void PlayPlayList(List<ISong> songsToPlay)
        {

            var queueList = songsToPlay.ToList<object>();

            var controlMsg = RequestsFactoryDms.SetNewPlaylistPlaybackControl("play", "myphone", 0, 0,
                queueList.Count, _myPcSourceModel.MyPcUuid, ref queueList, DmsHelper.DMSDeviceName());

            _communicator.RequestsQueueManager.EnqueueRequest(controlMsg);

            // Note that this is singleton object
            MyPcPlaylists.Instance.SetQueueList(queueList, this._myPcSourceModel.MyPcUuid);
        }

        public void StopSong(string objectId)
        {
        }

        /// <summary>
        /// Maps the item to a content type and search tag, e.g. Albums gives "album"/"album". Any
        /// other item leaves both empty and, like an empty query, sends nothing.
        /// </summary>
        public void SearchQuery(string query, EMyPcItem item)
        {
            var contentType = string.Empty;
            var searchTag = string.Empty;
            switch (item)
            {
                case EMyPcItem.Songs:
                    contentType = "songs";
                    searchTag = "title";
                    break;
                case EMyPcItem.Albums:
                    contentType = "album";
                    searchTag = "album";
                    break;
                case EMyPcItem.AlbumsSongs:
                    contentType = "folder";
                    searchTag = "title";
                    break;
            }

            if (!String.IsNullOrEmpty(query) && !String.IsNullOrEmpty(contentType) &&
                !String.IsNullOrEmpty(searchTag))
            {
                var controlMsg = RequestsFactoryDms.SearchQuery(this._myPcSourceModel.MyPcUuid, contentType,
                    searchTag, query, 0, 100);

                _communicator.RequestsQueueManager.EnqueueRequest(controlMsg);
            }
        }

        public void GetAlbumsDetails(string albumId)
        {
            var request = RequestsFactoryDms.GetMusicListByID(_myPcSourceModel.MyPcUuid, "album", albumId, 0,
                100);
            _communicator.RequestsQueueManager.EnqueueRequest(request);
        }

        /// <summary>
        /// Unlike the other methods, builds its message with RequestsFactoryUic, passing albumId
        /// and firstSongId.
        /// </summary>
        public void PlayAlbum(string albumId, string firstSongId)
        {
            var controlMsg =
                RequestsFactoryUic.SetFolderPlaybackByArtistControl(this._myPcSourceModel.MyPcUuid, "play",
                    "myphone", albumId, 1, 0, firstSongId, "");
            _communicator.RequestsQueueManager.EnqueueRequest(controlMsg);
        }
    }
}
