/*
 * Search-result track entry built on AlbumListItem, adding the album name and media id from the
 * item's XML plus a playing flag; both flags notify bindings when set.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.GlobalSearch.Models
{
    public class GblSearchTrackListItem : AlbumListItem
    {
        private bool _isPlaying;
		private string _album = string.Empty;
        private string _contentid = string.Empty;
        private string _mediaid = string.Empty;

        public GblSearchTrackListItem(XElement item, ICommand itemSelectCommand)
            : base(item, itemSelectCommand)
        {
            _album = XmlServiceHelper.GetElementValue(item, "album");
	        _mediaid = XmlServiceHelper.GetElementValue(item, "mediaid");
        }


        /// <summary>
        /// Unlike TrackListItem, selecting this item runs no further command; the setter only
        /// stores the value and notifies.
        /// </summary>
        public override bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Set from outside; the item never changes it itself.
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

        public string Album
        {
            get { return _album; }
        }

        public string Contentid
        {
            get { return _contentid; }
        }

	   public override string Mediaid
	   {
		  get { return _mediaid; }
	   }
    }
}
