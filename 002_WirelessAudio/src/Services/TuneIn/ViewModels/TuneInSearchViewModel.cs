/*
 * Drives radio station search: setting SearchString restarts a one-second timer. When the timer
 * elapses, the current list is cleared on the UI thread and a search request is sent through the
 * service. Responses come back through ProcessListResponce, which either replaces the list or
 * appends a further page, building folder and station entries from the menu items. Folders are
 * wired to GetSelectRadioListCommand and stations to PlayCommand, while GetCurrentListCommand asks
 * for the next page from ItemsLoaded with a shared loading placeholder at the end of the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services.TuneIn.Models;

namespace WirelessAudio.Services.TuneIn.ViewModels
{
    /// <summary>
    /// Represents radio stations search functionality.
    /// </summary>
    public class TuneInSearchViewModel : TuneInBaseMenuItem
    {
        #region Constant Feilds

        /// <summary>
        /// Values of a menu item's "type" attribute that AddItem turns into folders and stations;
        /// items with any other type are skipped.
        /// </summary>
        private const string FolderMenuItemType = "0";
        private const string RadioStationMenuItemType = "2";
        #endregion

        #region Feilds

        /// <summary>
        /// Timer which delayed start search after text inserting in search box.
        /// </summary>
        private Timer _timer = new Timer(1000);

        private readonly IServiceBase _service;
        /// <summary>
        /// A single placeholder instance; it is found and removed by reference, so it must stay the
        /// same object.
        /// </summary>
        private readonly LoadingRadioStation _loadingRadioStation;
        private ICommand _playCommand;
        private string _searchString = string.Empty;
        #endregion

        #region Constructors

        public TuneInSearchViewModel(IServiceBase service, string displayNmae)
            : base(displayNmae)
        {

            _service = service;
            _loadingRadioStation = new LoadingRadioStation();
            _timer.Elapsed += OnStartSearch;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets search string.
        /// </summary>
        public string SearchString
        {
            get
            {
                return _searchString;
            }
            // Disabling and re-enabling the timer restarts its countdown, so typing "j", "ja",
            // "jaz" less than a second apart sends one search, a second after the last change. An
            // empty string leaves the timer alone, but a countdown already running still fires,
            // and OnStartSearch then only clears the list and IsBusy.
            set
            {
                _searchString = value;
                if (_searchString != string.Empty)
                {
                    _timer.Enabled = false;
                    _service.IsBusy = true;
                    _timer.Enabled = true;
                }

                OnPropertyChanged("SearchString");
            }
        }

        /// <summary>
        /// Gets radio station play command.
        /// </summary>
        public ICommand PlayCommand
        {
            get
            {
                return _playCommand ?? (_playCommand = new RelayCommand(ExecutePlayCommand));
            }
        }

        /// <summary>
        /// Gets command which retrieves tune in list.
        /// </summary>
        public ICommand GetCurrentListCommand
        {
            get
            {
                return _getCurrentListCommand ?? (_getCurrentListCommand = new RelayCommand(GetCurrentList));
            }
        }

        /// <summary>
        /// Gets command which retrieves response of selected radio station.
        /// </summary>
        public ICommand GetSelectRadioListCommand
        {
            get
            {
                return _getSelectRadioListCommand ?? (_getSelectRadioListCommand = new STARelayCommand(ExecuteGetSelectRadioList));
            }
        }

        /// <summary>
        /// Gets command get upper radio station list.
        /// </summary>
        public ICommand GetUpperRadioListCommand
        {
            get
            {
                return _getUpperRadioListCommand ?? (_getUpperRadioListCommand = new RelayCommand(ExecuteGetUpperRadioListCommand));
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This function is called when radio stations selection is displayed.
        /// </summary>
        /// <param name="isActive">True if display, false if hidden.</param>
        public override void Activate(bool isActive)
        {
            // The list is cleared on both showing and hiding, before the base class runs.
            ClearRadioStationsList();
            base.Activate(isActive);
        }

        /// <summary>
        /// Null responses, and any whose response result is not "ok", are dropped without touching
        /// the list.
        /// </summary>
        public override void ProcessListResponce(XElement root)
        {
            if (root == null || IsPositiveResponse(root) == false)
            {
                return;
            }

            IEnumerable<XElement> itemNodes = root.Descendants("menuitem");

            // The placeholder added by GetCurrentList is taken out before new items are added, so
            // it does not stay between the old and new items.
            if (_radioStations.Contains(_loadingRadioStation))
            {
                _radioStations.Remove(_loadingRadioStation);
            }

            string category = XmlServiceHelper.GetElementValue(root, "category");
            int startIndex = XmlServiceHelper.GetIntValue(root, "startindex");
            // A new category or a start index of 0 means a fresh list; otherwise the items are a
            // further page and are appended. For example, a first page with startindex 0 and
            // listcount 20 leaves ItemsLoaded at 20. The next request then starts at 20, and its
            // response in the same category appends and raises ItemsLoaded to 40.
            if (CategoryHeader != category || startIndex == 0)
            {
                ClearRadioStationsList();
            }

            CategoryHeader = category;
            IsRoot = XmlServiceHelper.GetElementAttrValue(root, "category", "isroot") == "1";
            TotalListCount = XmlServiceHelper.GetIntValue(root, "totallistcount");
            ItemsLoaded += XmlServiceHelper.GetIntValue(root, "listcount");

            foreach (var item in itemNodes)
            {
                var itemType = XmlServiceHelper.GetElementAttrValue(item, "type");
                AddItem(item, itemType);
            }
        }
        #endregion

        #region Private And Protected Methods
        /// <summary>
        /// Clears radio station children list.
        /// </summary>
        private void ClearRadioStationsList()
        {
            _radioStations.Clear();
            ItemsLoaded = 0;
        }

        /// <summary>
        /// Add new item to list by xml element and type
        /// </summary>
        /// <param name="radioStationItem">xml element</param>
        /// <param name="itemType">type</param>
        private void AddItem(XElement radioStationItem, string itemType)
        {
            // Each added item takes the current search string as its Highlight.
            switch (itemType)
            {
                //folder type
                case FolderMenuItemType:

                    FolderTuneInItem folder = new FolderTuneInItem(radioStationItem, GetSelectRadioListCommand);
                    folder.Highlight = _searchString;
                    _radioStations.Add(folder);
                    break;

                //radio station type
                case RadioStationMenuItemType:

                    RadioStation radioStation = new RadioStation(radioStationItem, PlayCommand);
                    radioStation.Highlight = _searchString;
                    _radioStations.Add(radioStation);
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Determines whether response is positive
        /// </summary>
        /// <param name="root">xml root element of response</param>
        /// <returns></returns>
        private bool IsPositiveResponse(XElement root)
        {
            return XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok";
        }
        #endregion

        #region Commands Executes

        private ICommand _getCurrentListCommand;

        /// <summary>
        /// Does nothing without a selected station; otherwise asks the service to play it by id.
        /// </summary>
        private void ExecutePlayCommand(object parameter)
        {
            if (SelecteRadioStation == null)
            {
                return;
            }

            _service.SendRequest(RequestsFactoryTuneIn.SetPlaySelect(SelecteRadioStation.Id), ActionPriority.Normal);
        }

        private void GetCurrentList(object parameter)
        {
            // The placeholder is added only for later pages, once the list has items, and only
            // once.
            if (_radioStations.Contains(_loadingRadioStation) == false
                && _radioStations.Count > 0)
            {
                _radioStations.Add(_loadingRadioStation);
            }
            
            _service.SendRequest(RequestsFactoryTuneIn.GetCurrentRadioList(ItemsLoaded, ItemsPerPage), ActionPriority.Normal, true);
        }

        private ICommand _getSelectRadioListCommand;

        private void ExecuteGetSelectRadioList(object parameter)
        {
            if (SelecteRadioStation == null)
            {
                return;
            }

            _service.IsBusy = true;

            // Requests the selected folder's list from the first item and marks the service busy.
            _service.SendRequest(RequestsFactoryTuneIn.GetSelectRadioList(SelecteRadioStation.Id, 0, ItemsPerPage), ActionPriority.Normal);
        }

        private ICommand _getUpperRadioListCommand;

        /// <summary>
        /// Requests the upper list from index 0 and marks the service busy.
        /// </summary>
        private void ExecuteGetUpperRadioListCommand(object parameter)
        {
            _service.IsBusy = true;

            _service.SendRequest(RequestsFactoryTuneIn.GetUpperRadioList(0, ItemsPerPage), ActionPriority.Normal, true);
        }

        /// <summary>
        /// Runs on a thread-pool thread, since System.Timers.Timer raises Elapsed there, so the
        /// list is cleared through STASyncInvoke and finished before the request goes out.
        /// Disabling the timer first makes each countdown fire once instead of repeating every
        /// second.
        /// </summary>
        private void OnStartSearch(object sender, ElapsedEventArgs e)
        {
            _timer.Enabled = false;

            DispatcherWrapper.STASyncInvoke(new Action(() => ClearRadioStationsList()));

            // A whitespace-only or null string sends nothing and clears the IsBusy flag the setter
            // raised.
            if (string.IsNullOrWhiteSpace(_searchString) == false)
            {
                _service.SendRequest(RequestsFactoryTuneIn.SearchQuery(_searchString, 0, ItemsPerPage), ActionPriority.Normal, true);
            }
            else
            {
                _service.IsBusy = false;
            }
        }

        #endregion


    }
}
