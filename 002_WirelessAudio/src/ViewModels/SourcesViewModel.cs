/*
 * Builds and maintains the lists of music sources a speaker can offer, keeps the user's chosen
 * order of them on disk, and tracks which source is current. The speaker's media servers arrive
 * through DMS list responses and are rebuilt on the UI thread as DMSServices, with the MyPC entry
 * kept at the front. Content providers are loaded in a fixed order. GetServicesRelativelyBuyer
 * adds Amazon and TuneIn for the buyer code and queues the CP list request. OnCpListResponce then
 * runs LoadServices on a BackgroundWorker, and LoadServicesComplette applies the saved order and
 * publishes Services and ServicesFullList. The edit view reorders a copy in ServicesStub, which
 * SaveServicesOrder writes back to Services and to the XML file.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Devices;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services._ChiefViewModels;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services.Devices;

#endregion

namespace WirelessAudio.ViewModels
{
    public class SourcesViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until RegisterCommand supplies it; NotifyCommand only hands it out.
        /// </summary>
        private RelayCommand _notifyCommand;

		#region Private members

		/// <summary>
		/// Set by LoadServicesOrder from the communicator Key, so SaveServicesOrder can only write
		/// after LoadServicesOrder has run at least once.
		/// </summary>
		private string _orderFile = string.Empty;
        /// <summary>
        /// Compared against "wifi" in OnDeviceSelected to decide whether the speaker must be
        /// switched to the Wi-Fi source first.
        /// </summary>
        private string _lastSpkMode = string.Empty;
        /// <summary>
        /// Key into _supportedServices; written on the UI path by GetServicesRelativelyBuyer and
        /// read later by LoadServices on the worker thread.
        /// </summary>
        private string _buyer = string.Empty;
        private readonly ISpeakerCommunicator _communicator;
        private BackgroundWorker _serviceLoader;
        /// <summary>
        /// Static, so one flag is shared by every instance; it is set when a server entry is
        /// removed and cleared at the end of InitializeDefaultCp.
        /// </summary>
        private static bool isDmsListChanged;
        /// <summary>
        /// Rebuilt from scratch on every DMS list response, leaving out the entry whose ID matches
        /// DmsHelper.DmsUid.
        /// </summary>
        private ObservableCollection<DeviceModel> _connecteddevices = new ObservableCollection<DeviceModel>();

		/// <summary>
		/// Starts with the MyPC entry added in the constructor; InitializeDefaultCp adds or drops
		/// one DevicesSourceViewModel per connected server.
		/// </summary>
		private ObservableCollection<IServiceBase> _servicesDMS = new ObservableCollection<IServiceBase>();
        private ObservableCollection<IServiceBase> _otherMusicSrcServices = new ObservableCollection<IServiceBase>();
        /// <summary>
        /// The collection behind Services; it is reassigned to different instances (short list,
        /// sorted copy, full list), so views follow the Services change notification rather than
        /// collection events.
        /// </summary>
        private ObservableCollection<IServiceBase> _services = new ObservableCollection<IServiceBase>();
		/// <summary>
		/// Amazon, TuneIn and every provider whose IsDefault is set; OnCollapsed shows a sorted
		/// copy of it.
		/// </summary>
		private ObservableCollection<IServiceBase> _servicesShortList = new ObservableCollection<IServiceBase>();
		private ObservableCollection<IServiceBase> _servicesFullList = new ObservableCollection<IServiceBase>();
		/// <summary>
		/// Every provider created during loading; becomes ServicesFullList at completion and the
		/// Services list while expanded.
		/// </summary>
		private ObservableCollection<IServiceBase> _localFullList = new ObservableCollection<IServiceBase>();
		/// <summary>
		/// Working copy for the edit view; drag and drop reorders it and SaveServicesOrder copies
		/// it back.
		/// </summary>
		private ObservableCollection<IServiceBase> _servicesStub = new ObservableCollection<IServiceBase>();
		/// <summary>
		/// In-memory order document, loaded or created by LoadServicesOrder and rewritten by
		/// SaveServicesOrder.
		/// </summary>
		private XmlDocument _doc;

		/// <summary>
		/// Set by SetSourceSpkVM; OnDeviceSelected dereferences it when a current source exists.
		/// </summary>
		private SourceInfo _wifiSourceInfo;
		# endregion
        public SourcesViewModel(ISpeakerCommunicator communicator)
		{
			_hasEditSourcesChanges = false;
            _communicator = communicator;
            _communicator.ServiceChanged += ServiceActivateResponse;

            IsCpLoaded = false;
            // Must run before GetServicesRelativelyBuyer or LoadServices, which both index the
            // table it builds.
            CreateServiceBuyerList();

			_communicator.SpeakerResponseEventProvider.OnDmsListResponse += OnDmsListResponse;
			_communicator.SpeakerResponseEventProvider.OnDMSAddedEventResponse += OnDmsAddedOrDeleted;
			_communicator.SpeakerResponseEventProvider.OnDMSDeletedEventResponse += OnDmsAddedOrDeleted;
			_header = Common.Sources_MoreList_More;
			OnPropertyChanged("Header");
			_globalSearchService = new GlobalSearchViewModel(_communicator, true);
			// MyPC gets Index 0 and goes into DMSServices first, so new server entries numbered
			// from the collection count start after it.
			_myPcService = new MyPcSourceViewModel(_communicator, true) {Index = 0};
			_servicesDMS.Add(_myPcService);
		}

        public RelayCommand NotifyCommand
        {
            get { return _notifyCommand; }
        }
        /// <summary>
        /// Replaces any previously registered command; callers reach it through NotifyCommand.
        /// </summary>
        public void RegisterCommand(RelayCommand NotifyCommandfornotification)
        {
            _notifyCommand = NotifyCommandfornotification;
        }
        private void OnDmsAddedOrDeleted(XElement obj)
        {
            // A server came or went: the list is asked again and OnDmsListResponse updates the entries.
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryDms.GetDmsList(0, 100), ActionPriority.Normal);
        }
        /// <summary>
        /// The payload is cast to XElement without a check; each "dms" descendant becomes a
        /// DeviceModel, and the list is cleared first so it mirrors only the latest response.
        /// </summary>
        private void OnDmsListResponse(object obj)
		{
			XElement list = (XElement) obj;
			_connecteddevices.Clear();
			foreach (XElement xelement in list.Descendants("dms"))
			{
				DeviceModel Mdl = new DeviceModel(xelement);
				if (Mdl.ID != DmsHelper.DmsUid)
				{
					_connecteddevices.Add(Mdl);
				}
			}
			InitializeDefaultCp();
		}

		/// <summary>
		/// Runs synchronously on the UI thread at Send priority, because DMSServices is bound and
		/// the reconciliation reads and changes it.
		/// </summary>
		private void InitializeDefaultCp()
		{
			Application.Current.Dispatcher.Invoke(
				(Action) delegate
				         {
				         	if (_servicesDMS == null || _servicesDMS.Count <= 0)
				         	{
				         		for (int i = 0; i < _connecteddevices.Count(); i++)
				         		{
				         			if (_servicesDMS != null)
				         			{
				         				_servicesDMS.Add(new DevicesSourceViewModel(_communicator, true, _connecteddevices[i].Name, _connecteddevices[i])
				         				                 {Index = i + 1});
				         			}
				         		}
				         		return;
				         	}
				         	else //device list 변화에 맞춤 
				         	{
				         		// Survivors are gathered in remainingDevices and vanished servers
				         		// are removed in place; non-server entries such as MyPC are
				         		// skipped here.
				         		int count = _servicesDMS.Count();
				         		ObservableCollection<IServiceBase> remainingDevices = new ObservableCollection<IServiceBase>();
				         		for (int i = 0; i < count; i++) //연결 되어있는 기기들 중 update 후 제거 대상 찾기/삭제
				         		{
				         			if (_servicesDMS[i] is DevicesSourceViewModel)
				         			{
				         				if (_connecteddevices.Any(x =>x.ID.Equals((_servicesDMS[i] as DevicesSourceViewModel).Model.ID))) //찾았음
				         				{
				         					remainingDevices.Add(_servicesDMS[i] as DevicesSourceViewModel);
				         				}
				         				else
				         				{
				         					// Removing shifts later entries down, so count and i
				         					// are both decremented to check the element that moved
				         					// into slot i. Example: [MyPC, A, B] with A gone
				         					// removes A at i=1, then i returns to 1 and B is
				         					// checked.
				         					isDmsListChanged = true;
				         					_servicesDMS.Remove(_servicesDMS[i]);
				         					count--;
				         					i--;
				         				}
				         			}
				         		}
				         		// remainingDevices holds only surviving servers without MyPC, so
				         		// after a removal the collection is replaced and MyPC is put back
				         		// at index 0 below; the new instance reaches views only through
				         		// the DMSServices notification.
				         		if (isDmsListChanged)
				         			_servicesDMS = remainingDevices;
				         		// Servers not among the survivors are appended with Index equal to
				         		// the current count, after MyPC and the kept entries.
				         		foreach (var item in _connecteddevices) //update된 기기들 중 servicesDMS에 추가
				         		{
                                    // remainingDevices contains only DevicesSourceViewModel items,
                                    // so the cast to reach Model.ID holds.
                                    if (!remainingDevices.Any(x => (x as DevicesSourceViewModel).Model.ID.Equals(item.ID)))
				         			{
				         				_servicesDMS.Add(new DevicesSourceViewModel(_communicator, true, item.Name, item) {Index = _servicesDMS.Count});
				         			}
				         		}
				         	}
				         	if (isDmsListChanged)
				         	{
				         		if (_myPcService != null)
				         			_servicesDMS.Insert(0, _myPcService);
				         		isDmsListChanged = false;
				         	}
				         	OnPropertyChanged("DMSServices");
				         }, DispatcherPriority.Send);
		}
		/// <summary>
		/// Handles the communicator's ServiceChanged with a service name; only a match in Services
		/// that is temporarily active becomes current.
		/// </summary>
		private void ServiceActivateResponse(string p)
		{
			var services = (Services.Where(s => s.ServiceName == p));
			IServiceBase s = null;
			s = services.FirstOrDefault();
			if (s != null && s.IsTemporaryActive)
			{
				// Writes the field directly, bypassing the CurrentService setter, so the
				// previous-service and IsMusicAvailable bookkeeping does not run here.
				_currentService = s;
				OnPropertyChanged("CurrentService");
				IsMoreSourcesViewOpened = false;
			}	
		}

        public ObservableCollection<DeviceModel> Connecteddevices
        {
            get { return _connecteddevices; }
            set
            {
                _connecteddevices = value;
            }
        }
		public bool IsAllServicesSingIn
		{
			// True when no service is both signed out and non-default; an empty Services list also
			// yields true.
			get { return Services.Any(x => !x.IsSignIn && !x.IsDefault) == false; }
		}
		public ObservableCollection<IServiceBase> DMSServices
        {
			get { return _servicesDMS; }
        }
        public ObservableCollection<IServiceBase> OtherMusicSrcServices
        {
            get { return _otherMusicSrcServices; }
        }
        public ObservableCollection<IServiceBase> Services
		{
			get { return _services; }
		}
        public ObservableCollection<IServiceBase> ServicesShortList
        {
            get { return _servicesShortList; }
        }
        public ObservableCollection<IServiceBase> ServicesFullList
        {
            get { return _servicesFullList; }
        }
        public ObservableCollection<IServiceBase> ServicesStub
		{
			get { return _servicesStub; }
		}
		private IServiceBase _currentService;
		public IServiceBase CurrentService
		{
			get { return _currentService; }
			// A null value leaves the current service unchanged, and only the change notification
			// is raised.
			set
			{
				if (value != null)
				{
					if (_currentService != null && _currentService != value)
					{
						// The old service is kept as _previousService and both old and new have
						// IsBusy cleared.
						_previousService = _currentService;
						_previousService.IsBusy = false;
					}
					_currentService = value;
					_currentService.IsBusy = false;
					MainApplicationViewModel mainViewModel = Application.Current.MainWindow.DataContext as MainApplicationViewModel;
					if (mainViewModel != null)
					{
						// Checks the speaker that SpeakerListViewModel holds as current, which may
						// own a different SourcesViewModel; music is hidden when that speaker's
						// current service is not the MyPC entry.
						var key = SpeakerListViewModel.getInstance().CurrentSpeaker as BaseSpeakerViewModel;
						if (key != null && key.Sources != null && key.Sources.CurrentService != null && !key.Sources.CurrentService.ServiceName.Equals(Common.Title_MyPC))
						{
							mainViewModel.IsMusicAvailable = Visibility.Collapsed;
						}
					}
				}
				OnPropertyChanged("CurrentService");
			}
		}
		private IServiceBase _previousService;
		private IServiceBase _globalSearchService;
		private IServiceBase _myPcService;
        public IServiceBase GlobalSearchService
        {
            get { return _globalSearchService; }
        }
        public IServiceBase MyPcService
		{
			get { return _myPcService; }
		}
		private bool _isCpLoaded;
		private bool _isMoreSourcesViewOpened;
		private bool _showSearchWindow;
		public bool IsMoreSourcesViewOpened
		{
			get { return _isMoreSourcesViewOpened; }
			set
			{
				_isMoreSourcesViewOpened = value;
				// IsAllServicesSingIn is computed, so it is re-announced whenever the more-sources
				// view opens or closes.
				OnPropertyChanged("IsAllServicesSingIn");
				OnPropertyChanged("IsMoreSourcesViewOpened");
			}
		}
		public bool ShowSearchWindow
		{
			get { return _showSearchWindow; }
			set
			{
				_showSearchWindow = value;
				OnPropertyChanged("ShowSearchWindow");
			}
		}
		private bool _isEditSourcesViewOpened;
		public bool IsEditSourcesViewOpened
		{
			get { return _isEditSourcesViewOpened; }
			set
			{
				_isEditSourcesViewOpened = value;
				// Closing with unsaved edits calls RevertServicesOrder, which clears
				// HasEditSourcesChanges before setting this property to false again, so the nested
				// set does not recurse further.
				if (!_isEditSourcesViewOpened && HasEditSourcesChanges)
				{
					RevertServicesOrder();
				}
				OnPropertyChanged("IsEditSourcesViewOpened");
			}
		}
		private bool _hasEditSourcesChanges;
		public bool HasEditSourcesChanges
		{
			get { return _hasEditSourcesChanges; }
			set
			{
				_hasEditSourcesChanges = value;
				OnPropertyChanged("HasEditSourcesChanges");
			}
		}
		private ICommand _showMoreSourcesViewCommand;
		public ICommand ShowMoreSourcesViewCommand
		{
            get
            {
                return _showMoreSourcesViewCommand ?? (_showMoreSourcesViewCommand = new RelayCommand((p) =>
                {
                    IsMoreSourcesViewOpened = true;
                }));
            }
		}
		private ICommand _closeMoreSourcesViewCommand;
		public ICommand CloseMoreSourcesViewCommand
		{
            get
            {
                return _closeMoreSourcesViewCommand ?? (_closeMoreSourcesViewCommand = new RelayCommand((p) =>
                {
                    IsMoreSourcesViewOpened = false;
                }));
            }
		}

		private ICommand _showEditSourceViewCommand;
		public ICommand ShowEditSourceViewCommand
		{
			get
			{
				return _showEditSourceViewCommand ??
					   (_showEditSourceViewCommand = new RelayCommand(
							 (p) =>
							 {
							 	// Opens the editor and then refills ServicesStub from the current
							 	// Services, so edits start from what the list shows now.
							 	IsEditSourcesViewOpened = true;
							 	CopyServices();
							 }));
			}
		}

		/// <summary>
		/// Copies references only; the stub and Services hold the same service objects, so
		/// reordering the stub leaves Services untouched until SaveServicesOrder.
		/// </summary>
		private void CopyServices()
		{
			ServicesStub.Clear();
			foreach (IServiceBase service in _services)
			{
				ServicesStub.Add(service);
			}
		}

		private ICommand _closeEditSourceViewCommand;
		public ICommand CloseEditSourceViewCommand
		{
			get
			{
				return _closeEditSourceViewCommand ??
					   (_closeEditSourceViewCommand = new RelayCommand(
							 (p) =>
							 {
							 	// Discarding just clears the edit flags; the stub keeps the
							 	// abandoned order until the next CopyServices overwrites it.
							 	RevertServicesOrder();
							 }));
			}
		}

		private ICommand _applyNewSourceOrderCommand;
		public ICommand ApplyNewSourceOrderCommand
		{
			get
			{
				return _applyNewSourceOrderCommand ??
					   (_applyNewSourceOrderCommand = new RelayCommand(
							 (p) =>
							 {
							 	// Enabled only while HasEditSourcesChanges is true, so Apply is
							 	// unavailable until a drop has changed the stub.
							 	SaveServicesOrder();
							 },
							 (e) => { return HasEditSourcesChanges; }));
			}
		}

		private ICommand _editSourceListViewDropCommand;
		public ICommand EditSourceListViewDropCommand
		{
			get
			{
				return _editSourceListViewDropCommand ??
					   (_editSourceListViewDropCommand = new RelayCommand(
							 this.ExecuteEditSourceListViewDrop,
							 (e) => { return e != null; }));
			}
		}
		/// <summary>
		/// Parameter comes from a drop behavior as a ParameterWrapper holding the ListView and its
		/// DragEventArgs; any missing piece ends the handler without a change.
		/// </summary>
		private void ExecuteEditSourceListViewDrop(object parameter)
		{
			//use this to get the sender object coming from the behavior
			MVVM.Behaviors.Helpers.ParameterWrapper wrp = parameter as MVVM.Behaviors.Helpers.ParameterWrapper;
			if (wrp == null) return;

			// parameter that is marshalled from the behavior
			ListView sender_ = wrp.Sender as ListView;
			DragEventArgs e_ = wrp.E as DragEventArgs;
			if (e_ == null || sender_ == null) return;

			// selected item from list view also marshalled from behavior code
			var movingData = sender_.SelectedItem;
			if (movingData == null) return;


			// check if its a list view item that contains the data.
			var targeData = FindAnchestor<ListViewItem>((DependencyObject)e_.OriginalSource);
			if (targeData == null) return;

			// Indexes come from the ListView but are applied to _servicesStub, so they match only
			// while that ListView shows the stub in its order. Example: selected at position 3,
			// dropped on the row at 1, becomes Move(3, 1).
			_servicesStub.Move(sender_.Items.IndexOf(sender_.SelectedItem), sender_.Items.IndexOf(targeData.Content));
			HasEditSourcesChanges = true;
		}

		/// <summary>
		/// The order file is &lt;ApplicationData&gt;\RoomSpeaker\&lt;communicator Key&gt;.xml, so
		/// each communicator key keeps its own order.
		/// </summary>
		private void LoadServicesOrder()
		{
			string xmlFolderPath = Path.Combine(Environment.GetFolderPath(
				Environment.SpecialFolder.ApplicationData), Path.Combine("RoomSpeaker"));
			if (!Directory.Exists(xmlFolderPath)) Directory.CreateDirectory(xmlFolderPath);

			_orderFile = xmlFolderPath + "\\" + _communicator.Key + ".xml";
			_doc = new XmlDocument();

			if (File.Exists(_orderFile))
			{
				_doc.Load(_orderFile);
				var xml = XElement.Parse(_doc.DocumentElement.OuterXml);
				// Services missing from the file are numbered after the saved ones. Example: three
				// saved elements make srvsCount 4, so the first unknown service gets 4 and the
				// next 5.
				int srvsCount = xml.Descendants().Count() + 1;
				foreach (IServiceBase service in _services)
				{
					// Matches by the "name" attribute against ServiceName and takes the saved
					// "index"; the names are written by SaveServicesOrder.
					var serv = xml.Descendants().FirstOrDefault(ss => ss.Attributes("name").First().Value == service.ServiceName);
					if (serv != null)
						service.Index = Convert.ToInt32(serv.Attributes("index").First().Value);
					else
					{
						service.Index = srvsCount;
						srvsCount++;
					}
				}
			}
			else
			{
				// With no file yet, an empty "services" root with an XML declaration is created
				// and services are numbered 1..n in their current order.
				XmlElement root = _doc.CreateElement(string.Empty, "services", string.Empty);
				_doc.AppendChild(root);

				_doc.InsertBefore(_doc.CreateXmlDeclaration("1.0", "UTF-8", null), root);
				for (int i = 0; i < _services.Count; i++)
				{
					_services[i].Index = i + 1;
				}
				// SaveServicesOrder copies from the stub only when the stub has entries, so with
				// an empty stub it just writes the numbering set above.
				SaveServicesOrder();
			}
		}

		/// <summary>
		/// Resets the edit flags first, then rebuilds whatever collection _services currently
		/// references from the stub, numbering entries 1..n by stub position.
		/// </summary>
		private void SaveServicesOrder()
		{
			{
				HasEditSourcesChanges = false;
				IsEditSourcesViewOpened = false;
				var tmpService = CurrentService;
				if (_servicesStub.Count > 0)
				{
					_services.Clear();
					foreach (IServiceBase tempService in _servicesStub)
					{
						tempService.Index = _servicesStub.IndexOf(tempService) + 1;
						_services.Add(tempService);
					}
					// The current service is looked up again by name in the rebuilt list and
					// reassigned, which also refreshes its IsBusy state through the setter.
					var service = _services.FirstOrDefault(p => tmpService != null && p.ServiceName == tmpService.ServiceName);
					if (service != null)
						CurrentService = service;
				}
			}
			// Replaces all children of the root with one "service" element per entry carrying name
			// and index, then saves; it needs _doc and _orderFile from LoadServicesOrder.
			var writeData = new Action(() =>
			                           {
			                           	var tNode = _doc.DocumentElement;
                                        tNode.InnerXml = string.Empty;
			                           	foreach (IServiceBase service in _services)
			                           	{
			                           		var tElem = _doc.CreateElement(string.Empty, "service", string.Empty);
			                           		var tAttr1 = _doc.CreateAttribute("name");
			                           		tAttr1.Value = service.ServiceName;
			                           		tElem.Attributes.Append(tAttr1);
			                           		var tAttr2 = _doc.CreateAttribute("index");
			                           		tAttr2.Value = service.Index.ToString();
			                           		tElem.Attributes.Append(tAttr2);

			                           		tNode.AppendChild(tElem);
			                           	}
			                           	_doc.Save(_orderFile);
			                           });
			writeData();
			
		}

		private void RevertServicesOrder()
		{
			// Clearing HasEditSourcesChanges before closing keeps the IsEditSourcesViewOpened
			// setter from calling back into this method.
			HasEditSourcesChanges = false;
			IsEditSourcesViewOpened = false;
		}

		/// <summary>
		/// DoWork handler on the BackgroundWorker thread; the argument is the CP list response, and
		/// anything without result "ok" is ignored.
		/// </summary>
		private void LoadServices(object sender, DoWorkEventArgs e)
		{
			XElement xml = e.Argument as XElement;
			if (xml == null) return;

			bool result = XmlServiceHelper.GetElementAttrValue(xml, "response", "result") == "ok";
			if (!result)
				return;

			var listServices = xml.Descendants("cp");

			// New providers are numbered after the entries already in _services, for example after
			// Amazon and TuneIn added by GetServicesRelativelyBuyer.
			var i = _services.Count;
			foreach (XElement service in listServices)
			{
				var cpName = XmlServiceHelper.GetElementValue(service, "cpname");
				// A provider is created only when the buyer's list names it exactly as its cpname;
				// "Tunein" and "Amazon Music" have no case below, so they come only from
				// GetServicesRelativelyBuyer.
				if (_supportedServices.ContainsKey(_buyer) && _supportedServices[_buyer].Any(obj => obj == cpName))
				{
					var cpId = XmlServiceHelper.GetElementValue(service, "cpid");
					var signInStatus = XmlServiceHelper.GetElementValue(service, "signinstatus");
					IServiceBase iservice = null;
					switch (cpName)
					{
						case "7digital":
							iservice = new _7digitalSourceViewModel(_communicator, Convert.ToInt32(cpId));
							break;
						case "Rhapsody":
							iservice = new RhapsodySourceViewModel(_communicator, Convert.ToInt32(cpId));
							break;
						case "Pandora":
							iservice = new PandoraSourceViewModel(_communicator, Convert.ToInt32(cpId), false);
							break;
						case "Spotify":
							iservice = new SpotifySourceViewModel(_communicator, Convert.ToInt32(cpId));
							break;
						case "Deezer":
							iservice = new DeezerSourceViewModel(_communicator, Convert.ToInt32(cpId));
							break;
						case "Napster":
							iservice = new NapsterSourceViewModel(_communicator, Convert.ToInt32(cpId));
							break;
						case "8tracks":
							iservice = new _8tracksSourceViewModel(_communicator, Convert.ToInt32(cpId));
							break;
						case "JUKE":
							iservice = new JukeSourceViewModel(_communicator, Convert.ToInt32(cpId));
							break;
                        case "BugsMusic":
							iservice = new BugsMusicSourceViewModel(_communicator, Convert.ToInt32(cpId));
							break;
						case "iHeartRadio":
							iservice = new iHeartRadioSourceViewModel(_communicator, Convert.ToInt32(cpId), false);
							break;
						case "Murfie":
							iservice = new MurfieSourceViewModel(_communicator, Convert.ToInt32(cpId));
							break;
						case "Qobuz":
							iservice = new QobuzSourceViewModel(_communicator, Convert.ToInt32(cpId));
							break;
						case "MelOn":
							iservice = new MelonSourceViewModel(_communicator, Convert.ToInt32(cpId));
							break;
						case "Anghami":
							iservice = new AnghamiSourceViewModel(_communicator, Convert.ToInt32(cpId));
							break;
						case "Tidal HiFi":
							iservice = new TIDALSourceViewModel(_communicator, Convert.ToInt32(cpId));
							break;
						case "SiriusXM":
							iservice = new SiriusSourceViewModel(_communicator, Convert.ToInt32(cpId));
							break;
						case "Milk Music":
							iservice = new MilkSourceViewModel(_communicator, Convert.ToInt32(cpId));
							break;
					}
					if (iservice != null)
					{
						// Sign-in state is "1" for signed in, and the index advances only for
						// providers actually created.
						iservice.IsSignIn = (signInStatus == "1");
						iservice.Index = i;
						i++;
						// The bound collections are changed on the UI thread; default providers
						// also join Services and the short list and mark the providers as loaded.
						Application.Current.Dispatcher.Invoke(
							(Action) delegate
							         {
							         	_localFullList.Add(iservice);
							         	if (iservice.IsDefault)
							         	{
							         		_services.Add(iservice);
							         		_servicesShortList.Add(iservice);
											IsCpLoaded = true;
							         	}
							         }, DispatcherPriority.Send);
					}
				}
			}
		}
		/// <summary>
		/// Completion handler; it returns at once when Application.Current is gone.
		/// </summary>
		private void LoadServicesComplette(object sender, RunWorkerCompletedEventArgs e)
		{
			if (Application.Current == null)
			{
				return;
			}
			Application.Current.Dispatcher.Invoke(
				(Action)delegate
				{
					// The short list is ordered in place by LoadServicesOrder, then Services is
					// replaced by a copy sorted by Index.
					_services = _servicesShortList;
					LoadServicesOrder();
					_services = new ObservableCollection<IServiceBase>(_services.OrderBy(s => s.Index));
					_header = Common.Sources_MoreList_More;
					OnPropertyChanged("Header");
					OnPropertyChanged("Services");
					_servicesFullList = _localFullList;
					OnPropertyChanged("ServicesFullList");
					OnPropertyChanged("IsAllServicesSingIn");
					if (_servicesFullList != null && _servicesFullList.Count > 0)
						if (IsCpLoaded == false)
							IsCpLoaded = true;

                    // Ends the window held by AmazonTuneInOnlyTest once loading has finished.
                    ReleaseAmazonTuneInOnlyTestMutex();

                    // For the selected speaker, the provider whose name equals the player's
                    // current service is made current and activated once; IsSpkInitialized stops
                    // this from repeating on later loads.
                    var speakerViewModel = SpeakerListViewModel.getInstance().SelectedSpeaker;
                    if (speakerViewModel != null && speakerViewModel is BaseSpeakerViewModel)
                    {
                        if ((speakerViewModel as BaseSpeakerViewModel).Sources != null && (speakerViewModel as BaseSpeakerViewModel).Sources.ServicesFullList.Count > 0)
                        {
                            foreach (IServiceBase servTmp in (speakerViewModel as BaseSpeakerViewModel).Sources.ServicesFullList)
                            {
                                if (servTmp.ServiceName.Equals((speakerViewModel as BaseSpeakerViewModel).Player.ServiceName) && (speakerViewModel as BaseSpeakerViewModel).Sources.IsCpLoaded && !(speakerViewModel as BaseSpeakerViewModel).IsSpkInitialized)
                                {
                                    (speakerViewModel as BaseSpeakerViewModel).Sources.CurrentService = servTmp;
                                    (speakerViewModel as BaseSpeakerViewModel).Sources.CurrentService.ActivateCommand.Execute(null);
                                    (speakerViewModel as BaseSpeakerViewModel).IsSpkInitialized = true;
                                }
                            }
                        }
                    }
				}, DispatcherPriority.Send);
		}

		/// <summary>
		/// Unregisters at once, so only the first CpList response after each registration starts a
		/// load; the response is handed to the worker as its argument.
		/// </summary>
		private void OnCpListResponce(object parameter)
		{
			_communicator.UnRegister("CpList");
			_serviceLoader = new BackgroundWorker();
			_serviceLoader.DoWork += LoadServices;
			_serviceLoader.RunWorkerCompleted += LoadServicesComplette;
			_serviceLoader.RunWorkerAsync(parameter);
		}

        /// <summary>
        /// Stores the search text on the global search view model and queues a TuneIn global song
        /// search.
        /// </summary>
        public void SendGlobalSearchRequest(string searchString)
        {
            GlobalSearchViewModel gs = (GlobalSearchService as GlobalSearchViewModel);
            gs.SearchStringBase = searchString;
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryTuneIn.GlobalSearchSong(searchString, 0, 30), ActionPriority.Normal, true);
        }

        /// <summary>
        /// Stores the search text and lets the global search view model queue a query for each
        /// chosen service.
        /// </summary>
        public void SendSearchRequest(List<IServiceBase> servicesToSearch, string searchString)
        {
            GlobalSearchViewModel gs = (GlobalSearchService as GlobalSearchViewModel);
            gs.SearchStringBase = searchString;
            gs.EnqueueSearchQuery(servicesToSearch);
        }


        /// <summary>
        /// Maps buyer code to the provider names offered; LoadServices compares names
        /// case-sensitively with cpname, while Amazon Music and TuneIn are matched
        /// case-insensitively in GetServicesRelativelyBuyer.
        /// </summary>
        public void CreateServiceBuyerList()
        {
            _supportedServices = new Dictionary<string, List<string>>
            {
                {"EN", new List<string>{"Deezer", "Tunein", "Qobuz", "Napster", "JUKE", "Spotify", "7digital", "Murfie", "Tidal HiFi"}},
                {"KR", new List<string>{"Deezer", "Tunein", "BugsMusic", "MelOn", "Anghami"}},
                {"PE", new List<string>{"Deezer", "Tunein", "Spotify"}},
                {"PR", new List<string>{"Deezer", "Tunein", "Spotify", "Murfie"}},  
                {"RU", new List<string>{"Deezer", "Tunein"}},
                {"SH", new List<string>{"Deezer", "Tunein"}},
                {"SJ", new List<string>{"Deezer", "Tunein"}},
                {"SQ", new List<string>{"Tunein", "Tidal HiFi"}},
                {"TK", new List<string>{"Tunein", "Spotify", "Tidal HiFi"}},
                {"UM", new List<string>{"Deezer", "Tunein"}},
                {"XA", new List<string>{"Deezer", "Tunein", "Tidal HiFi"}},
                {"XD", new List<string>{"Deezer", "Tunein", "Spotify"}},
                {"XE", new List<string>{"Deezer", "Tunein", "Napster", "Spotify", "7digital", "Murfie", "Tidal HiFi"}},
                {"XL", new List<string>{"Deezer", "Tunein"}},
                {"XM", new List<string>{"Deezer", "Tunein", "Spotify","Tidal HiFi"}},
                {"XN", new List<string>{"Deezer", "Tunein", "Qobuz", "Napster", "JUKE", "Spotify", "7digital", "Murfie", "Tidal HiFi"}},
                {"XP", new List<string>{"Deezer", "Tunein", "Spotify"}},
                {"XS", new List<string>{"Deezer", "Tunein", "Spotify", "7digital", "Murfie", "Tidal HiFi"}},
                {"XT", new List<string>{"Deezer", "Tunein", "Tidal HiFi"}},
                {"XU", new List<string>{"Deezer", "Tunein","Qobuz", "Napster", "Spotify", "7digital", "Murfie", "Tidal HiFi"}},
                {"XV", new List<string>{"Deezer", "Tunein"}},
                {"XY", new List<string>{"Deezer", "Pandora", "Tunein", "Spotify", "7digital", "Murfie", "Tidal HiFi" }},
                {"XZ", new List<string>{"Tunein"}},
                {"ZA", new List<string>{"Pandora", "Tunein", "iHeartRadio", "8tracks", "Spotify", "7digital", "Rhapsody", "Murfie", "Amazon Music", "Tidal HiFi"}},
                {"ZB", new List<string>{"Deezer", "Tunein", "Spotify", "Murfie"}},
                {"ZC", new List<string>{"Deezer", "Tunein", "8tracks", "Spotify", "7digital", "Murfie", "Tidal HiFi"}},
                {"ZD", new List<string>{"Deezer", "Tunein", "Spotify", "Murfie"}},
				{"ZF", new List<string>{"Deezer", "Tunein", "Qobuz", "Napster", "JUKE", "Spotify", "7digital", "Murfie", "Tidal HiFi"}},
                {"ZK", new List<string>{"Tunein", "Spotify", "Murfie", "Tidal HiFi"}},
                {"ZL", new List<string>{"Deezer", "Tunein", "Spotify"}},
                {"ZN", new List<string>{"Deezer", "Tunein"}},
                {"ZP", new List<string>{"Deezer", "Tunein", "Spotify"}},
                {"ZS", new List<string>{"Deezer", "Tunein", "Spotify", "Murfie"}},
                {"ZW", new List<string>{"Tunein", "Spotify"}},
                {"ZX", new List<string>{"Deezer", "Tunein", "Spotify", "Murfie"}},
                {"JP", new List<string>{"Tunein", "Amazon Music"}},
                {"HC", new List<string>{"Tunein"}}
            };
        }
        /// <summary>
        /// Makes GetServicesRelativelyBuyer a one-time call until AmazonTuneInOnlyTest clears it.
        /// </summary>
        private bool _cpLoaded;
        private Dictionary<string, List<string>> _supportedServices;
        private SourceSpeakerViewModel _srcSpkVM;
        private DispatcherTimer _dispatcherTimer;
        /// <summary>
        /// Runs its work synchronously on the UI thread; an unknown buyer still queues the CP and
        /// DMS list requests but gets no Amazon or TuneIn entries.
        /// </summary>
        public void GetServicesRelativelyBuyer(string buyer)
        {
            if (_cpLoaded)
                return;
            _buyer = buyer;

            Application.Current.Dispatcher.Invoke(
            (Action)delegate
            {
                IServiceBase iservice = null;
                // Test mode puts only Amazon and TuneIn into Services, releases the test mutex and
                // skips the list requests; _cpLoaded is still set afterwards.
                if (_amazonTuneInOnlyTest)
                {
                    int j = _services.Count;
                    _services.Add(new AmazonSourceViewModel(_communicator, true) { Index = j++ });
                    _services.Add(new TuneInSourceViewModel(_communicator, true) { Index = j++ });

                    ReleaseAmazonTuneInOnlyTestMutex();

                    return;
                }

                if (_supportedServices.ContainsKey(_buyer))
                {
                    int i = _services.Count;
                    // Amazon is added before TuneIn, so with both listed and an empty Services
                    // they get Index 0 and 1.
                    if (_supportedServices[_buyer].Any(obj => (obj.ToLower() == "amazon music".ToLower())))
                    {
                        iservice = new AmazonSourceViewModel(_communicator, true) { Index = i++ };
                        _servicesShortList.Add(iservice);
                        _localFullList.Add(iservice);
                    }

                    if (_supportedServices[_buyer].Any(obj => (obj.ToLower() == "Tunein".ToLower())))
                    {
                        iservice = new TuneInSourceViewModel(_communicator, true) { Index = i++ };
                        _servicesShortList.Add(iservice);
                        _localFullList.Add(iservice);
                    }
			    }

                // The CpList handler is registered before the request is queued, so the response
                // has a receiver when it arrives.
                _communicator.Register("CpList", new RelayCommand(OnCpListResponce));
                _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryServices.GetCpList(0, 20), ActionPriority.Normal);
                _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryDms.GetDmsList(0, 100), ActionPriority.Normal);

            }, DispatcherPriority.Send);

            _cpLoaded = true;
        }

        /// <summary>
        /// Walks up visual parents from current and returns the first element of type T, or null on
        /// reaching the root.
        /// </summary>
        private static T FindAnchestor<T>(DependencyObject current)
          where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }

        private bool _amazonTuneInOnlyTest;
        /// <summary>
        /// Created on demand, taken by AmazonTuneInOnlyTest and released and dropped by
        /// ReleaseAmazonTuneInOnlyTestMutex once loading ends.
        /// </summary>
        private Mutex _amazonTuneInOnlyTestMutex;
        public void AmazonTuneInOnlyTest(string buyer, bool testFlag)
        {
            if (_amazonTuneInOnlyTestMutex == null)
            {
                _amazonTuneInOnlyTestMutex = new Mutex();
            }

            // Waits at most 10 seconds and proceeds whether or not the mutex was obtained, since
            // the result is not checked.
            _amazonTuneInOnlyTestMutex.WaitOne(10000);

            _cpLoaded = false;
            _amazonTuneInOnlyTest = testFlag;

            // Removes every entry except MyPC and server entries; i is decremented after RemoveAt
            // so the element shifted into slot i is checked.
            for (int i = 0; i < _services.Count(); i++)
            {
                if (!(_services[i] is MyPcSourceViewModel) && !(_services[i] is DevicesSourceViewModel))
                {
                    _services.RemoveAt(i);
                    i--;
                }
            }
            // Outside test mode the short and full lists are emptied so the reload rebuilds them;
            // in test mode they are kept.
            if (!testFlag)
            {
                _servicesShortList.Clear();
                _localFullList.Clear();
            }
            GetServicesRelativelyBuyer(buyer);
        }

        /// <summary>
        /// Releases, closes and forgets the mutex, so the next test run creates a fresh one.
        /// </summary>
        private void ReleaseAmazonTuneInOnlyTestMutex()
        {
            if (_amazonTuneInOnlyTestMutex != null)
            {
                _amazonTuneInOnlyTestMutex.ReleaseMutex();
                _amazonTuneInOnlyTestMutex.Close();
                _amazonTuneInOnlyTestMutex = null;
            }
        }

        #region Expand Command

        private string _header;

        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                OnPropertyChanged("Header");
            }
        }
        private ICommand _expandedCommand;
        public ICommand ExpandedCommand
        {
            get
            {
                return _expandedCommand ?? (_expandedCommand = new RelayCommand((p) =>
                {
                    OnExpanded();
                }));
            }
        }
        /// <summary>
        /// Services becomes the full-list instance itself, so providers added to it later show up
        /// while expanded.
        /// </summary>
        private void OnExpanded()
        {
            _header = Common.Base_Close;
            _services = _localFullList;
            OnPropertyChanged("Header");
            OnPropertyChanged("Services");
        }
        private ICommand _collapseCommand;
        public ICommand CollapseCommand
        {
            get
            {
                return _collapseCommand ?? (_collapseCommand = new RelayCommand((p) =>
                {
                    OnCollapsed();
                }));
            }
        }
        /// <summary>
        /// Collapsing shows a new copy of the short list sorted by Index, so later changes to the
        /// short list do not appear until the next collapse or load.
        /// </summary>
        private void OnCollapsed()
        {
            _header = Common.Sources_MoreList_More;
            _services = new ObservableCollection<IServiceBase>(_servicesShortList.OrderBy(s => s.Index));
            OnPropertyChanged("Header");
            OnPropertyChanged("Services");
        }
        #endregion

        OtherSourceViewModel _otherSourceViewModel;
        /// <summary>
        /// Must run before OnDeviceSelected or OtherSourceBackCommand, which use _srcSpkVM and
        /// _wifiSourceInfo; each call adds another entry to the other-sources list.
        /// </summary>
        public void SetSourceSpkVM(SourceSpeakerViewModel srcSpkVM)
        {
            _srcSpkVM = srcSpkVM;
            _otherSourceViewModel = new OtherSourceViewModel(srcSpkVM);//OS 서비스 추가위치!!!!!!
            _otherMusicSrcServices.Add(_otherSourceViewModel);
            _srcSpkVM.SetOSVM(_otherSourceViewModel, this);
            _wifiSourceInfo = _srcSpkVM.GetWifiSourceInfo();
        }

        public IServiceBase OtherSourcesService
        {
            get { return _otherSourceViewModel; }
        }

        private bool _isOSGrouped;    //OS ws Group
        public bool IsOSGrouped
        {
            // Reports false whenever soundbar grouping is off, whatever the stored value.
            get
            {
                if (!IsOSSoundbarGrouped)
                    return false;
                return _isOSGrouped;
            }
            set
            {
                _isOSGrouped = value;
                OnPropertyChanged("IsOSGrouped");
            }
        }
        private bool _isOSSoundbarGrouped = true;    // Soundbar support
        public bool IsOSSoundbarGrouped
        {
            get { return _isOSSoundbarGrouped; }
            set
            {
                _isOSSoundbarGrouped = value;
                // Turning soundbar grouping off also clears _isOSGrouped, without raising
                // IsOSGrouped.
                if (!IsOSSoundbarGrouped)
                {
                    _isOSGrouped = IsOSSoundbarGrouped;
                }
                OnPropertyChanged("IsOSSoundbarGrouped");
            }
        }
        private bool _isOSSurround;   //OS ws Grouped for Surround
        public bool IsOSSurround
        {
            get { return _isOSSurround; }
            set
            {
                _isOSSurround = value;
                OnPropertyChanged("IsOSSurround");
            }
        }
        private ICommand _otherSourceBackCommand;
        public ICommand OtherSourceBackCommand
        {
            get
            {
                return _otherSourceBackCommand ?? (_otherSourceBackCommand = new RelayCommand((e) =>
                {
                    OnOtherSrcServices();
                }));
            }
        }
        /// <summary>
        /// Makes the first other-source entry current and lets the source speaker view model handle
        /// the back action.
        /// </summary>
        private void OnOtherSrcServices()
        {
            CurrentService = _otherMusicSrcServices.First();
            _srcSpkVM.OsBackBtnFunc();
            OnPropertyChanged("CurrentService");
        }

        public SourceSpeakerViewModel SpeakerSrcVM
        {
            get { return _srcSpkVM; }
        }

		private ICommand _deviceCommand;
        public ICommand DeviceCommand
        {
            get
            {
                return _deviceCommand ?? (_deviceCommand = new RelayCommand((e) =>
                {
                    OnDeviceSelected();
                }));
            }
        }

        public void SetLastSpkMode(string lastSpkMode)
        {
            _lastSpkMode = lastSpkMode;
        }
        /// <summary>
        /// Re-activates the current service when its command allows it; the notification is raised
        /// either way.
        /// </summary>
        public void SetWiFiMode()
        {
            if (CurrentService != null && CurrentService.ActivateCommand != null && CurrentService.ActivateCommand.CanExecute(null))
            {
                CurrentService.ActivateCommand.Execute(null);
            }
            OnPropertyChanged("CurrentService");
        }

        /// <summary>
        /// If the current speaker exists and this instance has no current service, that speaker's
        /// MyPC entry is made current first.
        /// </summary>
        public void OnDeviceSelected()
        {
            if(SpeakerListViewModel.getInstance().CurrentSpeaker as BaseSpeakerViewModel!=null && CurrentService == null)
            {
                var myPCService = ((SpeakerListViewModel.getInstance().CurrentSpeaker as BaseSpeakerViewModel).Sources).MyPcService;
                if(myPCService!=null)
                {
                    (SpeakerListViewModel.getInstance().CurrentSpeaker as BaseSpeakerViewModel).Sources.CurrentService = myPCService;
                }
            }

            // A missing current source or one of another type switches the speaker to the Wi-Fi
            // source, except when the last mode was already "wifi"; otherwise the current service
            // is activated.
            var source = _srcSpkVM.GetCurrentSource();
            if (source == null)
            {
                if (_lastSpkMode != "wifi")
                {
                    _srcSpkVM.ExecuteSetSourceCommand(_wifiSourceInfo);
                }
                else if (_lastSpkMode == "wifi")
                {
                    if (CurrentService != null && CurrentService.ActivateCommand != null && CurrentService.ActivateCommand.CanExecute(null))
                    {
                        CurrentService.ActivateCommand.Execute(null);
                    }
                    OnPropertyChanged("CurrentService");
                }
            }
            if (source != null)
            {
                if (source.SourceType != _wifiSourceInfo.SourceType)
                {
                    _srcSpkVM.ExecuteSetSourceCommand(_wifiSourceInfo);
                }
                else
                {
                    if (CurrentService != null && CurrentService.ActivateCommand != null && CurrentService.ActivateCommand.CanExecute(null))
                    {
                        CurrentService.ActivateCommand.Execute(null);
                    }
                    OnPropertyChanged("CurrentService");
                }
            }
        }

        /// <summary>
        /// False at construction; set true when a default provider arrives or when the full list is
        /// non-empty at load completion.
        /// </summary>
        public bool IsCpLoaded
        {
            get { return _isCpLoaded; }
            set
            {
                _isCpLoaded = value;
                OnPropertyChanged("IsCpLoaded");
            }
        }
    }
}
