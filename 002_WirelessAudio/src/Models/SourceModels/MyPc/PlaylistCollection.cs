/*
 * Serializable container whose only member is an observable collection of playlists, created empty
 * by the constructor.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace WirelessAudio.Models.SourceModels.MyPc
{
    [DataContract(Name = "PlaylistCollection")]
    public class PlaylistCollection : IPlaylistCollection
    {
        public PlaylistCollection()
        {
            Playlists = new ObservableCollection<IPlaylist>();
        }

        #region Implementation of IPlaylistCollection
       
        /// <summary>
        /// Marked as a data member and exposed with a public setter.
        /// </summary>
        [DataMember]
        public ObservableCollection<IPlaylist> Playlists { get; set; }
         #endregion
    }
}
