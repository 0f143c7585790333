/*
 * Album whose SongsList is an ObservableCollection with only a getter. Through this interface,
 * songs change only via AddSong, AddSongsRange and ClearSongs.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace WirelessAudio.Models.SourceModels.MyPc.Albums
{
    public interface IAlbum : INotifyPropertyChanged
    {
        ObservableCollection<ISong> SongsList { get; }
        string Artist { get; set; }
        string Name { get; set; }
        string ObjectID { get; set; }
        string Thumbnail { get; set; }
        bool IsUrlValid { get; }
        string Title { get; set; }
        string Type { get; set; }
        bool IsPlaying { get; set; }

        void AddSong(ISong song);

        /// <summary>
        /// The compiler picks between the two AddSongsRange overloads by argument type: an array or
        /// a List&lt;ISong&gt;.
        /// </summary>
        void AddSongsRange(ISong[] songs);
        void AddSongsRange(System.Collections.Generic.List<ISong> songs);

        void ClearSongs();

        void Updated();
    }
}
