/*
 * View model for the iHeartRadio Discover menu entry. addItem turns each list element from a
 * response into an item model chosen by its type code. ProcessListResponce then derives the
 * grouping, playlist and track flags from the resulting list. The checkbox commands keep the
 * selection of track items and the all-selected flag in step, and the create-new-station command
 * sends a search query built from the bound search text.
 */
using System.Linq;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.Helpers;
using WirelessAudio.Resources;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using System.Windows.Input;
using WirelessAudio.Services._ServiceBase.MenuItems;
using WirelessAudio.Services._ChiefViewModels;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using System;

namespace WirelessAudio.Services.iHeartRadio.ViewModels
{
    public class DiscoverViewModel : BaseMenuItem
    {
        iHeartRadioSourceViewModel _iHRVM;

        public DiscoverViewModel(IServiceBase service, int id, string name, iHeartRadioSourceViewModel iHRVM)
            : base(service, id, name)
        {
            this._iHRVM = iHRVM;
        }

        private bool _hasTracks = false;
        public bool HasTracks
        {
            get { return _hasTracks; }
            set
            {
                _hasTracks = value;
                OnPropertyChanged("HasTracks");
            }
        }

        /// <summary>
        /// Header text taken from a type 6 element whose first attribute is not cat; see addItem.
        /// </summary>
        private string _perfectFor = string.Empty;
        private bool _isPlayList = false;
        public bool IsPlayList
        {
            get { return _isPlayList; }
            set
            {
                _isPlayList = value;
                OnPropertyChanged("IsPlayList");
            }
        }

        private bool _isPrefectFor = false;
        public bool IsPrefectFor
        {
            get { return _isPrefectFor; }
            set
            {
                _isPrefectFor = value;
                OnPropertyChanged("IsPrefectFor");
            }
        }

        public string PerfectFor
        {
            get { return _perfectFor; }
            set
            {
                _perfectFor = value;
                OnPropertyChanged("PerfectFor");
            }
        }

        public override void ProcessListResponce(XElement root)
        {
            base.ProcessListResponce(root);

            // Grouping is judged from the second item: UseGroups becomes true only when that item
            // is a DefaultListItem with a non-empty Category. With fewer than two items, UseGroups
            // keeps its previous value.
            if (_listItems.Count > 1)
            {
                UseGroups = _listItems[1] is DefaultListItem && ((DefaultListItem)_listItems[1]).Category != string.Empty;
            }
            // A list that starts with a track is a playlist; HasTracks marks tracks that appear
            // after other items. For [folder, track, track], IsPlayList is false and HasTracks
            // true; for [track, folder], IsPlayList is true and HasTracks false.
            IsPlayList = _listItems.FirstOrDefault() is TrackListItem;
            HasTracks = !IsPlayList && _listItems.Any(i => i is TrackListItem);
        }

        protected override void addItem(XElement item, int itemType)
        {
            // These resets run for every added element, so IsPrefectFor stays true after a
            // response only if the type 8 element is the last one added.
            IsCreateStation = false;
            IsAllSelected = false;
            // The field is set directly with a manual notification, bypassing the property setter.
            _isPrefectFor = false;
            OnPropertyChanged("IsPrefectFor");

            // Codes 0, 5, 7, 8 and any unlisted code all produce a DefaultListItem bound to
            // GetSelectRadioListCommand. Code 1 becomes a TrackListItem tied to the check
            // commands, 2 a RadioListItem, 3 an ArtistListItem and 4 an AlbumListItem.
            switch (itemType)
            {
                case 0:
                    _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
                    break;
                case 1:
                    _listItems.Add(new TrackListItem(item, this.SetPlaySelectCommand, this.CheckOneCommand, null));
                    break;
                case 2:
                    _listItems.Add(new RadioListItem(item, this.SetPlaySelectCommand, this.RightClickPlayCommand, null));
                    break;
                case 3:
                    _listItems.Add(new ArtistListItem(item, GetSelectRadioListCommand));
                    break;
                case 4:
                    {
                        // Album numbers are shown only when the current Category is listed in
                        // _albumNumeration.
                        _listItems.Add(new AlbumListItem(item, this.GetSelectRadioListCommand, null) { ShowNumber = _albumNumeration.Contains(Category) });
                        break;
                    }
                case 5:
                    _listItems.Add(new DefaultListItem(item, this.GetSelectRadioListCommand));
                    // The item is still added before the notice pop-up appears, so the list keeps
                    // the element.
                    PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Pandora_Notice, "iHeartRadio internal error"), EPopUpActions.Ok);
                    break;
                case 6:
                    {
                        // A type 6 element without a leading cat attribute supplies the PerfectFor
                        // header text and adds no list item. One with that attribute becomes a
                        // DefaultListItem with no command.
                        if (item.FirstAttribute.Name != "cat")
                        {
                            PerfectFor = XmlServiceHelper.GetElementValue(item, "title");
                        }
                        else
                        {
                            _listItems.Add(new DefaultListItem(item ,null));
                        }
                        
                        break;
                    }
                case 8:
                    _isPrefectFor = true;
                    OnPropertyChanged("IsPrefectFor");
                    _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
                    break;
                default:
                    _listItems.Add(new DefaultListItem(item, this.GetSelectRadioListCommand));
                    break;
            }
        }


        private bool _isAllSelected;
        public bool IsAllSelected
        {
            get { return _isAllSelected; }
            set
            {
                _isAllSelected = value;
                OnPropertyChanged("IsAllSelected");
            }
        }

        private RelayCommand _checkAllCommand;
        public RelayCommand CheckAllCommand
        {
            get
            {
                if (_checkAllCommand == null)
                {
                    _checkAllCommand = new RelayCommand(OnCheckAll);
                }
                return _checkAllCommand;
            }
            set
            {
                _checkAllCommand = value;
            }
        }

        private void OnCheckAll(object param)
        {
            // param must be a boxed bool from the bound check box; only TrackListItem entries
            // change, and other item types keep their selection.
            if ((bool)param == true)
            {
                var count = _listItems.Count();
                for (int i = 0; i < count; i++)
                {
                    if (_listItems[i] is TrackListItem)
                    {
                        _listItems[i].IsSelected = true;
                    }
                }
                // The notification is raised on this view model under the name IsSelected.
                OnPropertyChanged("IsSelected");
            }
            else if ((bool)param == false)
            {
                var count = _listItems.Count();
                for (int i = 0; i < count; i++)
                {
                    if (_listItems[i] is TrackListItem)
                    {
                        _listItems[i].IsSelected = false;
                    }
                }
                OnPropertyChanged("IsSelected");
            }
        }

        private RelayCommand _checkOneCommand;
        public RelayCommand CheckOneCommand
        {
            get
            {
                if (_checkOneCommand == null)
                {
                    _checkOneCommand = new RelayCommand(OnCheckOne);
                }
                return _checkOneCommand;
            }
            set
            {
                _checkOneCommand = value;
            }
        }

        private ICommand _createNewStationCommand;
        public ICommand CreateNewStationCommand
        {
            get
            {
                // Created on first read and reused afterwards.
                if (_createNewStationCommand == null)
                    _createNewStationCommand = new RelayCommand(e => CreateNewStationExecute(e));
                return _createNewStationCommand;
            }
        }

        private void OnCheckOne(object param)
        {
            // Recomputes IsAllSelected after one check changes: it is true only when every track
            // is selected, and false when any track is not. With no tracks, All returns true, so
            // IsAllSelected becomes true.
            if (_listItems.OfType<TrackListItem>().All(x => x.IsSelected))
            {
                IsAllSelected = true;
            }
            else if (_listItems.OfType<TrackListItem>().All(x => x.IsSelected == false))
            {
                IsAllSelected = false;
            }
            else if (_listItems.OfType<TrackListItem>().Any(x => x.IsSelected == false))
            {
                IsAllSelected = false;
            }
        }

        private string _searchString = string.Empty;
        public string SearchString
        {
            get { return _searchString; }
            set
            {
                _searchString = value;
                OnPropertyChanged("SearchString");
            }
        }

        private void CreateNewStationExecute(Object p)
        {
            // An empty or null search string does nothing. Otherwise the service is marked busy,
            // the static CreateNewStationExecuted(true) is called, and SearchQuery asks for the
            // first page, starting at index 0 with ItemsPerPage results, at Normal priority.
            if (!string.IsNullOrEmpty(_searchString))
            {
                _service.IsBusy = true;
                BaseMenuItem.CreateNewStationExecuted(true);
                _service.SendRequest(RequestFactoryiHeartRadio.SearchQuery(_searchString, 0, ItemsPerPage), ActionPriority.Normal, false);
            }
        }

        private ICommand _browseClearCommand;
        public ICommand BrowseClearCommand
        {
            get
            {
                if (_browseClearCommand == null)
                    _browseClearCommand = new RelayCommand(e => BrowseClearExecute());
                return _browseClearCommand;
            }
        }

        private void BrowseClearExecute()
        {
            // Assigning through the property raises SearchString, so a bound text box clears too.
            this.SearchString = string.Empty;
        }
    }
}
