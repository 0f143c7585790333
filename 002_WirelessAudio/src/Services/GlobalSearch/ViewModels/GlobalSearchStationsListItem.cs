/*
 * Builds the Stations tab of a global search from content-provider list responses. The base
 * station parser runs first, and each item is turned into a list item by its data type in addItem.
 * Station entries are tagged with the provider name and icon, and grouping and the track flags are
 * then derived from the finished list.
 */
#region using

using System.Linq;
using System.Windows;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.Devices;
using WirelessAudio.Services.GlobalSearch.Models;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Devices;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;

#endregion

namespace WirelessAudio.Services.GlobalSearch.ViewModels
{
    internal class GlobalSearchStationsListItem : GlobalSearchBaseMenuItem
    {
        /// <summary>
        /// Provider name from the "cpname" element of the latest list response. addItem uses it
        /// only for station entries.
        /// </summary>
        private string strcpname;
        private bool _hasTracks;
        private bool _isPlayList;

        #region Constructors

        public GlobalSearchStationsListItem(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
            // Only the tab label is set, so IsNotRoot keeps the base class value.
            TabName = Common.HTS_SID_STATION;
        }

        #endregion

        /// <summary>
        /// The Flag if current list has tracks (song list)
        /// </summary>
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
        /// Used to process list responses, set group Header based on data type
        /// </summary>
        public override void ProcessListResponse(XElement root)
        {
            // Read before the base parse call, so any stations built during it are tagged with the
            // current provider.
            strcpname = XmlServiceHelper.GetElementValue(root, "cpname");
            base.ProcessStationListResponse(root);
            if (_listItems.Count > 1)
            {
                // The second item must be a DefaultListItem, or the as cast yields null and
                // reading Category throws. Grouping turns on when that item's Category is
                // non-empty.
                UseGroups = (_listItems[1] as DefaultListItem).Category != string.Empty;
            }
            // IsPlayList is true when a track comes first. HasTracks is true when tracks exist but
            // do not come first.
            IsPlayList = _listItems.FirstOrDefault() is GblSearchTrackListItem;
            HasTracks = !IsPlayList && _listItems.Any(i => i is GblSearchTrackListItem);
        }

        /// <summary>
        /// Only station entries receive the provider group name and icon. Every other type is added
        /// with its default category.
        /// </summary>
        protected override void addItem(XElement item, int itemType)
        {
            switch (itemType)
            {
                case (int)GblsearchDataType.GBLSEARCH_MENULIST:
                    _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
                    break;
                case (int)GblsearchDataType.GBLSEARCH_MUSICLIST:
                    _listItems.Add(new GblSearchTrackListItem(item, SetPlaySelectCommand));
                    break;
                case (int)GblsearchDataType.GBLSEARCH_STATIONLIST:
                    var gblSrchRadioListItem = new GblSearchRadioListItem(item, SetPlaySelectCommand);
                    gblSrchRadioListItem.Category = strcpname;
                    gblSrchRadioListItem.GroupIcon = CpIcon(strcpname);
                    _listItems.Add(gblSrchRadioListItem);
                    break;
                case (int)GblsearchDataType.GBLSEARCH_ARTISTLIST:
                    _listItems.Add(new GblSearchArtistListItem(item, GetSelectRadioListCommand));
                    break;
                case (int)GblsearchDataType.GBLSEARCH_ALBUMLIST:
                    _listItems.Add(new GblSrchAlbumListItem(item, GetSelectRadioListCommand));
                    break;
                default:
                    _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
                    break;
            }
        }
    }
}
