/*
 * Turns a Pandora XML list response into typed list items and sets flags that tell the view how to
 * show the list. The base class parses the response and calls addItem once per entry with its type
 * code. ProcessListResponce then inspects the filled _listItems to set UseGroups, IsPlayList and
 * HasTracks, and each of the last two raises a property change when set.
 */
using System.Linq;
using System.Xml.Linq;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services.Pandora.ViewModels
{
    public class PandoraBGPlaylistMenuItem : BaseMenuItem
    {
        /// <summary>
        /// Set only by ProcessListResponce. It is true when tracks appear in the list but the list
        /// does not start with one.
        /// </summary>
        private bool _hasTracks;

        /// <summary>
        /// True when the first list item is a track.
        /// </summary>
        private bool _isPlayList;

        public PandoraBGPlaylistMenuItem(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }

        public bool HasTracks
        {
            get { return _hasTracks; }
            set
            {
                _hasTracks = value;
                OnPropertyChanged("HasTracks");
            }
        }

        public bool IsPlayList
        {
            get { return _isPlayList; }
            set
            {
                _isPlayList = value;
                OnPropertyChanged("IsPlayList");
            }
        }

		/// <summary>
		/// Picks a list item class from the numeric type code. Tracks and radios get the play
		/// command and the rest get the browse command. Codes 5, 6 and any unknown code fall back
		/// to DefaultListItem.
		/// </summary>
		protected override void addItem(XElement item, int itemType)
		{
			// Only tracks and albums receive this flag; a missing or zero "isexplicit" value
			// leaves it false.
			bool isExplicit = XmlServiceHelper.GetIntValue(item, "isexplicit") > 0;

		    switch (itemType)
		    {
		        case 0:
		            _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
		            break;
		        case 1:
		            _listItems.Add(new TrackListItem(item, SetPlaySelectCommand) {IsExplicit = isExplicit});
		            break;
		        case 2:
		            _listItems.Add(new RadioListItem(item, SetPlaySelectCommand));
		            break;
		        case 3:
		            _listItems.Add(new ArtistListItem(item, GetSelectRadioListCommand));
		            break;
		        case 4:
		            // Album numbers are shown only when the menu's current Category is listed in
		            // _albumNumeration.
		            _listItems.Add(new AlbumListItem(item, GetSelectRadioListCommand) { ShowNumber = _albumNumeration.Contains(Category), IsExplicit = isExplicit });
		            break;
		        case 7:
		            _listItems.Add(new PlaylistItem(item, GetSelectRadioListCommand));
		            break;
                default:
		            _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
		            break;
		    }
		}

		public override void ProcessListResponce(XElement root)
		{
			// Clearing the flags before parsing keeps values from an earlier response out of this
			// one.
			UseGroups = IsPlayList = HasTracks = false;
			base.ProcessListResponce(root);

			if (_listItems.Count > 1)
			{
				// Grouping depends on the second item's Category alone. With fewer than two items
				// the flag stays false from the reset.
				UseGroups = ((DefaultListItem) _listItems[1]).Category != string.Empty;
			}
			// For example, [Track, Track] gives IsPlayList true and HasTracks false. [Album,
			// Track] gives IsPlayList false and HasTracks true. An empty list gives both false.
			IsPlayList = _listItems.FirstOrDefault() is TrackListItem;
			HasTracks = !IsPlayList && _listItems.Any(i => i is TrackListItem);
		}
	}
}
