/*
 * Serializable song record with track metadata plus two view flags that raise change
 * notifications. Setting Thumbnail also computes IsUrlValid with ThumbnailHelper, so the flag
 * always matches the last value assigned. The serializer writes the property through that setter,
 * so the check runs again on load.
 */
using System.Runtime.Serialization;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models.SourceModels.MyPc
{
    [DataContract(Name = "Song")]
	public class Song : ViewModelBase, ISong
	{
		private string _thumbnail;

		private bool _isPlaying;
		private bool _isSelected;

        #region Implementation of ISong

        [DataMember]
		public string ObjectID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string Artist { get; set; }

        [DataMember]
        public string Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                _thumbnail = value;
                // Runs on every assignment, including null. This is the only place IsUrlValid
                // changes, and it raises no notification.
                IsUrlValid = ThumbnailHelper.CheckValidThumbnailUrl(_thumbnail);
            }
        }

        [DataMember]
        public string ContentId { get; set; }

        [DataMember]
        public string MenuItemType { get; set; }

        [DataMember]
        public string Album { get; set; }

        [DataMember]
        public string Description { get; set; }
       
        [DataMember]
        public string Length { get; set; }

        /// <summary>
        /// IsPlaying and IsSelected are not data members, so they are not persisted.
        /// </summary>
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                _isPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Not a data member, because its value comes from Thumbnail.
        /// </summary>
        public bool IsUrlValid { get; private set; }
        #endregion

    }
}
