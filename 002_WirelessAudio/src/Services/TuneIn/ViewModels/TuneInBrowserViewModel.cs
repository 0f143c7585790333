/*
 * Browses TuneIn menus page by page. Commands send requests through the shared IServiceBase, and
 * the XML replies come back through ProcessListResponce, which rebuilds or extends RadioStations.
 * Activate loads the main menu, while the upper, selected and current-list commands move up, open
 * the selected folder, or fetch the next page from ItemsLoaded onward. Paging depends on
 * CategoryHeader and ItemsLoaded staying in step with the replies, and a shared placeholder item
 * marks a page in flight.
 */
namespace WirelessAudio.Services.TuneIn.ViewModels
{
    using System;
    using System.Xml.Linq;
    using System.Linq;
    using System.Collections.Generic;
    using WirelessAudio.PrimitivesMVVM;
    using WirelessAudio.Services._ServiceBase;
    using WirelessAudio.Services.TuneIn.Models;
    using WirelessAudio.Services._Helpers;
    using WirelessAudio.Models.Enums;
    using WirelessAudio.Controllers.Communicators.UicCpm;
    using WirelessAudio.Controllers.Communicators;
    using System.Windows.Input;

    public class TuneInBrowserViewModel :
        TuneInBaseMenuItem
    {
        /// <summary>
        /// Values of a menuitem's type attribute: AddItem turns type 0 into folder items and type 2
        /// into playable station items, and skips any other value.
        /// </summary>
        private const string FolderMenuItemType = "0";
        private const string RadioStationMenuItemType = "2";

        private readonly IServiceBase _service;
        /// <summary>
        /// One placeholder instance is reused for every paging request, so Contains and Remove can
        /// find it by reference.
        /// </summary>
        private readonly LoadingRadioStation _loadingRadioStation;

        private bool _isPlaylist;
        private RelayCommand _playCommand;
        private RelayCommand _getUpperRadioListCommand;
        private STARelayCommand _getSelectRadioListCommand;
        private RelayCommand _getCurrentListCommand;
        private bool _isBusy;

        #region ctor

        public TuneInBrowserViewModel(IServiceBase service, string displayName) :
            base(displayName)
        {
            _service = service;
            _loadingRadioStation = new LoadingRadioStation();
        }

        #endregion

        /// <summary>
        /// Gets bindable property for playlist view
        /// </summary>
        public bool IsPlayList
        {
            get { return _isPlaylist; }
            set
            {
                _isPlaylist = value;
                OnPropertyChanged("IsPlayList");
            }
        }

        #region PlayCommand

        /// <summary>
        /// Gets play radio station command
        /// </summary>
        public ICommand PlayCommand
        {
            get
            {
                return _playCommand ??
                       (_playCommand = new RelayCommand(ExecutePlayCommand));
            }
        }

        private void ExecutePlayCommand(object parameter)
        {
            // A station passed as the parameter becomes the selection first. Without one, the
            // current SelecteRadioStation is played, and with neither, nothing is sent.
            if (parameter != null)
            {
                var selectedStation = parameter as IRadioStation;
                if (selectedStation != null)
                    SelecteRadioStation = selectedStation;
            }

            if (SelecteRadioStation == null)
                return;

            int id = SelecteRadioStation.Id;
            _service.SendRequest(RequestsFactoryTuneIn.SetPlaySelect(id), ActionPriority.Normal);
        }

        public override void Activate(bool isActive)
        {
            base.Activate(isActive);

            // Deactivation only records the flag. Activation requests the first page of the main
            // menu, from index 0 with ItemsPerPage items (30 by default).
            if (!isActive)
                return;

            _service.IsBusy = true;
            _service.SendRequest(RequestsFactoryTuneIn.BrowseMain(0, ItemsPerPage), ActionPriority.Normal);
        }

        #endregion

        /// <summary>
        /// Gets command for loading the upper radio list
        /// </summary>
        public ICommand GetUpperRadioListCommand
        {
            get
            {
                return _getUpperRadioListCommand ??
                       (_getUpperRadioListCommand = new RelayCommand(ExecuteGetUpperRadioListCommand));
            }
        }

        private void ExecuteGetUpperRadioListCommand(object parameter)
        {
            _service.IsBusy = true;
            IsBusy = true;
            _service.SendRequest(RequestsFactoryTuneIn.GetUpperRadioList(0, ItemsPerPage), ActionPriority.Normal);
        }

        /// <summary>
        /// Gets command for loading the selected radio list
        /// </summary>
        public ICommand GetSelectRadioListCommand
        {
            get
            {
                return _getSelectRadioListCommand ??
                       (_getSelectRadioListCommand = new STARelayCommand(ExecuteGetSelectRadioList));
            }
        }

        private void ExecuteGetSelectRadioList(object parameter)
        {
            // Opens the list under the selected item's Id from index 0. Folder items bind this
            // command as their select action, and nothing is sent when nothing is selected.
            if (SelecteRadioStation == null)
                return;

            _service.IsBusy = true;
            IsBusy = true;
            _service.SendRequest(RequestsFactoryTuneIn.GetSelectRadioList(SelecteRadioStation.Id, 0, ItemsPerPage),
                ActionPriority.Normal);
        }
        /// <summary>
        /// When set from outside, station items use this instead of PlayCommand.
        /// </summary>
        public ICommand SelectRadioCommand { get; set; }

        /// <summary>
        /// Gets or set paging command
        /// </summary>
        public ICommand GetCurrentListCommand
        {
            get
            {
                return _getCurrentListCommand ??
                       (_getCurrentListCommand = new RelayCommand(GetCurrentList));
            }
        }

        private void GetCurrentList(object parameter)
        {
            // The placeholder is added only once. The request then starts at the count already
            // loaded: with 60 loaded and 30 per page it asks for items 60 onward.
            if (!_radioStations.Contains(_loadingRadioStation))
                _radioStations.Add(_loadingRadioStation);

            _service.SendRequest(RequestsFactoryTuneIn.GetCurrentRadioList(ItemsLoaded, ItemsPerPage),
                ActionPriority.Normal, true);
        }

        public override void ProcessListResponce(XElement root)
        {
            // The busy flag is cleared even for a null or "ng" reply. That reply returns early and
            // leaves the list, and any placeholder, as it was.
            IsBusy = false;
            if (root == null ||
                XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ng")
            {
                return;
            }

            if (_radioStations.Contains(_loadingRadioStation))
                _radioStations.Remove(_loadingRadioStation);

            IEnumerable<XElement> menuitems = root.Descendants("menuitem");

            string category = XmlServiceHelper.GetElementValue(root, "category");

            // A different category means a new list, so the rows and ItemsLoaded start over. The
            // same category is treated as a further page of the current list.
            if (CategoryHeader != category)
            {
                ClearRadioStationsList();
            }
            else
            {
                var startIndex = XmlServiceHelper.GetIntValue(root, "startindex");
                // Pages that start too early are dropped: with ItemsLoaded 60, startindex 30 is
                // ignored, while 59 or 60 is appended. Re-requesting index 0 of the category on
                // screen therefore changes nothing once two or more items are loaded.
                if (startIndex < ItemsLoaded - 1 )
                    return;
            }

            CategoryHeader = category;
            IsRoot = XmlServiceHelper.GetElementAttrValue(root, "category", "isroot") == "1";

            TotalListCount = XmlServiceHelper.GetIntValue(root, "totallistcount");
            // Adds each accepted reply's listcount to ItemsLoaded; GetCurrentList uses that total
            // as the next start index.
            ItemsLoaded = ItemsLoaded + XmlServiceHelper.GetIntValue(root, "listcount");

            foreach (XElement el in menuitems)
            {
                string type = XmlServiceHelper.GetElementAttrValue(el, "type");
                AddItem(el, type);
            }

            // The playlist view is shown when at least one playable station is in the list, not
            // just folders.
            IsPlayList = _radioStations.Any(s => s is RadioStation);
        }

        private void AddItem(XElement radioStationItem, string itemType)
        {
            switch (itemType)
            {
                case FolderMenuItemType:
                    _radioStations.Add(new FolderTuneInItem(radioStationItem, GetSelectRadioListCommand));
                    break;
                case RadioStationMenuItemType:
                    // The lambda chooses SelectRadioCommand or PlayCommand each time it runs, so a
                    // SelectRadioCommand set after loading still takes effect. The clicked
                    // parameter is passed through.
                    _radioStations.Add(new RadioStation(radioStationItem, new RelayCommand(p => (SelectRadioCommand != null ? SelectRadioCommand : PlayCommand).Execute(p))));
                    break;
                default:
                    return;
            }
        }

        private void ClearRadioStationsList()
        {
            _radioStations.Clear();
            // Resetting the count keeps the next page offset consistent with the emptied list.
            ItemsLoaded = 0;
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
    }
}
