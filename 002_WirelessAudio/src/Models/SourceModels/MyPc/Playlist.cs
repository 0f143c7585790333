/*
 * Serializable playlist that pairs a name, thumbnail and song collection with an edit-mode flag
 * for the view. Name, Songs and Thumbnail are data members, while IsEditMode is not persisted.
 * Only Name and IsEditMode raise property-change notifications.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models.SourceModels.MyPc
{
    [DataContract(Name = "Playlist")]
    public class Playlist : ViewModelBase, IPlaylist
    {
        private bool _isEditMode;
        private string _name;

        public Playlist()
        {
            // Starts with an empty collection so callers can add songs to a new playlist without a
            // null check.
            this.Songs = new ObservableCollection<ISong>();
        }


        [DataMember]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
        [DataMember]
        public ObservableCollection<ISong> Songs { get; set; }

        [DataMember]
        public string Thumbnail { get; set; }

        /// <summary>
        /// Has no DataMember, so it is not serialized.
        /// </summary>
        public bool IsEditMode
        {
            get
            {
                return _isEditMode;
            }
            set
            {
                _isEditMode = value;
                OnPropertyChanged("IsEditMode");
            }
        }       
    }
}
