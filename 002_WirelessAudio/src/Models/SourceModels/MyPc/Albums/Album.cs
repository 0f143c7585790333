/*
 * View model for an album that keeps its songs in an observable list. Each song added is
 * subscribed to, and its property changes are raised again on the album under the same name, so
 * bindings to the album react to song changes. ClearSongs removes those handlers before emptying
 * the list, so cleared songs no longer notify the album.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models.SourceModels.MyPc.Albums
{
    public class Album : ViewModelBase, IAlbum
    {
        private string _thumbnailUrl;

        public ObservableCollection<ISong> SongsList { get; private set; }
        public string Artist { get; set; }
        public string Name { get; set; }
        public string ObjectID { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }

        private bool _isPlaying;
        public bool IsPlaying
        {
            get { return _isPlaying; }

            set
            {
                _isPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }

        public string Thumbnail
        {
            get { return _thumbnailUrl; }

            set
            {
                _thumbnailUrl = value;
                // IsUrlValid is recomputed on each set but raises no change notification.
                IsUrlValid = ThumbnailHelper.CheckValidThumbnailUrl(_thumbnailUrl);
            }
        }

        public bool IsUrlValid { get; private set; }

        public Album()
        {
            SongsList = new ObservableCollection<ISong>();
        }

        private void OnSongChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        public void AddSong(ISong song)
        {
            // Null songs are skipped, so neither range overload adds null entries.
            if (song != null)
            {
                song.PropertyChanged += OnSongChanged;
                SongsList.Add(song);
            }
        }

        public void AddSongsRange(ISong[] songs)
        {
            if (songs.Length > 0)
            {
                for (int i = 0; i < songs.Length; i++)
                {
                    AddSong(songs[i]);
                }
            }
        }

        public void AddSongsRange(List<ISong> songs)
        {
            foreach (var song in songs)
            {
                AddSong(song);
            }
        }

        public void ClearSongs()
        {
            foreach (var song in SongsList)
            {
                song.PropertyChanged -= OnSongChanged;
            }
            SongsList.Clear();
        }

        public void Updated()
        {
            // Raises a change under a name that matches no property, as a signal that the album as
            // a whole changed.
            OnPropertyChanged("AlbumModelChanged");
        }
    }
}
