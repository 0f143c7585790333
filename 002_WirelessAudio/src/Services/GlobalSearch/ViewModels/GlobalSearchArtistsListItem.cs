/*
 * Builds the Artists tab of a global search and fills one shared item list from three kinds of
 * source. Content-provider services and nearby devices are queried with XML command strings sent
 * through the service. The local PC library is read directly through the DMS server controller.
 * Provider replies arrive in ProcessListResponse and device replies in UniversalProcessResponse,
 * and both append to the list. Choosing a PC artist or a device artist runs a drill-down command
 * that can replace the list with that artist's songs or one music entry, and sets IsNotRoot.
 * _serviceBaseViewModel is stored by the response handlers, and the PC parse methods and
 * drill-downs pass it into every item they create.
 */
using MusicModel = WirelessAudio.Services.GlobalSearch.Models.MusicModel;
using BaseListItem = WirelessAudio.Services._ServiceBase.ListItemsModels.BaseListItem;
using CategoryInfo = WirelessAudio.Services.MyPC.Models.CategoryInfo;
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using DMSLibWrapper;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Devices;
using WirelessAudio.DMS.Controller;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services._ChiefViewModels;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services.Devices;
using WirelessAudio.Services.GlobalSearch.Models;
using WirelessAudio.Services.GlobalSearch.ViewModels;
using WirelessAudio.Services.MyPC.ViewModels;
using WirelessAudio.ViewModels;

#endregion

namespace WirelessAudio.Services.GlobalSearch.ViewModels
{
    internal class GlobalSearchArtistsListItem : GlobalSearchBaseMenuItem
    {
        /// <summary>
        /// Assigned from the argument of UniversalProcessResponse or ProcessMyPcResponse and handed
        /// to each MyPc list item and music model built here. It stays null until one of those
        /// handlers has run.
        /// </summary>
        protected ServiceBaseViewModel _serviceBaseViewModel;
        /// <summary>
        /// Content-provider name read from the "cpname" element of each provider list response.
        /// addItem uses it as the group Category and to choose the group icon.
        /// </summary>
        private string strcpname;
        private ICommand _getUpperRadioListCommand;
        private bool _hasTracks;
        private bool _isPlayList;
        private ICommand _getArtistSongsCommand;
        private ArtistMusicModel _currArtistItem;
        /// <summary>
        /// Taken from the "parentid" element of the latest universal response. It is exposed
        /// through ParentID and passed to each ArtistMusicModel.
        /// </summary>
        private string _parentID;
        private ICommand _getArtistSongsDevice;
        /// <summary>
        /// ObjectID of the PC artist last drilled into. It is the id passed to
        /// LMC_GetContentsOfArtist.
        /// </summary>
        protected string _currentParentId = string.Empty;

        #region Contructors

        /// <summary>
        /// Starts at the root level and labels the tab with the shared artist string resource.
        /// </summary>
        public GlobalSearchArtistsListItem(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
            IsNotRoot = false;
            TabName = Common.COM_SID_ARTIST;
        }

        #endregion

        /// <summary>
        /// Gets the command to get upper list response.
        /// </summary>
        /// <value>
        /// The get upper radio list command.
        /// </value>
        public override ICommand GetUpperRadioListCommand
        {
            get
            {
                // The RelayCommand is created on first access and then cached, so every binding
                // runs the same instance. Its parameter is ignored.
                return _getUpperRadioListCommand ?? (_getUpperRadioListCommand = new RelayCommand(p =>
                {
                    _service.IsBusy = true;
                    // Cleared first so that results from every source of the new search accumulate
                    // in an empty list.
                    _listItems.Clear();
                    // The owning service is expected to be a GlobalSearchViewModel. Its
                    // cpServices, nearbyDevices and myPC lists decide which of the three searches
                    // run; an empty list skips its search.
                    var gblSearchVM = _service as GlobalSearchViewModel;
                    if (gblSearchVM.cpServices.Count > 0)
                    {
                        _service.SendRequest(GetCPQueryString(gblSearchVM.cpServices), ActionPriority.Normal, true);
                    }
                    if (gblSearchVM.nearbyDevices.Count > 0)
                    {
                        _service.SendRequest(GetNerbyDevicesQueryString(gblSearchVM.nearbyDevices),
                            ActionPriority.Normal, true);
                    }
                    if (gblSearchVM.myPC.Count > 0)
                    {
                        // The PC search runs here on the calling thread with SearchStringBase. The
                        // field passed in is whatever view model an earlier response stored.
                        ProcessMyPcResponse(SearchStringBase, _serviceBaseViewModel);
                    }
                    // The fresh result list is the top level, so the view returns to root.
                    IsNotRoot = false;
                }));
            }
        }

        /// <summary>
        /// Builds a "CPM" GlobalSearch command: a string array of provider names, then the escaped
        /// query, start index 0, count 30, type "artist" and a timestamp. For example, with
        /// services "A", "All" and "B" and the query "rock &amp; roll", the result holds
        /// &lt;item&gt;A&lt;/item&gt;&lt;item&gt;B&lt;/item&gt; and val="rock &amp;amp; roll".
        /// </summary>
        private string GetCPQueryString(List<IServiceBase> cpServices)
        {
            var cmdString = new StringBuilder();
            cmdString.Append("CPM?cmd=<name>GlobalSearch</name><p type=\"str_arr\" name=\"cpnames\">");
            foreach (var cpService in cpServices)
            {
                // The pseudo-service named "All" is left out of the provider array.
                if (cpService.ServiceName != ("All"))
                {
                    cmdString.Append(string.Format("<item>{0}</item>", cpService.ServiceName));
                }
            }
            // SecurityElement.Escape turns <, >, &, " and ' into XML entities, so the user's text
            // stays inside the val attribute.
            cmdString.Append(string.Format("</p><p type=\"str\" name=\"query\" val=\"{0}\"/>", SecurityElement.Escape(SearchStringBase)));
            cmdString.Append(string.Format("<p type=\"dec\" name=\"startindex\" val=\"{0}\"/>", 0));
            // Requests the first page of up to 30 results, starting at index 0.
            cmdString.Append(string.Format("<p type=\"dec\" name=\"listcount\" val=\"{0}\"/>", 30));
            cmdString.Append(string.Format("<p type=\"str\" name=\"type\" val=\"{0}\"/>", "artist"));
            // Environment.TickCount is the milliseconds since system start. It gives each request
            // a timestamp that differs from the previous one.
            cmdString.Append(string.Format("<p type=\"str\" name=\"timestamp\" val=\"{0}\"/>", Environment.TickCount));
            return cmdString.ToString();
        }

        /// <summary>
        /// Builds a "UIC" SearchUniversalQuery command: the device count, one device_udn parameter
        /// per device, then filter, category "artist", the escaped query, start 0, count 30 and a
        /// timestamp. For example, two devices produce devicecount val="2" followed by two
        /// device_udn parameters.
        /// </summary>
        private string GetNerbyDevicesQueryString(List<IServiceBase> nearByDevices)
        {
            var cmdString = new StringBuilder();
            cmdString.Append("UIC?cmd=<name>SearchUniversalQuery</name>");
            cmdString.Append(string.Format("<p type=\"dec\" name=\"devicecount\" val=\"{0}\"/>", nearByDevices.Count));
            foreach (var service in nearByDevices)
            {
                // Every entry is required to be a DevicesSourceViewModel. For any other type the
                // as cast yields null, and reading Model then throws.
                cmdString.Append(
                    string.Format("<p type=\"str\" name=\"device_udn\" val=\"{0}\"/>",
                        (service as DevicesSourceViewModel).Model.ID));
            }
            cmdString.Append(string.Format("<p type=\"str\" name=\"filter\" val=\"{0}\"/>", FILTER));
            cmdString.Append(string.Format("<p type=\"str\" name=\"category\" val=\"{0}\"/>", "artist"));
            cmdString.Append(string.Format("<p type=\"str\" name=\"query\" val=\"{0}\"/>", SecurityElement.Escape(SearchStringBase)));
            cmdString.Append(string.Format("<p type=\"dec\" name=\"liststartindex\" val=\"{0}\"/>", 0));
            cmdString.Append(string.Format("<p type=\"dec\" name=\"listcount\" val=\"{0}\"/>", 30));
            cmdString.Append(string.Format("<p type=\"str\" name=\"timestamp\" val=\"{0}\"/>", Environment.TickCount));
            return cmdString.ToString();
        }

        /// <summary>
        /// Sent as the filter parameter of the device query.
        /// </summary>
        private string FILTER = "folder";

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value does not
        /// change.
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

        #region Music response stuff

        /// <summary>
        /// Maps one DMS item to a MyPcSongListItem. The duration in milliseconds is converted to a
        /// play-time string, PlayIndex is the index passed in, and the item is grouped under its
        /// album with the album art as thumbnail.
        /// </summary>
        protected MyPcBaseMusicListItem ParseMusicObject(LMC_ItemInfo itemInfo, int index)
        {
            return new MyPcSongListItem(_serviceBaseViewModel, itemInfo.browseID, DmsHelper.DmsUid, itemInfo.parentID)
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

        /// <summary>
        /// Used to process list responses
        /// </summary>
        public override void ProcessListResponse(XElement root)
        {
            // The provider name is read before the base parse call, so any items addItem builds
            // during that call carry the current name.
            strcpname = XmlServiceHelper.GetElementValue(root, "cpname");
            base.ProcessArtistListResponse(root);
            // Grouping is decided from the second item's Category. With fewer than two items
            // UseGroups keeps its previous value.
            if (_listItems.Count > 1)
            {
                UseGroups = (_listItems[1] as BaseListItem).Category != string.Empty;
            }
            // IsPlayList is true only when the first item is a track. HasTracks is true only when
            // tracks appear but not first. For example, [artist, track] gives false and true,
            // [track, …] gives true and false, and an empty list gives false for both.
            IsPlayList = _listItems.FirstOrDefault() is GblSearchTrackListItem;
            HasTracks = !IsPlayList && _listItems.Any(i => i is GblSearchTrackListItem);
        }

        /// <summary>
        /// Album and Artist containers become list items whose Album is the container title. An
        /// artist is grouped by the first character of its title, so "Queen" is grouped under "Q",
        /// and an empty or null title gives an empty group. Any other type yields an empty
        /// placeholder item with an empty object id.
        /// </summary>
        protected MyPcBaseMusicListItem ParseContainerObject(LMC_ContainerInfo item, PcMusicItemType type)
        {
            switch (type)
            {
                case PcMusicItemType.Album:
                    return new MyPcAlbumListItem(_serviceBaseViewModel, item.browseID, DmsHelper.DmsUid)
                    {
                        Title = item.title,
                        Artist = item.artist,
                        Album = item.title,
                        Thumbnail = item.albumArtUri
                    };
                case PcMusicItemType.Artist:
                    return new MyPcArtistListItem(_serviceBaseViewModel, item.browseID, DmsHelper.DmsUid)
                    {
                        Title = item.title,
                        Artist = item.artist,
                        Album = item.title,
                        Thumbnail = item.albumArtUri,
                        Categoryinfo = new CategoryInfo { Title = string.IsNullOrEmpty(item.title) ? string.Empty : item.title[0].ToString() }
                    };
                default:
                    return new MyPcBaseMusicListItem(_serviceBaseViewModel, "", DmsHelper.DmsUid);
            }
        }

        /// <summary>Gets the command for drilling down on an artist in a GblSearchViewModel</summary>
        public ICommand GetArtistSongsCommand
        {
            get
            {
                return _getArtistSongsCommand ??
                       (_getArtistSongsCommand = new RelayCommand(e => { ArtistCommandExecute(e); }));
            }
        }
        /// <summary>
        /// A non-null parameter replaces CurrItem; it becomes null if the parameter is not a
        /// MyPcBaseMusicListItem. A null parameter re-runs the drill-down for the previous
        /// CurrItem. The list is cleared and refilled only when the DMS call returns data.
        /// </summary>
        private void ArtistCommandExecute(object parameter)
        {

            if (parameter != null)
            {
                var p = parameter as BaseListItem;
                CurrItem = p as MyPcBaseMusicListItem;
            }
            if (CurrItem != null)
            {
                _currentParentId = CurrItem.ObjectID;
                CurrentParentObject = CurrItem.Title;
                // A count of int.MaxValue asks for all of the artist's contents in one call.
                LMC_Info lmc = DmsServerController.Instance.LMC_GetContentsOfArtist(_currentParentId, 0, int.MaxValue);
                if (lmc != null)
                {
                    ListItems.Clear();
                    int index = 0;
                    foreach (LMC_ObjectInfo o in lmc.lmcList)
                    {
                        // Non-music entries are skipped and do not advance index, so PlayIndex
                        // counts only the songs that are added. For example, [music, container,
                        // music] gives indexes 0 and 1.
                        if (o.type == (int)PcBrowseItemType.MUSIC)
                        {
                            var itemInfo = (LMC_ItemInfo)o.@object;
                            var song = ParseMusicObject(itemInfo, index) as MyPcSongListItem;
                            if (song != null)
                            {
                                song.Categoryinfo = new CategoryInfo { Title = song.Album, Thumbnail = song.Thumbnail };
                                // Groups the artist's songs under the My PC header with the PC
                                // source icon.
                                song.Category = Common.Title_MyPC;
                                song.GroupIcon = "/Resources/Images/icon_source_pc.png";
                                _listItems.Add(song);
                                index++;
                            }
                        }
                    }
                }
            }
            // Set even when nothing was loaded, so the view moves to the sub-level in every case.
            IsNotRoot = true;
            UseGroups = true;
        }

        #endregion

        #region Universal Response stuff

        /// <summary>
        /// Creates one ArtistMusicModel per "music" element, each with the device drill-down as its
        /// play command. Items are appended without clearing, so replies from several devices
        /// accumulate in the list.
        /// </summary>
        public override void UniversalProcessResponse(XElement root, ServiceBaseViewModel serviceBaseViewModel)
        {
            _serviceBaseViewModel = serviceBaseViewModel;
            _parentID = XmlServiceHelper.GetElementValue(root, "parentid");
            string deviceUDN = "";
            ArtistMusicModel song;
            foreach (XElement t in root.Descendants("music"))
            {
                song = new ArtistMusicModel(t, ParentID, _serviceBaseViewModel);
                song.NewPlayCommand = GetArtistSongsDevice;
                deviceUDN = XmlServiceHelper.GetElementValue(t, "device_udn");
                // Looked up once per entry. FindResource throws if the "SpeakerLocator" resource
                // cannot be found.
                var canLib = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
                var currentSpeaker = canLib.CurrentSpeaker as BaseSpeakerViewModel;
                // The entry takes its group name and icon from the first connected device of the
                // current speaker whose ID equals its device_udn. With no match, or no current
                // speaker, the model's own Category is kept.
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

        /// <summary>Gets the command for drilling down on an artist from a device.</summary>
        public ICommand GetArtistSongsDevice
        {
            get
            {
                return _getArtistSongsDevice ??
                       (_getArtistSongsDevice = new RelayCommand(e => { ArtistDeviceCommandExecute(e); }));
            }
        }
        /// <summary>
        /// A non-null parameter becomes CurrArtistItem and clears the list. A single MusicModel is
        /// then rebuilt from that artist's stored XML and parent id, with the Category "device". A
        /// null parameter appends the entry for the previous artist without clearing.
        /// </summary>
        private void ArtistDeviceCommandExecute(object e)
        {

            if (e != null)
            {
                CurrArtistItem = e as ArtistMusicModel;
                _listItems.Clear();
            }
            if (CurrArtistItem != null)
            {
                var m = new MusicModel(CurrArtistItem._xml_MusicModelObj, CurrArtistItem.ParentID, _serviceBaseViewModel);
                m.Category = "device";
                _listItems.Add(m);
            }
            IsNotRoot = true;
            UseGroups = true;
        }

        /// <summary>
        /// Fetches every PC artist and keeps the containers whose title contains searchString,
        /// comparing both in lower case; for example, "BEA" matches "The Beatles". Each match gets
        /// the PC drill-down command and is grouped under My PC. The list is not cleared here, and
        /// searchString must be non-null.
        /// </summary>
        public override void ProcessMyPcResponse(string searchString, ServiceBaseViewModel serviceBaseViewModel)
        {
            _serviceBaseViewModel = serviceBaseViewModel;
            LMC_Info lmc = DmsServerController.Instance.LMC_GetArtistList(0, int.MaxValue);
            if (lmc != null)
            {
                foreach (LMC_ObjectInfo o in lmc.lmcList)
                {
                    if (o.type == (int)PcBrowseItemType.CONTAINER)
                    {
                        MyPcBaseMusicListItem musicItem = ParseContainerObject(
                            (LMC_ContainerInfo)o.@object, 
                            PcMusicItemType.Artist);
                        string searchstring = searchString.ToLower();
                        if (musicItem.Title.ToLower().Contains(searchstring))
                        {
                            musicItem.NewPlayCommand = GetArtistSongsCommand;
                            musicItem.Categoryinfo = new CategoryInfo { Title = "Artists" };
                            musicItem.Category = Common.Title_MyPC;
                            musicItem.GroupIcon = "/Resources/Images/icon_source_pc.png";
                            _listItems.Add(musicItem);
                        }
                    }
                }
            }
            // PC artist results form a top-level grouped list.
            IsNotRoot = false;
            UseGroups = true;
        }

        /// <summary>
        /// Turns one XML item into a list item by its data type. Tracks, artists and albums are
        /// tagged with the provider name and icon. Tracks and albums set IsNotRoot to true and
        /// artists set it to false, so the last such item added decides the level. Menus, stations
        /// and unknown types use the default item classes.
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
                    IsNotRoot = true;
                    gblSrchTrackListItem.Category = strcpname;
                    gblSrchTrackListItem.Category = strcpname;
                    gblSrchTrackListItem.GroupIcon = CpIcon(strcpname);
                    _listItems.Add(gblSrchTrackListItem);
                    break;
                case (int)GblsearchDataType.GBLSEARCH_STATIONLIST:
                    _listItems.Add(new GblSearchRadioListItem(item, SetPlaySelectCommand));
                    break;
                case (int)GblsearchDataType.GBLSEARCH_ARTISTLIST:
                    var gblArtList = new GblSearchArtistListItem(item, GetSelectRadioListCommand);
                    IsNotRoot = false;
                    gblArtList.Category = strcpname;
                    gblArtList.GroupIcon = CpIcon(strcpname);
                    _listItems.Add(gblArtList);
                    break;
                case (int)GblsearchDataType.GBLSEARCH_ALBUMLIST:
                    var gblSAlbList = new GblSrchAlbumListItem(item, GetSelectRadioListCommand);
                    IsNotRoot = true;
                    gblSAlbList.Category = strcpname;
                    gblSAlbList.GroupIcon = CpIcon(strcpname);
                    _listItems.Add(gblSAlbList);
                    break;
                default:
                    _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
                    break;
            }
        }

        /// <summary>
        /// The device artist most recently chosen. ArtistDeviceCommandExecute reuses it when it
        /// runs with a null parameter.
        /// </summary>
        public ArtistMusicModel CurrArtistItem
        {
            get
            {
                return _currArtistItem;
            }
            set
            {
                _currArtistItem = value;
                OnPropertyChanged("CurrArtistItem");
            }
        }
        public string ParentID { get { return _parentID; } }

        #endregion
    }
}
