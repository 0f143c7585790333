/*
 * Builds the Songs tab of a global search. Provider list replies pass through the base song parser
 * and addItem, which tags track entries with the provider name and icon. Device replies become
 * MusicModel entries grouped by the connected device whose ID matches their device_udn. PC results
 * come from the full DMS song list filtered by title. Every path appends to the shared list, and
 * _serviceBaseViewModel is stored from the handler arguments before any items that need it are
 * built.
 */
using MusicModel = WirelessAudio.Services.GlobalSearch.Models.MusicModel;
using CategoryInfo = WirelessAudio.Services.MyPC.Models.CategoryInfo;
#region using

using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using DMSLibWrapper;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Devices;
using WirelessAudio.DMS.Controller;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Resources;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.Devices;
using WirelessAudio.Services.GlobalSearch.Models;
using WirelessAudio.Services.MyPC.ViewModels;
using WirelessAudio.Services._Helpers;

#endregion

namespace WirelessAudio.Services.GlobalSearch.ViewModels
{
    /// <summary>
    /// Sets parameters in the GL menu for handling song lists
    /// </summary>
    /// <seealso cref="WirelessAudio.Services._ServiceBase.MenuItems.GlobalSearchBaseMenuItem" />
    internal class GlobalSearchSongsListItem : GlobalSearchBaseMenuItem
    {
        /// <summary>
        /// Set by UniversalProcessResponse and ProcessMyPcResponse and passed into every song item
        /// or music model created here.
        /// </summary>
        protected ServiceBaseViewModel _serviceBaseViewModel;
        /// <summary>
        /// Provider name from the "cpname" element of the latest list response. addItem uses it to
        /// tag tracks.
        /// </summary>
        private string strcpname;
        private bool _hasTracks;
        private bool _isPlayList;

        #region Constructors

        public GlobalSearchSongsListItem(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
            // Only the tab label is set here, so IsNotRoot keeps the base class value.
            TabName = Common.COM_TV_SID_SONGS;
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
        /// Used to process list responses
        /// </summary>
        public override void ProcessListResponse(XElement root)
        {
            // The provider name is read before the base parse call, so any tracks built during it
            // carry the current name.
            strcpname = XmlServiceHelper.GetElementValue(root, "cpname");
            base.ProcessSongsListResponse(root);
            // Any list of two or more items is grouped. With zero or one item UseGroups keeps its
            // previous value.
            if (_listItems.Count > 1)
            {
                UseGroups = true;
            }
            // IsPlayList is true when the first item is a track. HasTracks is true when tracks
            // exist but are not first. An empty list gives false for both.
            IsPlayList = _listItems.FirstOrDefault() is GblSearchTrackListItem;
            HasTracks = !IsPlayList && _listItems.Any(i => i is GblSearchTrackListItem);
        }


        #region Music response stuff

        /// <summary>
        /// Maps one DMS item to a MyPcSongListItem with a converted play time, the given PlayIndex
        /// and an album-based category.
        /// </summary>
        protected MyPcBaseMusicListItem ParseMusicObject(LMC_ItemInfo itemInfo, int index)
        {
            return new MyPcSongListItem(_serviceBaseViewModel, itemInfo.browseID, DmsHelper.DmsUid,itemInfo.parentID)
            {
                Title = itemInfo.title,
                Artist = itemInfo.artist,
                Album = itemInfo.album,
                Thumbnail = itemInfo.albumArtLocalPath,
                Genre = itemInfo.genre,
                TimeLength = ServiceHelper.MillisecondsToPlaytime(itemInfo.duration),
                PlayIndex = index,
                Categoryinfo = new CategoryInfo { Title = itemInfo.album, Thumbnail = itemInfo.albumArtLocalPath },
                CreatePlaylistCommand = MyPcPlaylists.Instance.CreatePlaylistFromMenuSearchCommand
            };
        }
        #endregion

        #region UnivdersalSearch response stuff

          /// <summary>
          /// Creates one MusicModel per "music" element, all sharing the root's parentid. Each
          /// takes the name and icon of the first connected device whose ID equals its device_udn.
          /// Without a current speaker or a match, the model's own Category is kept. Entries are
          /// appended without clearing.
          /// </summary>
          public override void UniversalProcessResponse(XElement root, ServiceBaseViewModel serviceBaseViewModel)
        {
            _serviceBaseViewModel = serviceBaseViewModel;
            string parentID = XmlServiceHelper.GetElementValue(root, "parentid");
            string deviceUDN = "";

            foreach (XElement t in root.Descendants("music"))
            {
                var song = new MusicModel(t, parentID, _serviceBaseViewModel);
                deviceUDN = XmlServiceHelper.GetElementValue(t, "device_udn");
                // Looked up once per entry; FindResource throws when the resource cannot be found.
                var canLib = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
                var currentSpeaker = canLib.CurrentSpeaker as BaseSpeakerViewModel;
                if (currentSpeaker != null)
                    for (int i = 0; i < currentSpeaker.Sources.Connecteddevices.Count(); i++)
                    {
                        if (currentSpeaker.Sources.Connecteddevices[i].ID.Equals(deviceUDN))
                        {
                            song.Category = currentSpeaker.Sources.Connecteddevices[i].Name;
                            song.GroupIcon = currentSpeaker.Sources.Connecteddevices[i].ServiceIcon;
                            break;
                        }
                    }
                _listItems.Add(song);
            }
        }

        /// <summary>
        /// Fetches every PC song and keeps those whose title contains searchString in lower case.
        /// index advances only for kept songs, so the matches are numbered from 0 in order. For
        /// example, "Hello", "Blue" and "Yellow" searched for "ello" give Hello 0 and Yellow 1.
        /// searchString must be non-null.
        /// </summary>
        public override void ProcessMyPcResponse(string searchString, ServiceBaseViewModel serviceBaseViewModel)
        {
            _serviceBaseViewModel = serviceBaseViewModel;
            LMC_Info lmc = DmsServerController.Instance.LMC_GetSongs(0, int.MaxValue);
            if (lmc != null)
            {
                int index = 0;
                foreach (LMC_ObjectInfo o in lmc.lmcList)
                {
                    if (o.type == (int)PcBrowseItemType.MUSIC)
                    {
                        var song = ParseMusicObject((LMC_ItemInfo)o.@object, index);
                        string searchstring = searchString.ToLower();
                        if (song.Title.ToLower().Contains(searchstring))
                        {
                            // Replaces the album-based category from ParseMusicObject with a
                            // single "Songs" heading.
                            song.Categoryinfo = new CategoryInfo { Title = "Songs" };
                            song.Category = Common.Title_MyPC;
                            song.GroupIcon = "/Resources/Images/icon_source_pc.png";
                            _listItems.Add(song);
                            index++;
                        }
                    }
                }
            }
            // PC song results are shown as a grouped sub-level list.
            IsNotRoot = true;
            UseGroups = true;
        }

        /// <summary>
        /// Maps an XML item to a list item by data type. Only tracks receive the provider name and
        /// icon. The other types use their default category, and unknown types fall back to
        /// DefaultListItem.
        /// </summary>
        protected override void addItem(XElement item, int itemType)
        {
            switch (itemType)
            {
                case (int)GblsearchDataType.GBLSEARCH_MENULIST:
                    _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
                    break;
                case (int)GblsearchDataType.GBLSEARCH_MUSICLIST:
                    var gblSrchTrackListItem = new GblSearchTrackListItem(item, SetPlaySelectCommand);
                    gblSrchTrackListItem.Category = strcpname;
                    gblSrchTrackListItem.GroupIcon = CpIcon(strcpname);
                    _listItems.Add(gblSrchTrackListItem);
                    break;
                case (int)GblsearchDataType.GBLSEARCH_STATIONLIST:
                    _listItems.Add(new GblSearchRadioListItem(item, SetPlaySelectCommand));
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
        
        #endregion

    }
}
