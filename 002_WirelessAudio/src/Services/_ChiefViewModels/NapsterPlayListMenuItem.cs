/*
 * Provides a menu item that turns each parsed XML list entry into a typed list item, chosen by a
 * numeric item type. It then sets view flags from the first entries. The base class parses the
 * response and calls addItem for each entry. ProcessListResponce afterwards reads the filled
 * _listItems. Both flags raise change notifications so bound views update.
 */
using System;
using System.Linq;
using System.Xml.Linq;

using WirelessAudio.Devices;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services.Deezer.Models;

namespace WirelessAudio.Services._ChiefViewModels
{
    public class NapsterPlayListMenuItem : BaseMenuItem
    {
        /// <summary>
        /// Backing fields for the two bindable flags below, written only through their setters so
        /// every change is announced.
        /// </summary>
        private bool _hasTracks;
        private bool _isPlayList;

        public NapsterPlayListMenuItem(IServiceBase service, int id, string name)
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
        /// Runs after base parsing has filled _listItems. UseGroups is set only when at least two
        /// items exist. With one item or none, it keeps its previous value.
        /// </summary>
        public override void ProcessListResponce(System.Xml.Linq.XElement root)
        {
            base.ProcessListResponce(root);
            if (_listItems.Count > 1)
            {
                // Groups are used when the second item has a non-empty category. The cast assumes
                // that item is a DefaultListItem.
                UseGroups = (_listItems[1] as DefaultListItem).Category != string.Empty;
            }
            // A list whose first item is a track is treated as a playlist.
            IsPlayList = _listItems.FirstOrDefault() is TrackListItem;
        }
        /// <summary>
        /// itemType selects the list item class. Types 5, 6 and anything unlisted fall to
        /// DefaultListItem.
        /// </summary>
        protected override void addItem(XElement item, int itemType)
        {
            switch (itemType)
            {
                case 0:
                    // At the root level, type 0 entries become MyPlaylistsListItem. Below the root
                    // they become PlaylistItem.
                    if (IsNotRoot)
                        _listItems.Add(new PlaylistItem(item, GetSelectRadioListCommand, null, false));
                    else
                        _listItems.Add(new MyPlaylistsListItem(item, GetSelectRadioListCommand));
                    break;

                case 1:
                    // Tracks and radio entries take the play command plus the right-click play
                    // command. The other types only open a sub-list.
                    _listItems.Add(new TrackListItem(item, SetPlaySelectCommand, null, RightClickPlayCommand));
                    break;

                case 2:
                    _listItems.Add(new RadioListItem(item, SetPlaySelectCommand, RightClickPlayCommand));
                    break;

                case 3:
                    _listItems.Add(new ArtistListItem(item, GetSelectRadioListCommand));
                    break;

                case 4:
                    // Album numbers are shown only when the current Category is in
                    // _albumNumeration.
                    _listItems.Add(new AlbumListItem(item, GetSelectRadioListCommand) { ShowNumber = _albumNumeration.Contains(Category) });
                    break;
                // Type 7 always builds a PlaylistItem, whether or not the item is at the root.
                case 7:
                    _listItems.Add(new PlaylistItem(item, GetSelectRadioListCommand, null, false));
                    break;
                default:
                    _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
                    break;
            }
        }
    }
}
