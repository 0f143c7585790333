/*
 * Keeps the source list for one connected speaker and turns user picks into source-switch
 * requests. The constructor builds a fixed set of shared SourceInfo entries, picks the starting
 * list from the model name, subscribes to the communicator's AV-source and ACM notices, and queues
 * the first queries. Notices about discovered players and TVs add or remove entries, and each
 * change reruns UpdateSources, which points _currentSourceList at the collection for the current
 * GroupType before raising a change for SourseInfoList. GetSourceSpeakerInfo, fed by the owner
 * with function responses, updates the connection state and raises OnSourceChangedEvent. SetOSVM
 * must be called first because most paths use the two view models it stores.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.Linq;
using CefSharp;
using System.Windows.Controls;
using System.Windows.Input;
using IoC;
using WirelessAudio.Models.Enums;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Models;
using WirelessAudio.Helpers;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Services;
using WirelessAudio.Services._ChiefViewModels;
using WirelessAudio.Logging;
using System.Windows.Controls.Primitives;
using WirelessAudio.Devices;
using WirelessAudio.Views.SourceWindow;
using WirelessAudio.Helpers.DispatcherWrapper;

namespace WirelessAudio.ViewModels
{
    public class SourceSpeakerViewModel : ServiceBaseViewModel
    {
        #region Select/Dispatch events

        #region - Fields -
        /// <summary>
        /// Used for every outgoing request and for the response events this class subscribes to; it
        /// is also read for ModelName and TizenSpeakerFeatureModel while the lists are built.
        /// </summary>
        private readonly ISpeakerCommunicator _communicator;
        /// <summary>
        /// Resolved from the DI container in the constructor; it maps a ConnectionType to the
        /// SpeakerSourceInfoModel shown for the active source.
        /// </summary>
        private readonly ISpeakerSourceInfoProvider _speakerSourceInfoProvider;
        /// <summary>
        /// Holds the one SourceInfo instance per built-in input under fixed string keys. Every
        /// other collection holds these same instances, so setting DeviceConnected on an entry here
        /// changes it in every list that contains it.
        /// </summary>
        private Dictionary<string, SourceInfo> _allSources;
        /// <summary>
        /// The source type the user last picked, or that was set from outside.
        /// OnSelectSpkSourceCommand compares a new pick against it to decide whether a request must
        /// be sent again.
        /// </summary>
        private ConnectionType _tempConnectionType;
        /// <summary>
        /// Set by ExecuteSetSourceCommand and by a non-null SelectedSourceItem, and never cleared
        /// back to null, so it keeps the last real pick.
        /// </summary>
        private SourceInfo _curSource;
        /// <summary>
        /// The last response whose method was ConnectionStatus. OnSelectSpkSourceCommand replays it
        /// through OnSourceChangedEvent when a source that is already connected is picked again.
        /// </summary>
        private XElement _parameter;
        /// <summary>
        /// Static, so every instance shares it. It counts device and subdevice responses, and after
        /// the second one GetSourceSpeakerInfo resets it to 0 and clears bIsDevice.
        /// </summary>
        private static int iDeviceCounter = 0;
        public delegate bool GroupState();
        /// <summary>
        /// ExecuteSetSourceCommand calls this delegate without a null check when a TV or player
        /// source is picked, so it must be assigned before that command can run.
        /// </summary>
        public GroupState GroupStates { get; set; }
        public delegate void OnSourceChangedEventHandler(XElement data, ConnectionType type);
        #endregion

        /// <summary>
        /// Starts with an empty delegate, so the class can raise the event with no null check even
        /// when nothing is subscribed.
        /// </summary>
        public event OnSourceChangedEventHandler OnSourceChangedEvent = delegate { };

        #region - Methods -

        /// <summary>
        /// Returns the shared WIFI entry from _allSources, the same instance that appears in the
        /// lists built from it.
        /// </summary>
        public SourceInfo GetWifiSourceInfo()
        {
            return this._allSources["WIFI"];
        }

        public SourceInfo GetCurrentSource()
        {
            return this._curSource;
        }

        #endregion

        #endregion

        /// <summary>
        /// The order matters. _allSources must exist before GetSources reads it, and each handler
        /// is attached before its matching query is queued, so an early reply cannot arrive with no
        /// handler in place.
        /// </summary>
        public SourceSpeakerViewModel(ISpeakerCommunicator communicator) : base(communicator)
        {
            _communicator = communicator;
            // Runs first, while _tempConnectionType still holds default(ConnectionType). The Tizen
            // branch inside it tests that field, so at construction it always takes the branch
            // chosen by that default value.
            SetDefaulSourcelist();
            // Model names that are not listed give Unknown, and GetSources then offers every
            // built-in source.
            ESpeakerType speakerType = GetSpeakerType(communicator.ModelName);
            _sourceInfoList = new ObservableCollection<SourceInfo>();
            _speakerSourceInfoProvider = DI.Get<ISpeakerSourceInfoProvider>();
            GetSources(_sourceInfoList, speakerType);
            // Until a GroupType is set, the visible list is the main list itself. AddNewSource
            // relies on this reference equality to keep the two in step when it re-sorts.
            _currentSourceList = _sourceInfoList;

            // Asks for the current function. The class does not subscribe to that reply;
            // GetSourceSpeakerInfo is the method that reads such responses when the owner passes
            // them in.
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetFunc(), ActionPriority.High);

            // The full list of discovered AV devices arrives through OnAvSourceAll, which adds
            // each TV or player entry once, matched by IP.
            _communicator.SpeakerResponseEventProvider.OnAvSourceAll += OnAvSourceAll;
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetAvSourceAl(), ActionPriority.High);

            // Notices for single devices that are added or removed; both handlers end by
            // rebuilding the visible list through UpdateSources.
            _communicator.SpeakerResponseEventProvider.OnAvSourceAddedEvent += OnAvSourceAdded;
            _communicator.SpeakerResponseEventProvider.OnAvSourceDeletedEvent += OnAvSourceDeleted;
            _communicator.SpeakerResponseEventProvider.OnAcmMode += OnAcmMode;
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetAcmMode(), ActionPriority.High);
        }

        /// <summary>
        /// Copies SelectedSource into SelectedSourceItem so the window opens with the active source
        /// preselected. ShowDialog blocks until the window is closed, and this instance is the
        /// window's DataContext.
        /// </summary>
        public void ShowSourceWindow()
        {
            SelectedSourceItem = _selectedSource;
            new SourceWindow { DataContext = this }.ShowDialog();
        }

        /// <summary>
        /// Parses only the connection flag and caches a ConnectionStatus response. Unlike
        /// GetSourceSpeakerInfo, it does not check the result or change any source entry.
        /// </summary>
        public void setConnectionStatus(XElement parameter)
        {
            // Any value other than exactly "on", including a missing element, counts as
            // disconnected here.
            IsDeviceConnected = XmlServiceHelper.GetElementValue(parameter, "connection") == "on";

            string strMethod = XmlServiceHelper.GetElementValue(parameter, "method");
            if (strMethod == "ConnectionStatus")
            {
                _parameter = parameter;
                isInSource = true;
            }
        }

        /// <summary>
        /// True from the moment the user picks a source until the next successful non-device
        /// response. While it is set, that response applies the new ConnectionType and clears the
        /// busy flag.
        /// </summary>
        bool isuser = false;
        /// <summary>
        /// Marks that a ConnectionStatus response has been cached during the current selection.
        /// With _isSource it lets a response that was not started by the user still raise
        /// OnSourceChangedEvent.
        /// </summary>
        bool isInSource = false;
        /// <summary>
        /// Handles one function response. Failed responses and device or subdevice sub-mode
        /// responses return early. Otherwise it works out the ConnectionType and device name,
        /// updates DeviceConnected flags through GetPlayerForSource, and then decides from the
        /// isuser and _isModeChangeByUsr flags whether to apply the change and raise
        /// OnSourceChangedEvent. soundbar makes optical read as din, and isLinkMate makes aux use
        /// the auxLinkMate info.
        /// </summary>
        public virtual void GetSourceSpeakerInfo(XElement parameter, bool soundbar, bool isLinkMate = false)
        {
            string _subMode = XmlServiceHelper.GetElementValue(parameter, "submode");

            string _responseRasult = XmlServiceHelper.GetElementAttrValue(parameter, "response", "result");
            // A result other than "ok" only clears the busy indicator, so the caller gets no
            // source change. _otherSourceViewModel must have been set through SetOSVM first.
            if (_responseRasult != "ok")
            {
                _otherSourceViewModel.IsBusy = false;
                return;
            }

            // Two of these responses in a row end a device selection. For example, the counter
            // goes 0 to 1 on the first response and then 1 to 2 on the second, which resets it to
            // 0 and clears the shared bIsDevice flag. Neither response changes the selected
            // source.
            if (_subMode == "device" || _subMode == "subdevice")
            {
                iDeviceCounter++;
                isuser = false;
                isInSource = false;
                Logger.GetLogger.Debug("[Device type] [" + ConnectionType + "], Device Counter = " + iDeviceCounter);
                if (iDeviceCounter >= 2)
                {
                    iDeviceCounter = 0;
                    bIsDevice = false;
                }
                return;
            }
            string _sourceType = XmlServiceHelper.GetElementValue(parameter, "function");

            // Soundbars report their digital input as optical, but the list shows it as the din
            // entry. ExecuteSetSourceCommand maps din back to optical on the way out.
            if (_sourceType == "optical")
            {
                if (soundbar)
                {
                    _sourceType = "din";
                }
            }
            ConnectionType _type;
            // Enum.TryParse here matches case, so function must equal a ConnectionType member name
            // exactly, such as "wifi". On failure _type is default(ConnectionType) and Success is
            // false.
            bool Success = Enum.TryParse(_sourceType, out _type);
            ConnectedDeviceName = XmlServiceHelper.GetElementValue(parameter, "devicename");
            // Fallback order for the shown name: devicename first, then audiosourcename for TV and
            // disc player types, and finally the provider's SourceHeader further below.
            if (string.IsNullOrEmpty(ConnectedDeviceName))
            {
                if (_type == ConnectionType.bdp || _type == ConnectionType.bdhts || _type == ConnectionType.tv)
                {
                    ConnectedDeviceName = XmlServiceHelper.GetElementValue(parameter, "audiosourcename");
                }
            }
            // Only an explicit "off" marks the device disconnected; a missing element counts as
            // connected.
            bool connection = XmlServiceHelper.GetElementValue(parameter, "connection") == "off";
            if (connection == true)
            {
                IsDeviceConnected = false;
            }
            else
            {
                IsDeviceConnected = true;
            }
            string strMethod = XmlServiceHelper.GetElementValue(parameter, "method");
            if (strMethod == "ConnectionStatus")
            {
                _parameter = parameter;
                isInSource = true;
            }
            // Runs before the Success check, so it receives _type in both cases.
            GetPlayerForSource(_type);

            if (Success)
            {
                SelectedSource = _sourceInfoList.FirstOrDefault(s => s.SourceType == _type);
                // A response is applied in full when the user started the selection (isuser) or
                // when no user mode change is pending. If the user did change mode but isuser was
                // cleared because OnSelectSpkSourceCommand already replayed the cached response,
                // the event is raised again only when a ConnectionStatus response is cached and a
                // source player is loaded. In that case ConnectionType and the busy flag stay as
                // they are.
                if (this.isuser || !_isModeChangeByUsr)
                {
                    OnSourceChangedEvent(parameter, _type);
                    ConnectionType = _type;
                    this.isInSource = false;
                    this._otherSourceViewModel.IsBusy = false;
                }
                else
                {
                    if (this.isInSource && _isSource)
                    {
                        OnSourceChangedEvent(parameter, _type);
                    }
                }
                // Both flags are cleared after every successful non-device response, so the
                // user-initiated handling applies to one response only.
                this.isuser = false;
                this._isModeChangeByUsr = false;
                // Set by OnDisconnectCommand. The first successful response afterwards switches
                // the sources view back to MyPcService and clears the static flag, which is shared
                // across instances.
                if (_isDeviceDisconnected)
                {
                    _isDeviceDisconnected = false;
                    this._sourcesViewModel.CurrentService = this._sourcesViewModel.MyPcService;
                }

                // Linkmate models report their analog input as aux, but they are shown with the
                // auxLinkMate display info.
                if (isLinkMate && _type == ConnectionType.aux)
                {
                    SpeakerSourceInfo = _speakerSourceInfoProvider.GetSourceInfoBy(ConnectionType.auxLinkMate);
                }
                else
                {
                    SpeakerSourceInfo = _speakerSourceInfoProvider.GetSourceInfoBy(_type);
                }

                if (string.IsNullOrEmpty(ConnectedDeviceName))
                {
                    if (SpeakerSourceInfo.SourceHeader != null)
                    {
                        ConnectedDeviceName = SpeakerSourceInfo.SourceHeader;
                    }
                }
            }
        }

        #region - MVVM Implementations -

        /// <summary>
        /// Created once and cached. The command sends a request for the item it is given, or for
        /// SelectedSourceItem when the parameter is null.
        /// </summary>
        public ICommand SetSourceCommand
        {
            get
            {
                return _setSourceCommand ?? (_setSourceCommand = new MVVM.Base.Command(this.ExecuteSetSourceCommand));
            }
        }
        public ICommand DeviceCommand
        {
            get
            {
                // Wraps OnDeviceSelected, which has an empty body, so running this command changes
                // nothing.
                return _deviceCommand ?? (_deviceCommand = new PrimitivesMVVM.RelayCommand(e =>
                {
                    OnDeviceSelected();
                }));
            }
        }
        public void OnDeviceSelected()
        {
        }
        /// <summary>
        /// Sends the source switch. TV and disc player types go through SetAcmMode with the
        /// device's MAC and name, and every other type goes through SetFunc with its enum name.
        /// </summary>
        public void ExecuteSetSourceCommand(object parameter)
        {
            // A parameter that is not a SourceInfo casts to null, which clears both _curSource and
            // _selectedSourceItem, and then no request is sent.
            if (parameter != null)
            {
                _curSource = _selectedSourceItem = parameter as SourceInfo;
            }
            if (_selectedSourceItem != null)
            {
                string command = _selectedSourceItem.SourceType.ToString();
                // These three types come from discovered network devices, so they are addressed by
                // MAC and name instead of by a plain function name.
                if (command == "bdp" || command == "bdhts" || command == "tv")
                {
                    // When the speaker is grouped, a notice pop-up is shown, but the request below
                    // is still queued.
                    if (GroupStates())
                    {
                        Helpers.PopUpFactory.CreateMessagePopUp(new PopUpModel(WirelessAudio.Resources.Common.Base_NOTICE,
                                                                               WirelessAudio.Resources.Common.Group_Notification), EPopUpActions.Ok);
                    }
                    _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetAcmMode(_selectedSourceItem.SourceMac, _selectedSourceItem.SourceName, command), ActionPriority.High);
                }
                else
                {
                    // The reverse of the optical to din mapping in GetSourceSpeakerInfo. Every
                    // other type is sent as its ConnectionType name; the AUX_Link entry is sent as
                    // "aux" because its SourceType is aux.
                    if (command == "din")
                    {
                        command = "optical";
                    }
                    _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetFunc(command), ActionPriority.High);
                }
            }
        }
       
        public ICommand DisconnectCommand
        {
            get
            {
                return _disconnectCommand ?? (_disconnectCommand = new PrimitivesMVVM.RelayCommand(e =>
                {
                    OnDisconnectCommand();
                }));
            }
        }
        public ICommand SelectSpkSourceCommand
        {
            get
            {
                return _spkSourceCommand ?? (_spkSourceCommand = new PrimitivesMVVM.RelayCommand(e =>
                {
                    OnSelectSpkSourceCommand();
                }));
            }
        }
        /// <summary>
        /// Handles a source picked in the list. It first marks the pick as user-made for
        /// GetSourceSpeakerInfo, then either replays the cached ConnectionStatus response or sends
        /// a request through SetSourceCommand, and at the end records the type in
        /// _tempConnectionType. For example, picking BT after Wi-Fi while BT is not connected turns
        /// busy on, sends SetFunc("bt") and stores bt, and a second BT pick then sends nothing.
        /// </summary>
        private void OnSelectSpkSourceCommand()
        {
            // These flags are set even when no item is selected, so the next response is treated
            // as user-started and the device counter starts again from 0.
            _isModeChangeByUsr = true;
            iDeviceCounter = 0;
            isuser = true;
            isInSource = true;
            if (_selectedSourceItem == null)
            {
                return;
            }
            // Switching to a different TV or player drops the cached ConnectionStatus response, so
            // it is not replayed for the wrong device.
            if ((_selectedSourceItem.SourceType == ConnectionType.tv || _selectedSourceItem.SourceType == ConnectionType.bdhts || _selectedSourceItem.SourceType == ConnectionType.bdp) &&
                _tempConnectionType != _selectedSourceItem.SourceType)
            {
                _parameter = null;
            }
            else if (_selectedSourceItem.DeviceConnected || _tempConnectionType == _selectedSourceItem.SourceType)
            {
                ConnectionType = _selectedSourceItem.SourceType;
            }

            // A connected source with a cached response is announced at once from that cache.
            // isuser is cleared so the coming reply does not apply and announce the change a
            // second time.
            if (_selectedSourceItem.DeviceConnected && _parameter != null)
            {
                isuser = false;
                OnSourceChangedEvent(_parameter, _selectedSourceItem.SourceType);
            }

            // A disconnected source is requested only when its type differs from the last pick, so
            // repeated taps on the same item do not queue duplicate requests.
            if (!_selectedSourceItem.DeviceConnected)
            {
                if (_tempConnectionType != _selectedSourceItem.SourceType)
                {
                    _otherSourceViewModel.IsBusy = true;
                    SetSourceCommand.Execute(null);
                }
            }
            else if (_selectedSourceItem.SourceType == ConnectionType.tv ||
                _selectedSourceItem.SourceType == ConnectionType.bdhts ||
                _selectedSourceItem.SourceType == ConnectionType.bdp)
            {
                // A connected TV or player of a new type is requested, and bIsDevice is set. That
                // flag stays on until GetSourceSpeakerInfo has seen two device or subdevice
                // responses.
                if (_tempConnectionType != _selectedSourceItem.SourceType)
                {
                    Logger.GetLogger.Debug(@"Device with Source " + _selectedSourceItem.SourceType + " selected.");
                    bIsDevice = true;
                    _otherSourceViewModel.IsBusy = true;
                    SetSourceCommand.Execute(null);
                }
                else if (bIsDevice && _tempConnectionType == _selectedSourceItem.SourceType)
                {
                    Logger.GetLogger.Debug(@"Single response was received for " + _selectedSourceItem.SourceType + " source, might be issue in image display");
                    _otherSourceViewModel.IsBusy = true;
                    SetSourceCommand.Execute(null);
                }
            }
            // Recorded last, so every check above compares the pick against the previous selection
            // and not against this one.
            _tempConnectionType = _selectedSourceItem.SourceType;
        }
        /// <summary>
        /// Sends the speaker back to Wi-Fi and marks the disconnect. The next successful response
        /// in GetSourceSpeakerInfo then moves the sources view to MyPcService.
        /// </summary>
        private void OnDisconnectCommand()
        {
            _isDeviceDisconnected = true;
            _tempConnectionType = ConnectionType.wifi; // to make other source connect operation work.
            _otherSourceViewModel.IsBusy = false;
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetFunc("wifi"), ActionPriority.High);
        }
        #endregion - MVVM Implementations -

        #region - SET ELEMENTS -

        /// <summary>
        /// Clears only local state. It sends no request to the speaker and does not touch
        /// _tempConnectionType.
        /// </summary>
        public void OsBackBtnFunc()
        {
            _otherSourceViewModel.IsBusy = false;
            ConnectionType = ConnectionType.wifi;
        }
        /// <summary>
        /// Must be called before any response or command arrives, because those paths use both view
        /// models without null checks. UpdateSources does tolerate a null _sourcesViewModel.
        /// </summary>
        public void SetOSVM(OtherSourceViewModel _osvm, SourcesViewModel _srcVM)
        {
            _otherSourceViewModel = _osvm;
            _sourcesViewModel = _srcVM;
        }
        /// <summary>
        /// Static and shared by all instances. It is set when a connected TV or player is picked,
        /// and cleared after two device or subdevice responses.
        /// </summary>
        static bool bIsDevice = false;
        SourceInfo _prevSrcInfo = null;

        /// <summary>
        /// Stores whether a source player is loaded. GetSourceSpeakerInfo uses it with isInSource
        /// to decide whether a response that was not started by the user is still announced.
        /// </summary>
        public void SetLoadedPlayerType(bool isSource)
        {
            _isSource = isSource;
        }

        /// <summary>
        /// Sets the baseline that OnSelectSpkSourceCommand compares picks against. An unknown name
        /// makes Enum.TryParse write default(ConnectionType).
        /// </summary>
        public void SetCurConnectionType(string func)
        {
            Enum.TryParse(func, out _tempConnectionType);
        }

        #endregion

        #region - V A R I A B L E S -

        private OtherSourceViewModel _otherSourceViewModel;
        private SourcesViewModel _sourcesViewModel;

        private bool _isSource;
        /// <summary>
        /// Starts as true, so the fields that copy it read as connected until a response reports
        /// "off".
        /// </summary>
        private bool _isDeviceConnected = true;
        protected string _connectedDeviceName = @"NoName";

        //ICommands
        private ICommand _setSourceCommand;
        private ICommand _deviceCommand;
        private ICommand _disconnectCommand;
        private ICommand _spkSourceCommand;

        private bool _tvFound = false;
        private bool _htsFound = false;
        private bool _bdFound = false;
        /// <summary>
        /// Static, so a disconnect started from one instance is consumed by whichever instance next
        /// handles a successful response.
        /// </summary>
        private static bool _isDeviceDisconnected = false;
        /// <summary>
        /// The collection shown through SourseInfoList. It may be the same instance as
        /// _sourceInfoList, one of the fixed group or surround collections, or null in the
        /// surround-master case of UpdateSources.
        /// </summary>
        private ObservableCollection<Models.SourceInfo> _currentSourceList;
        /// <summary>
        /// The main list for general mode: model sources plus discovered devices, kept sorted by
        /// Order. AddNewSource and UpdateSources replace it with a new sorted instance rather than
        /// sorting it in place.
        /// </summary>
        private ObservableCollection<Models.SourceInfo> _sourceInfoList;
        private Models.SourceInfo _selectedSource;
        private Models.SourceInfo _selectedSourceItem;
        private Models.Enums.ConnectionType _connectionType;
        private Models.SpeakerSourceInfoModel _speakerSourceInfo;
        /// <summary>
        /// The fixed group and surround collections below are filled once in SetDefaulSourcelist,
        /// and UpdateSources only switches _currentSourceList among them.
        /// </summary>
        private ObservableCollection<SourceInfo> _soundbarSurroundSources = new ObservableCollection<SourceInfo>();
        private ObservableCollection<SourceInfo> _m7SurroundSources = new ObservableCollection<SourceInfo>();
        /// <summary>
        /// Sources that are shown only when the speaker is not grouped. Cases 6 and 7 of
        /// UpdateSources remove them from the main list, and cases 0 and 1 add them back.
        /// Discovered TVs and players are added here too.
        /// </summary>
        private ObservableCollection<SourceInfo> _notGroupSources = new ObservableCollection<SourceInfo>();
        private ObservableCollection<SourceInfo> _soundbarGroupSources = new ObservableCollection<SourceInfo>();
        /// <summary>
        /// The three Tizen collections are filled only for one model, and only when its feature
        /// model is present.
        /// </summary>
        private ObservableCollection<SourceInfo> _tizenSources = new ObservableCollection<SourceInfo>();
        private ObservableCollection<SourceInfo> _tizenGroupSources = new ObservableCollection<SourceInfo>();
        private ObservableCollection<SourceInfo> _tizenSurroundSources = new ObservableCollection<SourceInfo>();

        #endregion

        #region - P R O P E R T I E S -

        public bool IsDeviceConnected
        {
            get
            {
                return _isDeviceConnected;
            }
            set
            {
                _isDeviceConnected = value;
                OnPropertyChanged("IsDeviceConnected");
            }
        }
        public string ConnectedDeviceName
        {
            get
            {
                return _connectedDeviceName;
            }
            set
            {
                _connectedDeviceName = value;
                OnPropertyChanged("ConnectedDeviceName");
            }
        }
        /// <summary>
        /// Reading this property changes the list. If any item's Header is the literal "Wi-Fi", the
        /// item at index 0 is removed, whichever item that is. Because the collections share
        /// instances, this can also change _sourceInfoList or a fixed group collection.
        /// </summary>
        public ObservableCollection<Models.SourceInfo> SourseInfoList
        {
            get
            {
                // A null or empty list is returned as it is, so bindings can get null after the
                // surround-master case of UpdateSources.
                if (_currentSourceList != null && _currentSourceList.Count > 0)
                {
                    bool isContainsWifiItem = false;
                    foreach (SourceInfo _temp in _currentSourceList)
                    {
                        if (_temp.Header == "Wi-Fi")
                        {
                            isContainsWifiItem = true;
                            break;
                        }
                    }
                    if (isContainsWifiItem)
                        _currentSourceList.RemoveAt(0);
                }
                return this._currentSourceList;
            }
        }
        public Models.SourceInfo SelectedSource
        {
            get
            {
                return this._selectedSource;
            }
            set
            {
                this._selectedSource = value;
                OnPropertyChanged("SelectedSource");
            }
        }
        /// <summary>
        /// Raises no change notification. Assigning null clears the selection but leaves _curSource
        /// pointing at the previous pick.
        /// </summary>
        public Models.SourceInfo SelectedSourceItem
        {
            get
            {
                return this._selectedSourceItem;
            }
            set
            {
                if (value != null)
                {
                    this._curSource = value;
                }
                this._selectedSourceItem = value;
            }
        }
        public Models.Enums.ConnectionType ConnectionType
        {
            get
            {
                return this._connectionType;
            }
            set
            {
                this._connectionType = value;
                this.OnPropertyChanged("ConnectionType");
            }
        }
        public SpeakerSourceInfoModel SpeakerSourceInfo
        {
            get
            {
                return _speakerSourceInfo;
            }
            set
            {
                _speakerSourceInfo = value;
                OnPropertyChanged("SpeakerSourceInfo");
            }
        }

        bool _isModeChangeByUsr = false;
        public bool IsModeChangeByUsr { get { return this._isModeChangeByUsr; } }

        int _groupType;
        /// <summary>
        /// The setter stores the value first and then rebuilds the visible list. UpdateSources
        /// switches on the field, so the value it uses is the one just assigned.
        /// </summary>
        public int GroupType { get { return this._groupType; } set { this._groupType = value; UpdateSources(this._groupType); } }

        #endregion

        #region Private methods

        /// <summary>
        /// Mirrors IsDeviceConnected onto the entry in _allSources for the reported type and keeps
        /// track of the last entry it changed. When the type changes, the previous entry's
        /// DeviceConnected is set to false, so at most one tracked built-in entry shows as
        /// connected. For example, BT followed by USB leaves BT false and USB with the current
        /// state.
        /// </summary>
        private void GetPlayerForSource(ConnectionType _type)
        {
            // Wi-Fi is applied to ConnectionType here, ahead of the user-flag logic in
            // GetSourceSpeakerInfo, so it takes effect even when that logic skips the update.
            if (_type == ConnectionType.wifi)
            {
                ConnectionType = _type;
            }
            // Every case repeats one pattern with a different key into _allSources. _prevSrcInfo
            // is compared by SourceType, so the AUX and AUX_Link entries, which share the aux
            // type, do not clear each other.
            switch (_type)
            {
                case ConnectionType.aux:
                    {
                        _allSources["AUX"].DeviceConnected = IsDeviceConnected;
                        // The first reported source only starts the tracking, because there is no
                        // earlier entry to clear.
                        if (_prevSrcInfo == null)
                        {
                            _prevSrcInfo = _allSources["AUX"];
                        }
                        else
                        {
                            if (_prevSrcInfo.SourceType != _allSources["AUX"].SourceType)
                            {
                                _prevSrcInfo.DeviceConnected = false;
                                _prevSrcInfo = _allSources["AUX"];
                            }
                        }
                    }
                    break;
                case ConnectionType.auxLinkMate:
                    {
                        _allSources["AUX_Link"].DeviceConnected = IsDeviceConnected;
                        if (_prevSrcInfo == null)
                        {
                            _prevSrcInfo = _allSources["AUX_Link"];
                        }
                        else
                        {
                            if (_prevSrcInfo.SourceType != _allSources["AUX_Link"].SourceType)
                            {
                                _prevSrcInfo.DeviceConnected = false;
                                _prevSrcInfo = _allSources["AUX_Link"];
                            }
                        }
                    }
                    break;
                case ConnectionType.bdhts:
                    {
                        _allSources["BDHTS"].DeviceConnected = IsDeviceConnected;
                        if (_prevSrcInfo == null)
                        {
                            _prevSrcInfo = _allSources["BDHTS"];
                        }
                        else
                        {
                            if (_prevSrcInfo.SourceType != _allSources["BDHTS"].SourceType)
                            {
                                _prevSrcInfo.DeviceConnected = false;
                                _prevSrcInfo = _allSources["BDHTS"];
                            }
                        }
                    }
                    break;
                case ConnectionType.bdp:
                    {
                        _allSources["BDP"].DeviceConnected = IsDeviceConnected;
                        if (_prevSrcInfo == null)
                        {
                            _prevSrcInfo = _allSources["BDP"];
                        }
                        else
                        {
                            if (_prevSrcInfo.SourceType != _allSources["BDP"].SourceType)
                            {
                                _prevSrcInfo.DeviceConnected = false;
                                _prevSrcInfo = _allSources["BDP"];
                            }
                        }
                    }
                    break;
                case ConnectionType.bt:
                    {
                        _allSources["BT"].DeviceConnected = IsDeviceConnected;
                        if (_prevSrcInfo == null)
                        {
                            _prevSrcInfo = _allSources["BT"];
                        }
                        else
                        {
                            if (_prevSrcInfo.SourceType != _allSources["BT"].SourceType)
                            {
                                _prevSrcInfo.DeviceConnected = false;
                                _prevSrcInfo = _allSources["BT"];
                            }
                        }
                    }
                    break;
                case ConnectionType.coaxial:
                    {
                        _allSources["Coaxial"].DeviceConnected = IsDeviceConnected;
                        if (_prevSrcInfo == null)
                        {
                            _prevSrcInfo = _allSources["Coaxial"];
                        }
                        else
                        {
                            if (_prevSrcInfo.SourceType != _allSources["Coaxial"].SourceType)
                            {
                                _prevSrcInfo.DeviceConnected = false;
                                _prevSrcInfo = _allSources["Coaxial"];
                            }
                        }
                    }
                    break;
                case ConnectionType.hdmi:
                    {
                        _allSources["HDMI"].DeviceConnected = IsDeviceConnected;
                        if (_prevSrcInfo == null)
                        {
                            _prevSrcInfo = _allSources["HDMI"];
                        }
                        else
                        {
                            if (_prevSrcInfo.SourceType != _allSources["HDMI"].SourceType)
                            {
                                _prevSrcInfo.DeviceConnected = false;
                                _prevSrcInfo = _allSources["HDMI"];
                            }
                        }
                    }
                    break;
                case ConnectionType.hdmi1:
                    {
                        _allSources["HDMI1"].DeviceConnected = IsDeviceConnected;
                        if (_prevSrcInfo == null)
                        {
                            _prevSrcInfo = _allSources["HDMI1"];
                        }
                        else
                        {
                            if (_prevSrcInfo.SourceType != _allSources["HDMI1"].SourceType)
                            {
                                _prevSrcInfo.DeviceConnected = false;
                                _prevSrcInfo = _allSources["HDMI1"];
                            }
                        }
                    }
                    break;
                case ConnectionType.hdmi2:
                    {
                        _allSources["HDMI2"].DeviceConnected = IsDeviceConnected;
                        if (_prevSrcInfo == null)
                        {
                            _prevSrcInfo = _allSources["HDMI2"];
                        }
                        else
                        {
                            if (_prevSrcInfo.SourceType != _allSources["HDMI2"].SourceType)
                            {
                                _prevSrcInfo.DeviceConnected = false;
                                _prevSrcInfo = _allSources["HDMI2"];
                            }
                        }
                    }
                    break;
                case ConnectionType.din:
                    {
                        _allSources["DIN"].DeviceConnected = IsDeviceConnected;
                        if (_prevSrcInfo == null)
                        {
                            _prevSrcInfo = _allSources["DIN"];
                        }
                        else
                        {
                            if (_prevSrcInfo.SourceType != _allSources["DIN"].SourceType)
                            {
                                _prevSrcInfo.DeviceConnected = false;
                                _prevSrcInfo = _allSources["DIN"];
                            }
                        }
                    }
                    break;
                case ConnectionType.optical:
                    {
                        _allSources["Optical"].DeviceConnected = IsDeviceConnected;
                        if (_prevSrcInfo == null)
                        {
                            _prevSrcInfo = _allSources["Optical"];
                        }
                        else
                        {
                            if (_prevSrcInfo.SourceType != _allSources["Optical"].SourceType)
                            {
                                _prevSrcInfo.DeviceConnected = false;
                                _prevSrcInfo = _allSources["Optical"];
                            }
                        }
                    }
                    break;
                case ConnectionType.soundshare:
                    {
                        _allSources["Soundshare"].DeviceConnected = IsDeviceConnected;
                        if (_prevSrcInfo == null)
                        {
                            _prevSrcInfo = _allSources["Soundshare"];
                        }
                        else
                        {
                            if (_prevSrcInfo.SourceType != _allSources["Soundshare"].SourceType)
                            {
                                _prevSrcInfo.DeviceConnected = false;
                                _prevSrcInfo = _allSources["Soundshare"];
                            }
                        }
                    }
                    break;
                case ConnectionType.tv:
                    {
                        _allSources["TV"].DeviceConnected = IsDeviceConnected;
                        if (_prevSrcInfo == null)
                        {
                            _prevSrcInfo = _allSources["TV"];
                        }
                        else
                        {
                            if (_prevSrcInfo.SourceType != _allSources["TV"].SourceType)
                            {
                                _prevSrcInfo.DeviceConnected = false;
                                _prevSrcInfo = _allSources["TV"];
                            }
                        }
                    }
                    break;
                case ConnectionType.usb:
                    {
                        _allSources["USB"].DeviceConnected = IsDeviceConnected;
                        if (_prevSrcInfo == null)
                        {
                            _prevSrcInfo = _allSources["USB"];
                        }
                        else
                        {
                            if (_prevSrcInfo.SourceType != _allSources["USB"].SourceType)
                            {
                                _prevSrcInfo.DeviceConnected = false;
                                _prevSrcInfo = _allSources["USB"];
                            }
                        }
                    }
                    break;
                case ConnectionType.wifi:
                    {
                        _allSources["WIFI"].DeviceConnected = IsDeviceConnected;
                        if (_prevSrcInfo == null)
                        {
                            _prevSrcInfo = _allSources["WIFI"];
                        }
                        else
                        {
                            if (_prevSrcInfo.SourceType != _allSources["WIFI"].SourceType)
                            {
                                _prevSrcInfo.DeviceConnected = false;
                                _prevSrcInfo = _allSources["WIFI"];
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles the full device list. It creates an entry for each TV or player avsource that is
        /// not yet listed by IP, adds it to the main list and to _notGroupSources, and then
        /// rebuilds the visible list. The body runs through DispatcherWrapper.STASyncInvoke, as the
        /// other notice handlers do.
        /// </summary>
        private void OnAvSourceAll(XElement parameter)
        {
            DispatcherWrapper.STASyncInvoke(new Action(() =>
            {
                if (parameter == null)
                {
                    return;
                }

                string avSourcesResult = XmlServiceHelper.GetElementAttrValue(parameter, "response", "result");
                if (avSourcesResult != "ok")
                {
                    return;
                }

                // ToList materializes the query once, so the foreach does not re-walk the XML
                // tree.
                IEnumerable<XElement> avSources = parameter.Descendants("avsource");
                avSources = avSources.ToList();
                SourceInfo _currentL = null;
                foreach (XElement source in avSources)
                {
                    var sourceIp = XmlServiceHelper.GetElementValue(source, "avdeviceip");
                    // Devices are matched by avdeviceip here and in OnAvSourceDeleted, while
                    // OnAvSourceAdded matches by avdevicemacaddr.
                    SourceInfo isExist = _sourceInfoList.FirstOrDefault(o => o.SourceIp == sourceIp);
                    if (isExist != null)
                    {
                        continue;
                    }
                    // Returns null for device types other than bdp, bdhts and tv, and those
                    // entries are not added.
                    _currentL = CreateFindableSource(source, sourceIp);
                    if (_currentL != null)
                    {
                        AddNewSource(_currentL);
                        _notGroupSources.Add(_currentL);
                    }
                }
                UpdateSources(_groupType);
            }));
        }

        /// <summary>
        /// Handles a single device added. The device is read from the response element and skipped
        /// when its MAC is already in the main list. Otherwise it is treated like an entry from
        /// OnAvSourceAll.
        /// </summary>
        private void OnAvSourceAdded(XElement parameter)
        {
            DispatcherWrapper.STASyncInvoke(new Action(() =>
            {
                if (parameter == null)
                {
                    return;
                }

                string avSourcesResult = XmlServiceHelper.GetElementAttrValue(parameter, "response", "result");
                if (avSourcesResult != "ok")
                {
                    return;
                }
                SourceInfo _temp = null;
                // The device fields sit under the response element here, while OnAvSourceDeleted
                // reads avdeviceip through the whole parameter.
                XElement newSource = parameter.Element("response");

                var sourceIp = XmlServiceHelper.GetElementValue(newSource, "avdeviceip");
                var sourceMac = XmlServiceHelper.GetElementValue(newSource, "avdevicemacaddr");
                // The check uses only _sourceInfoList, not _notGroupSources, so an entry taken out
                // of the main list by grouping modes 6 or 7 is not found here.
                foreach (SourceInfo t1 in _sourceInfoList)
                {
                    if (sourceMac == t1.SourceMac)
                    {
                        return;
                    }
                }

                _temp = CreateFindableSource(newSource, sourceIp);
                if (_temp != null)
                {
                    AddNewSource(_temp);
                    _notGroupSources.Add(_temp);
                }
                UpdateSources(_groupType);
            }));
        }

        /// <summary>
        /// Removes the entry whose IP matches from the main list and from _notGroupSources, then
        /// rebuilds the visible list. No result check is made, and an unknown IP changes nothing
        /// except the rebuild.
        /// </summary>
        private void OnAvSourceDeleted(XElement parameter)
        {
            DispatcherWrapper.STASyncInvoke(new Action(() =>
            {
                if (parameter == null)
                {
                    return;
                }

                // Needs avdeviceip to match the IP stored by CreateFindableSource, because entries
                // are found only by that IP.
                var deviceToRemoveIp = XmlServiceHelper.GetElementValue(parameter, "avdeviceip");
                SourceInfo _temp = _sourceInfoList.FirstOrDefault(o => o.SourceIp == deviceToRemoveIp);
                if (_temp != null)
                {
                    RemoveSource(_temp);
                    _notGroupSources.Remove(_temp);
                }

                UpdateSources(_groupType);
            }));
        }

        /// <summary>
        /// Handles a report that the speaker's audio source changed through ACM. The discovered
        /// entry is matched by MAC, and only a change to a different entry is applied. No request
        /// is sent; only local state is updated.
        /// </summary>
        private void OnAcmMode(XElement parameter)
        {
            DispatcherWrapper.STASyncInvoke(new Action(() =>
            {
                if (parameter == null)
                {
                    return;
                }

                // A source type of none means there is nothing to select, so the current state is
                // kept.
                if (XmlServiceHelper.GetElementValue(parameter, "audiosourcetype") == "none")
                {
                    return;
                }
                var sourceMac = XmlServiceHelper.GetElementValue(parameter, "audiosourcemacaddr");
                SourceInfo _temp = _sourceInfoList.FirstOrDefault(s => s.SourceMac == sourceMac);
                // An unknown MAC, or the entry that is already selected, is ignored. This stops a
                // repeated report from raising OnSourceChangedEvent again.
                if (_temp != null && SelectedSource != _temp)
                {
                    ConnectionType _type;
                    if (Enum.TryParse(XmlServiceHelper.GetElementValue(parameter, "audiosourcetype"), out _type))
                    {
                        // Subscribers run before SelectedSource, SpeakerSourceInfo, ConnectionType
                        // and the name are updated, so during the event they still read the
                        // previous values.
                        OnSourceChangedEvent(parameter, _type);
                        SelectedSource = _temp;
                        SpeakerSourceInfo = _speakerSourceInfoProvider.GetSourceInfoBy(_type);
                        ConnectionType = _type;
                        ConnectedDeviceName = XmlServiceHelper.GetElementValue(parameter, "audiosourcename");
                        IsDeviceConnected = true;
                    }
                }
            }));
        }

        #endregion

        #region SetDefaultList

        /// <summary>
        /// Fills the starting list for a speaker type. Each type's if-block adds shared entries
        /// from _allSources in a fixed sequence, and types with no block, such as R1 and M9, get an
        /// empty list. Only Unknown goes through AddNewSource and is sorted by Order; the other
        /// types keep the sequence they were added in.
        /// </summary>
        private void GetSources(ObservableCollection<SourceInfo> sourceInfoList, ESpeakerType speakerType)
        {
            // AddNewSource writes to the _sourceInfoList field, not to the sourceInfoList
            // parameter, and then swaps the field for a sorted copy.
            if (speakerType == ESpeakerType.Unknown)
            {
                foreach (var source in _allSources)
                {
                    AddNewSource(source.Value);
                }
            }

            // These models, like R6 below, offer Wi-Fi, sound share and Bluetooth.
            if (speakerType == ESpeakerType.M3 ||
                speakerType == ESpeakerType.M5 ||
                speakerType == ESpeakerType.M1 ||
                speakerType == ESpeakerType.R3 || 
                speakerType == ESpeakerType.R5)
            {
                sourceInfoList.Add(_allSources["WIFI"]);
                sourceInfoList.Add(_allSources["Soundshare"]);
                sourceInfoList.Add(_allSources["BT"]);
            }

            if (speakerType == ESpeakerType.AMB_SOLO ||
                speakerType == ESpeakerType.AMB_MOVABLE)
            {
                sourceInfoList.Add(_allSources["Soundshare"]);
            }

            if (speakerType == ESpeakerType.R6)
            {
                sourceInfoList.Add(_allSources["WIFI"]);
                sourceInfoList.Add(_allSources["Soundshare"]);
                sourceInfoList.Add(_allSources["BT"]);
            }

            if (speakerType == ESpeakerType.M7)
            {
                sourceInfoList.Add(_allSources["WIFI"]);
                sourceInfoList.Add(_allSources["Soundshare"]);
                sourceInfoList.Add(_allSources["BT"]);
                sourceInfoList.Add(_allSources["AUX"]);
            }

            if (speakerType == ESpeakerType.Linkmate)
            {
                sourceInfoList.Add(_allSources["WIFI"]);
                sourceInfoList.Add(_allSources["Soundshare"]);
                sourceInfoList.Add(_allSources["BT"]);
                sourceInfoList.Add(_allSources["Optical"]);
                sourceInfoList.Add(_allSources["Coaxial"]);
                sourceInfoList.Add(_allSources["AUX_Link"]);
            }

            // Copies _tizenSources, which SetDefaulSourcelist fills only for one model and only
            // when TizenSpeakerFeatureModel is not null. In every other case this list stays
            // empty.
            if (speakerType == ESpeakerType.Tizen)
            {
                foreach (var item in _tizenSources)
                {
                    sourceInfoList.Add(item);
                }
            }

            // Every soundbar starts with Wi-Fi. Some listed models add USB, and two of them use
            // separate HDMI1 and HDMI2 entries and have no sound share.
            if (speakerType == ESpeakerType.Soundbar)
            {
                sourceInfoList.Add(_allSources["WIFI"]);
                //H750
                if (_communicator.ModelName == "HW-H750" || _communicator.ModelName == "HW-J650" || _communicator.ModelName == "HW-J6500" ||
                    _communicator.ModelName == "HW-J7500" || _communicator.ModelName == "HW-J8500")
                {
                    sourceInfoList.Add(_allSources["USB"]);
                }
                // The else branch covers every other soundbar model, including those that also got
                // USB above.
                if (_communicator.ModelName == "HW-K950" || _communicator.ModelName == "HW-K850")
                {
                    sourceInfoList.Add(_allSources["BT"]);
                    sourceInfoList.Add(_allSources["HDMI1"]);
                    sourceInfoList.Add(_allSources["HDMI2"]);
                    sourceInfoList.Add(_allSources["AUX"]);
                    sourceInfoList.Add(_allSources["DIN"]);
                }
                else
                {
                    sourceInfoList.Add(_allSources["Soundshare"]);
                    sourceInfoList.Add(_allSources["BT"]);
                    sourceInfoList.Add(_allSources["HDMI"]);
                    sourceInfoList.Add(_allSources["AUX"]);
                    sourceInfoList.Add(_allSources["DIN"]);
                }
            }
        }
        /// <summary>
        /// Maps the reported model name to a speaker type. Several names share one type, and the
        /// match is exact, case-sensitive string equality.
        /// </summary>
        private ESpeakerType GetSpeakerType(string modelName)
        {
            switch (modelName)
            {
                case "SPK-WAM1500":
                    return ESpeakerType.R1;
                case "SPK-WAM3500":
                    return ESpeakerType.R3;
                case "SPK-WAM350":
                    return ESpeakerType.M3;
                case "SPK-WAM5500":
                    return ESpeakerType.R5;
                case "SPK-WAM550":
                    return ESpeakerType.M5;
                case "SPK-WAM7500":
                    return ESpeakerType.AMB_SOLO;
                case "SPK-WAM6500":
                    return ESpeakerType.R6;
                case "SPK-WAM750":
                    return ESpeakerType.M7;
                case "SPK-WAM950":
                    return ESpeakerType.M9;
                case "SPK-WAM650":
                    return ESpeakerType.AMB_MOVABLE;
                case "SPK-WAM270":
                    return ESpeakerType.Linkmate;
                case "HW-H750":
                case "HW-K650":
                case "HW-K950":
                case "HW-K850":
                    return ESpeakerType.Soundbar;
                case "HW-J750":
                    return ESpeakerType.Soundbar;
                case "HW-J8500":
                    return ESpeakerType.Soundbar;
                case "HW-J7500":
                case "HW-J7500R":
                case "HW-J650":
                case "HW-J6500R":
                case "HW-J6500":
                case "HW-J8500R":
                    return ESpeakerType.Soundbar;
                case "HW-MS550":
                    return ESpeakerType.Tizen;
                case "HW-MS650":
                    return ESpeakerType.Tizen;
                // An unlisted or null model name gives Unknown, for which GetSources offers all
                // built-in sources.
                default:
                    return ESpeakerType.Unknown;
            }
        }

        #endregion

        /// <summary>
        /// Builds the twelve built-in SourceInfo entries, stores them in _allSources, and shares
        /// the same instances among the group, surround, not-grouped and Tizen collections
        /// according to the model name. It runs once from the constructor, before any list is
        /// shown.
        /// </summary>
        private void SetDefaulSourcelist()
        {
            _allSources = new Dictionary<string, SourceInfo>();

            // Order decides the position after sorting: Wi-Fi 0, USB 1, TV and player 2, home
            // theater 3, sound share 4, Bluetooth 5, HDMI 6, optical 7, coaxial 8, AUX 9, DIN 10.
            // OrderBy is stable, so entries with equal Order, such as HDMI1 and HDMI2, keep the
            // order in which they were added.
            SourceInfo _wifi = new SourceInfo
            {
                SourceType = ConnectionType.wifi,
                Header = WirelessAudio.Resources.Common.ConnectionSource_WiFi,
                Description = WirelessAudio.Resources.Common.ConnectionSource_WiFi_Description,
                Image = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_wifi_nor.png",
                OSImage = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_wifi_nor.png",
                ImageSelected = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_wifi_sel.png",
                IsChecked = false,
                Order = 0
            };
            SourceInfo _soundShare = new SourceInfo
            {
                SourceType = ConnectionType.soundshare,
                Header = WirelessAudio.Resources.Common.ConnectionSource_TVSound,
                Description = WirelessAudio.Resources.Common.ConnectionSource_TVSound_Description,
                Image = @"/Resources/Images/icon_s_devices_tv.png",
                OSImage = @"/Resources/Images/SpeakerSources/img_soundshare_01.png",
                ImageSelected = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_soundshare_sel.png",
                IsChecked = false,
                Order = 4
            };
            SourceInfo _bt = new SourceInfo
            {
                SourceType = ConnectionType.bt,
                Header = WirelessAudio.Resources.Common.ConnectionSource_Bluetooth,
                Description = WirelessAudio.Resources.Common.ConnectionSource_Bluetooth_Description,
                Image = @"/Resources/Images/icon_s_devices_bluetooth.png",
                OSImage = @"/Resources/Images/SpeakerSources/img_bluetooth_01.png",
                ImageSelected = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_bluetooth_sel.png",
                IsChecked = false,
                Order = 5
            };
            SourceInfo _usb = new SourceInfo
            {
                SourceType = ConnectionType.usb,
                Header = WirelessAudio.Resources.Common.ConnectionSource_USB,
                Description = WirelessAudio.Resources.Common.ConnectionSource_USB_Description,
                Image = @"/Resources/Images/icon_s_devices_USB.png",
                OSImage = @"/Resources/Images/SpeakerSources/img_usb_01.png",
                ImageSelected = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_usb_sel.png",
                IsChecked = false,
                Order = 1
            };
            SourceInfo _aux = new SourceInfo
            {
                SourceType = ConnectionType.aux,
                Header = WirelessAudio.Resources.Common.ConnectionSource_AUX,
                Description = WirelessAudio.Resources.Common.ConnectionSource_AUX_Description,
                Image = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_aux_2_nor.png",
                OSImage = @"/Resources/Images/SpeakerSources/img_aux_2_01.png",
                ImageSelected = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_aux_2_sel.png",
                IsChecked = false,
                Order = 9
            };
            // Uses the aux SourceType, like the AUX entry, and differs only in its images. A
            // switch request therefore sends "aux", and GetPlayerForSource treats it as the same
            // type as AUX.
            SourceInfo _aux_Link = new SourceInfo
            {
                SourceType = ConnectionType.aux,
                Header = WirelessAudio.Resources.Common.ConnectionSource_AUX,
                Description = WirelessAudio.Resources.Common.ConnectionSource_AUX_Description,
                Image = @"/Resources/Images/icon_s_devices_aux.png",
                OSImage = @"/Resources/Images/SpeakerSources/img_aux_2_01.png",
                ImageSelected = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_aux_sel.png",
                IsChecked = false,
                Order = 9
            };
            // The DIN entry stands for the soundbar input that the speaker reports as optical.
            // GetSourceSpeakerInfo and ExecuteSetSourceCommand convert between the two names.
            SourceInfo _din = new SourceInfo()
            {
                SourceType = ConnectionType.din,
                Header = WirelessAudio.Resources.Common.ConnectionSource_DIN,
                Description = WirelessAudio.Resources.Common.ConnectionSource_DIN_Description,
                Image = @"/Resources/Images/icon_s_devices_din.png",
                OSImage = @"/Resources/Images/SpeakerSources/img_din_01.png",
                ImageSelected = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_optical_sel.png",
                IsChecked = false,
                Order = 10
            };
            SourceInfo _hdmi = new SourceInfo()
            {
                SourceType = ConnectionType.hdmi,
                Header = WirelessAudio.Resources.Common.ConnectionSource_HDMI,
                Description = WirelessAudio.Resources.Common.ConnectionSource_HDMI_Descriprion,
                Image = @"/Resources/Images/icon_s_devices_hdmi.png",
                OSImage = @"/Resources/Images/SpeakerSources/img_hdmi_01.png",
                ImageSelected = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_hdmi_sel.png",
                IsChecked = false,
                Order = 6
            };
            SourceInfo _hdmi1 = new SourceInfo
            {
                SourceType = ConnectionType.hdmi1,
                Header = WirelessAudio.Resources.Common.ConnectionSource_HDMI + "1",
                Description = WirelessAudio.Resources.Common.ConnectionSource_HDMI_Descriprion,
                Image = @"/Resources/Images/icon_s_devices_hdmi.png",
                OSImage = @"/Resources/Images/SpeakerSources/img_hdmi_01.png",
                ImageSelected = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_hdmi_sel.png",
                IsChecked = false,
                Order = 6
            };
            SourceInfo _hdmi2 = new SourceInfo
            {
                SourceType = ConnectionType.hdmi2,
                Header = WirelessAudio.Resources.Common.ConnectionSource_HDMI + "2",
                Description = WirelessAudio.Resources.Common.ConnectionSource_HDMI_Descriprion,
                Image = @"/Resources/Images/icon_s_devices_hdmi.png",
                OSImage = @"/Resources/Images/SpeakerSources/img_hdmi_01.png",
                ImageSelected = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_hdmi_sel.png",
                IsChecked = false,
                Order = 6
            };
            SourceInfo _optical = new SourceInfo
            {
                SourceType = ConnectionType.optical,
                Header = WirelessAudio.Resources.Common.ConnectionSource_Optical,
                Description = WirelessAudio.Resources.Common.ConnectionSource_Optical_Descriprion,
                Image = @"/Resources/Images/icon_s_devices_optical.png",
                OSImage = @"/Resources/Images/SpeakerSources/img_optical_01.png",
                ImageSelected = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_optical_sel.png",
                IsChecked = false,
                Order = 7
            };
            SourceInfo _coaxial = new SourceInfo
            {
                SourceType = ConnectionType.coaxial,
                Header = WirelessAudio.Resources.Common.ConnectionSource_Coaxial,
                Description = WirelessAudio.Resources.Common.ConnectionSource_Coaxial_Descriprion,
                Image = @"/Resources/Images/icon_s_devices_coaxial.png",
                OSImage = @"/Resources/Images/SpeakerSources/img_coaxial_01.png",
                ImageSelected = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_coaxial_sel.png",
                IsChecked = false,
                Order = 8
            };

            // These keys are the only names GetPlayerForSource, GetSources and the Tizen lists can
            // look up. Any other name makes the Dictionary indexer throw KeyNotFoundException.
            _allSources.Add("WIFI", _wifi);
            _allSources.Add("Soundshare", _soundShare);
            _allSources.Add("BT", _bt);
            _allSources.Add("USB", _usb);
            _allSources.Add("AUX", _aux);
            _allSources.Add("AUX_Link", _aux_Link);
            _allSources.Add("DIN", _din);
            _allSources.Add("HDMI", _hdmi);
            _allSources.Add("HDMI1", _hdmi1);
            _allSources.Add("HDMI2", _hdmi2);
            _allSources.Add("Optical", _optical);
            _allSources.Add("Coaxial", _coaxial);

            // The soundbar surround list is HDMI, DIN and AUX, with USB appended further below for
            // models outside the exclusion list.
            _soundbarSurroundSources.Add(_hdmi);
            _soundbarSurroundSources.Add(_din);
            _soundbarSurroundSources.Add(_aux);
            // The soundbar group list is either just USB or empty. UpdateSources case 8 reads an
            // empty list as its signal to set IsOSGrouped.
            if (_communicator.ModelName != "HW-K950")
            {
                _soundbarGroupSources.Add(_usb);
            }
            _m7SurroundSources.Add(_wifi);
            _m7SurroundSources.Add(_aux);

            // Bluetooth, and sound share for models outside the exclusion list, are hidden in
            // grouping modes 6 and 7 and restored in modes 0 and 1.
            _notGroupSources.Add(_bt);
            if (_communicator.ModelName != "HW-K950" && _communicator.ModelName != "HW-K850" &&
                _communicator.ModelName != "HW-MS650")
            {
                _notGroupSources.Add(_soundShare);
            }

            if (_communicator.ModelName != "HW-J6500R" && _communicator.ModelName != "HW-J7500R" &&
                _communicator.ModelName != "HW-J8500R" && _communicator.ModelName != "HW-J7500R" &&
                _communicator.ModelName != "HW-K650" && _communicator.ModelName != "HW-K950" &&
                _communicator.ModelName != "HW-K850")
            {
                _soundbarSurroundSources.Add(_usb);
            }

            // The Tizen collections are filled from name lists supplied by the communicator's
            // feature model. Every name must be a key of _allSources.
            if (_communicator.ModelName == "HW-MS650" && _communicator.TizenSpeakerFeatureModel != null)
            {
                // At construction _tempConnectionType has not been assigned yet, so this test sees
                // default(ConnectionType). Calling this method again later would append to the
                // Tizen collections rather than replace them.
                if (_tempConnectionType == ConnectionType.tv ||
                    _tempConnectionType == ConnectionType.bdp ||
                    _tempConnectionType == ConnectionType.bdhts)
                {
                    #region Tizen - AvSurround

                    List<string> avSources = _communicator.TizenSpeakerFeatureModel.AVSources;
                    foreach (string source in avSources)
                    {
                        // An entry already added stays in the collection if its name appears
                        // again, so a repeated name shows the same instance twice.
                        _tizenSources.Add(_allSources[source]);
                    }

                    List<string> avSourcesGroup = _communicator.TizenSpeakerFeatureModel.AVGroupSources;
                    foreach (string source in avSourcesGroup)
                    {
                        _tizenGroupSources.Add(_allSources[source]);
                    }

                    List<string> avSourcesSurround = _communicator.TizenSpeakerFeatureModel.AVSurroundSources;
                    foreach (string source in avSourcesSurround)
                    {
                        _tizenSurroundSources.Add(_allSources[source]);
                    }

                    #endregion

                }

                else
                {
                    #region Tizen - Not AvSurround

                    List<string> notAvSources = _communicator.TizenSpeakerFeatureModel.NotAVSources;
                    foreach (string source in notAvSources)
                    {
                        _tizenSources.Add(_allSources[source]);
                    }

                    List<string> notAvSourcesGroup = _communicator.TizenSpeakerFeatureModel.NotAVGroupSources;
                    foreach (string source in notAvSourcesGroup)
                    {
                        _tizenGroupSources.Add(_allSources[source]);
                    }

                    List<string> notAvSourcesSurround = _communicator.TizenSpeakerFeatureModel.NotAVSurroundSources;
                    foreach (string source in notAvSourcesSurround)
                    {
                        _tizenSurroundSources.Add(_allSources[source]);
                    }

                    #endregion

                }
            }
        }

        /// <summary>
        /// Builds a SourceInfo for a discovered TV, disc player or home theater from its avsource
        /// XML and marks it connected. Its description wraps the device name between two resource
        /// strings. Any other avdevicetype returns null.
        /// </summary>
        private SourceInfo CreateFindableSource(
            XElement source, string sourceIp)
        {
            SourceInfo currentSource = null;
            string sourceMac, sourceName, sourceType, sourceMultiCh;

            sourceMac = XmlServiceHelper.GetElementValue(source, "avdevicemacaddr");
            sourceName = XmlServiceHelper.GetElementValue(source, "avdevicename");
            sourceType = XmlServiceHelper.GetElementValue(source, "avdevicetype");
            sourceMultiCh = XmlServiceHelper.GetElementValue(source, "avdevicemultichinfo");

            //BD/HT/STB/TV
            if (sourceType == "bdp")
            {
                // The three found flags are set here and cleared together in RemoveSource.
                _bdFound = true;
                currentSource = new SourceInfo
                {
                    SourceType = ConnectionType.bdp,
                    SourceName = sourceName,
                    SourceIp = sourceIp,
                    SourceMac = sourceMac,
                    DeviceConnected = true,
                    SourceMultiChInfo = sourceMultiCh,
                    Header = sourceName,
                    Description =
                        String.Format("{0}{1}{2}",
                                      WirelessAudio.Resources.Common.ConnectionSource_BDPlayer_Description_Part1, sourceName,
                                      WirelessAudio.Resources.Common.ConnectionSource_BDPlayer_Description_Part2),
                    Image = @"/Resources/Images/icon_s_devices_BD.png",
                    OSImage = @"/Resources/Images/SpeakerSources/img_bdplayer_01.png",
                    ImageSelected = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_bdplayer_sel.png",
                    IsChecked = false,
                    Order = 2
                };
            }
            else if (sourceType == "bdhts")
            {
                _htsFound = true;
                currentSource = new SourceInfo
                {
                    SourceType = ConnectionType.bdhts,
                    SourceName = sourceName,
                    SourceIp = sourceIp,
                    SourceMac = sourceMac,
                    DeviceConnected = true,
                    SourceMultiChInfo = sourceMultiCh,
                    Header = sourceName,
                    Description = String.Format("{0}{1}{2}",
                                      WirelessAudio.Resources.Common.ConnectionSource_HTS_Description_Part1, sourceName,
                                      WirelessAudio.Resources.Common.ConnectionSource_HTS_Description_Part2),
                    Image = @"/Resources/Images/icon_s_devices_BD.png",
                    OSImage = @"/Resources/Images/SpeakerSources/img_hts_01.png",
                    ImageSelected = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_bdplayer_sel.png",
                    IsChecked = false,
                    Order = 3
                };
            }
            else if (sourceType == "tv")
            {
                _tvFound = true;
                currentSource = new SourceInfo
                {
                    SourceType = ConnectionType.tv,
                    SourceName = sourceName,
                    SourceIp = sourceIp,
                    DeviceConnected = true,
                    SourceMac = sourceMac,
                    SourceMultiChInfo = sourceMultiCh,
                    Header = sourceName,
                    Description = String.Format("{0}{1}{2}",
                                      WirelessAudio.Resources.Common.ConnectionSource_LivingRoomTV_Description_Part1, sourceName,
                                      WirelessAudio.Resources.Common.ConnectionSource_LivingRoomTV_Description_Part2),
                    Image = @"/Resources/Images/icon_s_devices_tv.png",
                    OSImage = @"/Resources/Images/SpeakerSources/img_soundshare_01.png",
                    ImageSelected = @"/Resources/Images/SpeakerSources/PopUp/popup_icon_soundshare_sel.png",
                    IsChecked = false,
                    Order = 2
                };

            }

            // null means the device type is not listed, and callers then skip adding it.
            return currentSource;
        }

        /// <summary>
        /// Appends the entry and then replaces _sourceInfoList with a new collection sorted by
        /// Order. If the visible list was the same instance, it is moved to the new one as well, so
        /// the UI keeps showing the main list. For example, orders 0,4,5 plus a TV at 2 become
        /// 0,2,4,5.
        /// </summary>
        private void AddNewSource(SourceInfo sourceInfo)
        {
            _sourceInfoList.Add(sourceInfo);

            // Must be compared before the replacement below, because afterwards the two references
            // can no longer be equal.
            if (_currentSourceList == _sourceInfoList)
            {
                _sourceInfoList = new ObservableCollection<SourceInfo>(_sourceInfoList.OrderBy(i => i.Order));
                _currentSourceList = _sourceInfoList;
            }
            else
            {
                _sourceInfoList = new ObservableCollection<SourceInfo>(_sourceInfoList.OrderBy(i => i.Order));
            }
        }
        /// <summary>
        /// Removes the entry from the main list only. No re-sort is needed, since removing an item
        /// keeps the remaining order. All three found flags are cleared, whatever the type of the
        /// removed device.
        /// </summary>
        private void RemoveSource(SourceInfo sourceInfo)
        {
            _htsFound = false;
            _tvFound = false;
            _bdFound = false;

            _sourceInfoList.Remove(sourceInfo);
        }
        /// <summary>
        /// Chooses the visible collection for the grouping mode in _groupType and raises a change
        /// for SourseInfoList. Both surround and grouping flags on the sources view are reset
        /// first, and each case sets only what it needs. A mode with no case, such as 5, keeps the
        /// current list but still gets the reset and the notification.
        /// </summary>
        private void UpdateSources(int type)
        {
            if (_sourcesViewModel != null)
            {
                _sourcesViewModel.IsOSSurround = false;
                _sourcesViewModel.IsOSSoundbarGrouped = true;
            }

            // Reads the field, which the GroupType setter assigns before calling this method.
            int _st = _groupType;
            switch (_st)
            {
                // General mode shows the main list. Not-grouped sources removed by modes 6 or 7
                // are added back, and the list is re-sorted because the added items go to the end.
                case 0: //general
                case 1: //modal20
                    {
                        _currentSourceList = _sourceInfoList;

                        foreach (SourceInfo t in _notGroupSources)
                        {
                            if (!_sourceInfoList.Contains(t))
                            {
                                _sourceInfoList.Add(t);
                            }
                        }

                        if (_currentSourceList == _sourceInfoList)
                        {
                            _sourceInfoList = new ObservableCollection<SourceInfo>(
                                _sourceInfoList.OrderBy(i => i.Order));
                            _currentSourceList = _sourceInfoList;
                        }
                        else
                        {
                            _sourceInfoList = new ObservableCollection<SourceInfo>(
                                _sourceInfoList.OrderBy(i => i.Order));
                        }
                    }
                    break;
                // The list is hidden, and the surround flag set, only when the current speaker is
                // the master. Otherwise _currentSourceList keeps whatever it pointed at before.
                case 2: //m7
                    {
                        #region - m7 -

                        if (_sourcesViewModel != null && SpeakerListViewModel.getInstance().CurrentSpeaker is BaseSpeakerViewModel && (SpeakerListViewModel.getInstance().CurrentSpeaker as BaseSpeakerViewModel).IsMaster == 1)
                        {
                            _sourcesViewModel.IsOSSurround = true;
                            _currentSourceList = null;
                        }
                        #endregion - m7 -
                    }
                    break;
                // Both fixed lists are shown as they are, in the sequence they were filled, with
                // no sorting.
                case 3: //m7
                    {
                        _currentSourceList = _m7SurroundSources;
                    }
                    break;
                case 4: //soundbar
                    {
                        _currentSourceList = _soundbarSurroundSources;
                    }
                    break;
                // Modes 6 and 7 do the same thing: the main list stays visible, but the
                // not-grouped sources are removed from it in place, and the soundbar-grouped flag
                // set at the top is cleared.
                case 6:
                    {
                        _currentSourceList = _sourceInfoList;
                        foreach (SourceInfo t2 in _notGroupSources)
                        {
                            if (_sourceInfoList.Contains(t2))
                            {
                                _sourceInfoList.Remove(t2);
                            }
                        }
                        if (_sourcesViewModel != null)
                        {
                            _sourcesViewModel.IsOSSoundbarGrouped = false;
                        }
                    }
                    break;
                case 7:
                    {
                        _currentSourceList = _sourceInfoList;
                        foreach (SourceInfo t2 in _notGroupSources)
                        {
                            if (_sourceInfoList.Contains(t2))
                            {
                                _sourceInfoList.Remove(t2);
                            }
                        }
                        if (_sourcesViewModel != null)
                        {
                            _sourcesViewModel.IsOSSoundbarGrouped = false;
                        }
                    }
                    break;
                case 8:
                    {
                        _currentSourceList = _soundbarGroupSources;
                        if (_sourcesViewModel != null)
                        {
                            // An empty soundbar group list means no source can be offered, so the
                            // view is flagged as grouped. Otherwise the list is shown and the
                            // soundbar-grouped flag is cleared.
                            if (_soundbarGroupSources.Count <= 0)
                            {
                                _sourcesViewModel.IsOSGrouped = true;
                            }
                            else
                            {
                                _sourcesViewModel.IsOSSoundbarGrouped = false;
                            }
                        }
                    }
                    break;
                    // MS650
                case 9: // avsurr
                    {
                        // The Tizen surround and group lists are filled only for one model. For
                        // any other model these cases show an empty list.
                        _currentSourceList = _tizenSurroundSources;
                    }
                    break;

                case 10: // avgroup
                    {
                        _currentSourceList = _tizenGroupSources;
                    }
                    break;
            }
            // A single notification after the switch. Reading SourseInfoList for the binding can
            // itself change the list that was just chosen.
            OnPropertyChanged("SourseInfoList");
        }
    }
}
