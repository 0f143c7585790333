/*
 * Drives the main application window: it decides which of three panels (source details, add
 * speaker, connect to network) is shown and whether the menu is enabled, based on network
 * availability and how many speakers the speaker list holds. It also builds the search-source
 * drop-down from the current speaker's services and runs searches against it. It exposes lazily
 * created commands that open modal settings dialogs behind a transparent overlay, and it handles
 * maximize/restore, the tray icon, hiding and closing. The constructor subscribes to events on
 * Application.Current.MainWindow, so the main window must exist before this view model is built.
 * The speaker list view model created here is the shared source of Speakers, AllSpeakers, Hubs,
 * CurrentSpeaker and AlarmViewModel for every handler below.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Linq;

using MVVM.Base;
using WirelessAudio.DMS;
using WirelessAudio.DMS.ViewModels;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Devices;
using WirelessAudio.Resources;
using WirelessAudio.Services;
using WirelessAudio.Services._ChiefViewModels;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services.MyPC.ViewModels;
using WirelessAudio.Views.Menu.TermConditionView;
using WirelessAudio.Views.NetworkLost;
using WirelessAudio.Views.Settings;
using WirelessAudio.Views.SetupWizards;
using WirelessAudio.Views.TrayIcon;
using WirelessAudio.Views.TutorialView;
using WirelessAudio.Views.UserControls;
using Microsoft.Win32;
using Control = System.Windows.Controls.Control;
using WirelessAudio.Views.Settings.AlarmView;
using WirelessAudio.Services._PlayerViewModels;
using System.Windows.Controls;

namespace WirelessAudio.ViewModels
{
    public class MainApplicationViewModel : ViewModelBase
    {
        private readonly string _defaultTraySong = Common.Player_NoMusic;

        #region Fields

        #region Main Menu

        /// <summary>
        /// Tray icon view whose DataContext is this instance, so its bindings reach the commands
        /// below; CleanResource disposes it only when the application is actually closing.
        /// </summary>
        private readonly TrayIconView _trayMenu;
        /// <summary>
        /// Owned speaker list; its Speakers collection changes re-run the panel table, and its
        /// "CurrentSpeaker" change resets the search drop-down.
        /// </summary>
        private readonly SpeakerListViewModel _speakerListViewModel;
        private bool _isNowPlayingMode;
        /// <summary>
        /// Window placement captured on entering now-playing mode and reapplied on leaving it; it
        /// stays null until OnNowPlayingWindowStateCommand has run once.
        /// </summary>
        private WindowStateInfo _previousWindowState;
        /// <summary>
        /// Created once in the constructor and reused; OnAddSpeaker shows it modally while the
        /// connect-network panel is visible.
        /// </summary>
        private NetworkLostWindow _networkLostWindow;
        /// <summary>
        /// Supplied by the caller; CleanResource stops its current instance and OnDMSClick shows
        /// it.
        /// </summary>
        private readonly DMSApp _dmsApp;
        /// <summary>
        /// Starts false, and the constructor does not set it, so the menu stays disabled until the
        /// first speaker-collection or network-availability event.
        /// </summary>
        private bool _isMenuEnable = false;
        /// <summary>
        /// Together with the next two fields this forms one panel switch; every update below sets
        /// exactly one of the three to Visible and the other two to Collapsed.
        /// </summary>
        private Visibility _isSourceDeatilsVisible;
        private Visibility _isAddSpeakerViewVisible = Visibility.Collapsed;
        private Visibility _isConnectNetworkViewVisible = Visibility.Collapsed;
        public string _appVersion = "1.0.0";
        /// <summary>
        /// When true, the next ContentRendered or display-settings change marks each speaker's My
        /// PC source busy and its menu items unloaded; setting it back to false through the
        /// property clears the busy flag.
        /// </summary>
        private bool _isDMSAfterAddContents = false;

        #endregion

        #region Search

        /// <summary>
        /// Text sent by SearchCommand; while it is null or empty the command does nothing.
        /// </summary>
        private string _searchString = string.Empty;

        #endregion

        #region Services

        /// <summary>
        /// Drop-down items for search. Index 0 holds a placeholder with Index -1; OnDropDownOpened
        /// keeps that entry and rebuilds everything after it, and every reset in this class
        /// recreates it.
        /// </summary>
        private ObservableCollection<IServiceBase> _serviceList =
            new ObservableCollection<IServiceBase>()
                {
                    new DummySourceViewModel()
                        {
                            Index = -1
                        }
                };

        /// <summary>
        /// Selection captured when the drop-down opens, so OnDropDownClosed can put it back; it is
        /// cleared when the current speaker changes so a service of the previous speaker is never
        /// restored.
        /// </summary>
        private IServiceBase _oldSelectedService;
        private RelayCommand _dropDownOpenedCommand;

        private RelayCommand _dropDownClosedCommand;

        #endregion

        #region Speakers

        /// <summary>
        /// Entry chosen in the drop-down; each time the list is recreated it is pointed at the new
        /// placeholder.
        /// </summary>
        private IServiceBase _selectedServiceForSearch;

        #endregion

        #region Commands

        private ICommand _commandConnectNow;

        private ICommand _commandAddSpeaker;

        #endregion

        #region Others

        /// <summary>
        /// Created on first use by the WizardLauncher property.
        /// </summary>
        private WizardLauncher _wizardLauncher;

        #region Menu commands

        private ICommand _nowPlayingWindowStateCommand;

        private ICommand _defaultWindowStateCommand;

        private ICommand _addSpeakerCommand;

        private ICommand _tutorialCommand;
        private ICommand _showtutorialCommand;

        private ICommand _minimizeCommand;

        private ICommand _maximizeRestoreCommand;

        private ICommand _hideCommand;

        private ICommand _closeCommand;

        private ICommand _musicCommand;
        private ICommand _licenseCommand;
        private ICommand _frontLedCommand;
        private ICommand _deviceIDCommand;
        private ICommand _networkStatusCommand;
        private ICommand _soundFeedbackCommand;
        private ICommand _softwareAutoUpdateCommand;
        private ICommand _equalizerCommand;
        private ICommand _linkMateOutputCommand;
        private ICommand _soundbarNetworkStandbyCommand;
        private ICommand _appVersionCommand;
        private ICommand _onDMSClickCommand;
        private ICommand _contactQuavilorCommand;
        private ICommand _alarmCommand;
        private ICommand _sleepTimerCommand;
        private ICommand _termConditionCommand;
        private ICommand _editNameCommand;
        private ICommand _wirelessBandCommand;
        private ICommand _quavilorMultiroomCommand;

        #endregion

        private ICommand _searchCommand;

        #endregion

        #region Saved state of window

        /// <summary>
        /// Saved window bounds are static, so every instance shares them; OnMaximizeRestore writes
        /// them when maximizing and reads them back when restoring.
        /// </summary>
        private static double left = 0;

        private static double top = 0;

        private static double width = 0;

        private static double height = 0;

        /// <summary>
        /// True means the next OnMaximizeRestore call saves the bounds and maximizes; false means
        /// it restores the saved bounds.
        /// </summary>
        private static bool isNormal = true;

        #endregion

        #region Tray Icon

        private ICommand _showFAQ;
        /// <summary>
        /// Address handed to Process.Start by OnShowFAQ, which opens it with the shell's default
        /// handler.
        /// </summary>
        private String urlFAQ = "http://www.vendor-support.example/online/faqList.do#non";

        #endregion

        #region Render Screen
        /// <summary>
        /// Set to true by MainWindow_ContentRendered; bound views can use it to know the window has
        /// rendered at least once.
        /// </summary>
        private bool _screenRender = false;
        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// args go to the speaker list; dmsApp is kept for showing and stopping. After wiring the
        /// event handlers it applies the same panel table as OnSpeakersCollectionChanged, except
        /// that it leaves IsMenuEnabled at false.
        /// </summary>
        public MainApplicationViewModel(string[] args, DMSApp dmsApp)
        {
            // The list is recreated here even though the field initializer built one, so the
            // instance always starts with a fresh placeholder at index 0.
            _serviceList = new ObservableCollection<IServiceBase>()
                                 {
                                     new DummySourceViewModel()
                                         {
                                             Index = -1
                                         }
                                 };

            // Goes through the property so the initial placeholder selection raises a change
            // notification.
            SelectedServiceForSearch = _serviceList.First();
            
            _trayMenu = new TrayIconView
                                 {
                                     DataContext = this
                                 };

            _speakerListViewModel = new SpeakerListViewModel(args);

            _dmsApp = dmsApp;

            _networkLostWindow = new NetworkLostWindow(this);

            // IsMaxmimazeState has no backing field, so the StateChanged handler raises its
            // notification whenever the window is maximized, restored or minimized.
            Application.Current.MainWindow.StateChanged += new EventHandler(MainWindow_StateChanged);

            // The same handler is attached to SystemEvents.DisplaySettingsChanged below, so the
            // resolution check and the My PC reset also rerun when the display changes.
            Application.Current.MainWindow.ContentRendered += new EventHandler(MainWindow_ContentRendered);

            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;

            // Adding or removing a speaker recomputes the visible panel and the menu state.
            _speakerListViewModel.Speakers.CollectionChanged += OnSpeakersCollectionChanged;

            // Watches the speaker list for a change of current speaker, which resets the search
            // source list.
            _speakerListViewModel.PropertyChanged += CurrentSpeaker_PropertyChanged;

            SystemEvents.DisplaySettingsChanged += MainWindow_ContentRendered;

            // Example: network up with 0 speakers shows the add-speaker panel; network up with 2
            // speakers shows source details; network down shows connect-network regardless of the
            // speaker count.
            if ((NetworkInterface.GetIsNetworkAvailable()))
            {
                if (_speakerListViewModel.Speakers.Count == 0)
                {
                    IsSourceDetailsVisible = Visibility.Collapsed;
                    IsAddSpeakerViewVisible = Visibility.Visible;
                    IsConnectNetworkViewVisible = Visibility.Collapsed;
                }
                else
                {
                    IsSourceDetailsVisible = Visibility.Visible;
                    IsAddSpeakerViewVisible = Visibility.Collapsed;
                    IsConnectNetworkViewVisible = Visibility.Collapsed;
                }
            }
            else
            {
                IsSourceDetailsVisible = Visibility.Collapsed;
                IsAddSpeakerViewVisible = Visibility.Collapsed;
                IsConnectNetworkViewVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// Runs on first render and on every display-settings change. It applies the pending My PC
        /// reset, sets ScreenRender, and warns when the primary screen is smaller than 1280x720.
        /// </summary>
        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            // Marks each My PC source busy and flags every menu item as not loaded so the contents
            // are fetched again after DMS content was added; speakers that are not
            // BaseSpeakerViewModel, or that have no My PC service, are skipped.
            if (_isDMSAfterAddContents == true)
            {
                foreach (IDevice speaker in _speakerListViewModel.Speakers)
                {
                    BaseSpeakerViewModel baseDevice = speaker as BaseSpeakerViewModel;
                    if (baseDevice != null)
                    {
                        if (baseDevice.Sources.MyPcService != null)
                        {
                            MyPcSourceViewModel myPcSourceSource =
                            baseDevice.Sources.MyPcService as MyPcSourceViewModel;
                            if (myPcSourceSource != null)
                            {
                                myPcSourceSource.IsBusy = true;
                                foreach (MyPcBaseMenuItem mpcbmi in myPcSourceSource.ServiceItems)
                                {
                                    mpcbmi.IsLoaded = false;
                                }
                            }
                        }
                    }
                }
            }
            ScreenRender = true;

            // Only the primary screen is checked, whatever monitor the window is on.
            System.Drawing.Rectangle screenBounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            // Right minus Left is the width and Bottom minus Top the height. Example: 1366x768
            // passes; 1024x768 fails on width (1024 < 1280) and shows the notice; 1280x720 exactly
            // passes.
            if (screenBounds.Right - screenBounds.Left < 1280 || screenBounds.Bottom - screenBounds.Top < 720)
            {
                string message = string.Format(Common.SCREEN_RESOLUTION, 1280, 720);
                // Toast notice with an Ok action and a 5000 value as its last argument; it appears
                // on each qualifying render or display change.
                PopUpFactory.CreateToastMessagePopUp(new PopUpModel(Common.Base_NOTICE, message), EPopUpActions.Ok, null, 5000);
            }
        }

        /// <summary>
        /// Reacts only to the "CurrentSpeaker" property. It points the playlist queue view at the
        /// new speaker's MAC, then discards the search sources of the previous speaker.
        /// </summary>
        private void CurrentSpeaker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e != null)
            {
                if (e.PropertyName.Equals("CurrentSpeaker"))
                {
                    IDevice cs = _speakerListViewModel.CurrentSpeaker;
                    if ((_speakerListViewModel != null) && (cs != null))
                    {
                        MyPcPlaylists.Instance.ChangeQueueView(cs.SpeakerMAC);
                        if (_serviceList.Count > 0)
                        {
                            _oldSelectedService = null;
                            // A new collection is assigned to the field rather than clearing the
                            // old one, so "ServiceList" is raised below to make bindings pick up
                            // the new instance.
                            _serviceList = new ObservableCollection<IServiceBase>()
                                 {
                                     new DummySourceViewModel()
                                         {
                                             Index = -1
                                         }
                                 };

                            // Selection moves to the new placeholder so it does not keep a service
                            // that belongs to the old speaker.
                            SelectedServiceForSearch = _serviceList.First();
                            OnPropertyChanged("ServiceList");
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Re-evaluates the panel table on every change to the speaker collection. The network is
        /// checked first, so an offline machine shows the connect-network panel even when speakers
        /// are listed. The menu is enabled only while online with at least one speaker.
        /// </summary>
        private void OnSpeakersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if ((NetworkInterface.GetIsNetworkAvailable()))
            {
                if (_speakerListViewModel.Speakers.Count == 0)
                {
                    IsSourceDetailsVisible = Visibility.Collapsed;
                    IsAddSpeakerViewVisible = Visibility.Visible;
                    IsConnectNetworkViewVisible = Visibility.Collapsed;
                    IsMenuEnabled = false;
                }
                else
                {
                    IsSourceDetailsVisible = Visibility.Visible;
                    IsAddSpeakerViewVisible = Visibility.Collapsed;
                    IsConnectNetworkViewVisible = Visibility.Collapsed;
                    IsMenuEnabled = true;
                }
            }
            else
            {
                IsSourceDetailsVisible = Visibility.Collapsed;
                IsAddSpeakerViewVisible = Visibility.Collapsed;
                IsConnectNetworkViewVisible = Visibility.Visible;
                IsMenuEnabled = false;
            }
        }

        /// <summary>
        /// Same table as OnSpeakersCollectionChanged, but it takes availability from the event
        /// argument instead of polling the network interface.
        /// </summary>
        void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {

            if (e.IsAvailable == true)
            {
                if (_speakerListViewModel.Speakers.Count == 0)
                {
                    IsSourceDetailsVisible = Visibility.Collapsed;
                    IsAddSpeakerViewVisible = Visibility.Visible;
                    IsConnectNetworkViewVisible = Visibility.Collapsed;
                    IsMenuEnabled = false;
                }
                else
                {
                    IsSourceDetailsVisible = Visibility.Visible;
                    IsAddSpeakerViewVisible = Visibility.Collapsed;
                    IsConnectNetworkViewVisible = Visibility.Collapsed;
                    IsMenuEnabled = true;
                }
            }
            else
            {
                IsSourceDetailsVisible = Visibility.Collapsed;
                IsAddSpeakerViewVisible = Visibility.Collapsed;
                IsConnectNetworkViewVisible = Visibility.Visible;
                IsMenuEnabled = false;
            }
        }



        #endregion Constructor

        #region Properties

        /// <summary>
        /// Each setter in this group raises its notification on every assignment, even when the
        /// value has not changed.
        /// </summary>
        public bool IsMenuEnabled
        {
            get
            {
                return _isMenuEnable;
            }

            set
            {
                _isMenuEnable = value;
                OnPropertyChanged("IsMenuEnabled");
            }
        }

        public Visibility IsSourceDetailsVisible
        {
            get
            {
                return _isSourceDeatilsVisible;
            }

            set
            {
                _isSourceDeatilsVisible = value;
                OnPropertyChanged("IsSourceDetailsVisible");
            }
        }

        public Visibility IsAddSpeakerViewVisible
        {
            get
            {
                return _isAddSpeakerViewVisible;
            }

            set
            {
                _isAddSpeakerViewVisible = value;
                OnPropertyChanged("IsAddSpeakerViewVisible");
            }
        }

        public Visibility IsConnectNetworkViewVisible
        {
            get
            {
                return _isConnectNetworkViewVisible;
            }

            set
            {
                _isConnectNetworkViewVisible = value;
                OnPropertyChanged("IsConnectNetworkViewVisible");
            }
        }
        /* to hide the music menu item*/
        private Visibility _isMusicVisible = Visibility.Collapsed;
        /// <summary>
        /// The getter forces Collapsed whenever the current speaker has a current service whose
        /// name differs from the My PC title; otherwise it returns the last stored value. A value
        /// set to Visible therefore only shows while the current service is My PC or absent.
        /// </summary>
        public Visibility IsMusicAvailable
        {
            get
            {
                BaseSpeakerViewModel curSpeaker = _speakerListViewModel.CurrentSpeaker as BaseSpeakerViewModel;
                if (curSpeaker != null && (curSpeaker.Sources != null) && (curSpeaker.Sources.CurrentService != null) && (!curSpeaker.Sources.CurrentService.ServiceName.Equals(Common.Title_MyPC)))
                {
                    _isMusicVisible = Visibility.Collapsed;
                }
                return _isMusicVisible;
            }
            set
            {
                _isMusicVisible = value;
                OnPropertyChanged("IsMusicAvailable");
            }
        }

        /// <summary>
        /// Setting false clears IsBusy on every speaker's My PC source. Setting true only records
        /// the flag; the busy marking happens on the next ContentRendered, and IsLoaded on the
        /// items is not touched here.
        /// </summary>
        public bool IsDMSAfterAddContents
        {
            get
            {
                return _isDMSAfterAddContents;
            }
            set
            {
                _isDMSAfterAddContents = value;
                if (_isDMSAfterAddContents == false)
                {
                    foreach (IDevice speaker in _speakerListViewModel.Speakers)
                    {
                        BaseSpeakerViewModel baseDevice = speaker as BaseSpeakerViewModel;
                        if (baseDevice != null)
                        {
                            if (baseDevice.Sources.MyPcService != null)
                            {
                                MyPcSourceViewModel myPcSourceSource =
                                baseDevice.Sources.MyPcService as MyPcSourceViewModel;
                                if (myPcSourceSource != null)
                                {
                                    myPcSourceSource.IsBusy = false;
                                }
                            }
                        }
                    }
                }
                OnPropertyChanged("IsDMSAfterAddContents");
            }
        }


        /// <summary>
        /// Created on first access and cached; the null second argument means no can-execute check
        /// is supplied, the same for the other RelayCommands here that pass null.
        /// </summary>
        public ICommand CommandConnectNow
        {
            get
            {
                return _commandConnectNow ?? (_commandConnectNow = new RelayCommand(e => OnCommandConnectNow(), null));
            }
        }

        private void OnCommandConnectNow()
        {
            // Opens the Windows Network Connections control panel applet so the user can connect
            // to a network.
            Process.Start("ncpa.cpl");
        }

        /// <summary>
        /// Shares OnAddSpeaker with AddSpeakerCommand, so both bindings behave the same.
        /// </summary>
        public ICommand CommandAddSpeaker
        {
            get
            {
                return _commandAddSpeaker ??
                       (_commandAddSpeaker = new RelayCommand(e => OnAddSpeaker(), null));
            }
        }

        public bool IsNowPlayingMode
        {
            get
            {
                return _isNowPlayingMode;
            }

            set
            {
                _isNowPlayingMode = value;
                OnPropertyChanged("IsNowPlayingMode");
            }
        }

        /// <summary>
        /// Combines the version label resource, three spaces and SettingsViewModel.AppVersion; no
        /// change notification is raised for it.
        /// </summary>
        public string AppVersion
        {
            get
            {
                return Common.Menu_SW_Version + "   " + SettingsViewModel.AppVersion;
            }
        }

        public string SearchString
        {
            get
            {
                return _searchString;
            }

            set
            {
                _searchString = value;
                OnPropertyChanged("SearchString");
            }
        }

        public SpeakerListViewModel SpeakerListViewModel
        {
            get
            {
                return _speakerListViewModel;
            }
        }

        public ObservableCollection<IServiceBase> ServiceList
        {
            get { return _serviceList; }
            set
            {
                _serviceList = value;
                OnPropertyChanged("ServiceList");
            }
        }

        #region DropDownOpened / DropDownClosed Commands

        /// <summary>
        /// Builds the command on first read; the setter lets a binding or caller replace it.
        /// </summary>
        public RelayCommand DropDownOpenedCommand
        {
            get
            {
                if (_dropDownOpenedCommand == null)
                {
                    _dropDownOpenedCommand = new RelayCommand(OnDropDownOpened);
                }
                return _dropDownOpenedCommand;
            }
            set
            {
                _dropDownOpenedCommand = value;
            }
        }

        public RelayCommand DropDownClosedCommand
        {
            get
            {
                if (_dropDownClosedCommand == null)
                {
                    _dropDownClosedCommand = new RelayCommand(OnDropDownClosed);
                }
                return _dropDownClosedCommand;
            }
            set
            {
                _dropDownClosedCommand = value;
            }
        }

        /// <summary>
        /// Puts the snapshot from OnDropDownOpened back when the selection is null or is still that
        /// same service, then raises the notification so the drop-down shows it again. A different
        /// service picked by the user is left in place, and nothing happens when no snapshot
        /// exists.
        /// </summary>
        private void OnDropDownClosed(object param)
        {
            if (_oldSelectedService != null)
            {
                if (_selectedServiceForSearch == null || _oldSelectedService.Equals(_selectedServiceForSearch))
                {
                    // Writes the field directly and notifies afterwards, instead of going through
                    // the setter.
                    _selectedServiceForSearch = _oldSelectedService;
                    OnPropertyChanged("SelectedServiceForSearch");
                }
            }
        }

        /// <summary>
        /// Rebuilds the source list each time the drop-down opens. Order: the placeholder at index
        /// 0, then signed-in services from ServicesFullList, then the My PC service, then the DMS
        /// services with My PC removed so it is not listed twice. SearchCommand also calls this.
        /// </summary>
        private void OnDropDownOpened(object param)
        {
            _oldSelectedService = _selectedServiceForSearch;
            int len = ServiceList.Count;

            // Removes from the end down to index 1 so indices do not shift while removing and the
            // placeholder stays. Example: with 4 items it removes index 3, 2 and 1.
            for (int i = len - 1; i > 0; i--)
            {
                ServiceList.RemoveAt(i);
            }

            if (_speakerListViewModel.CurrentSpeaker is BaseSpeakerViewModel)
            {
                BaseSpeakerViewModel curSpeaker = _speakerListViewModel.CurrentSpeaker as BaseSpeakerViewModel;
                // Copies the service list so that adding to ServiceList does not iterate the
                // speaker's own collection.
                List<IServiceBase> services =
                    curSpeaker.Sources.ServicesFullList.ToList();
                foreach (IServiceBase service in services)
                {
                    // Only services the user is signed in to can be searched; the others are
                    // skipped.
                    if (service.IsSignIn)
                    {
                        ServiceList.Add(service);
                    }
                }

                if (curSpeaker.Sources.MyPcService != null)
                {
                    ServiceList.Add(curSpeaker.Sources.MyPcService);
                }

                List<IServiceBase> dmsServices =
                    curSpeaker.Sources.DMSServices.ToList();

                if (curSpeaker.Sources.MyPcService != null)
                {
                    // List.Remove drops only the first occurrence of the My PC service from the
                    // copy.
                    dmsServices.Remove(curSpeaker.Sources.MyPcService);
                }

                foreach (IServiceBase service in dmsServices)
                {
                    ServiceList.Add(service);
                }
            }
            else
            {
                // If the current speaker is not a BaseSpeakerViewModel, the list is replaced
                // through the setter with a placeholder-only collection.
                ServiceList = new ObservableCollection<IServiceBase>() 
                                { new DummySourceViewModel() { Index = -1 } };
            }

            OnPropertyChanged("ServiceList");
        }

        /// <summary>
        /// Bound to the drop-down selection; SearchCommand reads it to choose which services to
        /// query.
        /// </summary>
        public IServiceBase SelectedServiceForSearch
        {
            get
            {
                return _selectedServiceForSearch;
            }
            set
            {
                _selectedServiceForSearch = value;
                OnPropertyChanged("SelectedServiceForSearch");
            }
        }

        #endregion

        public ObservableCollection<IDevice> AllSpeakers
        {
            get { return _speakerListViewModel.AllSpeakers; }
        }

        public ObservableCollection<IDevice> Speakers
        {
            get { return _speakerListViewModel.Speakers; }
        }

        /// <summary>
        /// Returns the shared tray model instance, not a per-window object.
        /// </summary>
        public TryIconModel Model
        {
            get { return TryIconModel.Instance; }
        }

        /// <summary>
        /// The launcher is built on first use with the speaker list and reused for the tutorial,
        /// add-speaker and setup guide flows.
        /// </summary>
        public WizardLauncher WizardLauncher
        {
            get
            {
                return _wizardLauncher ?? (_wizardLauncher = new WizardLauncher(_speakerListViewModel));
            }
        }

        /// <summary>
        /// Read live from the main window's state on each get; there is no stored value behind it.
        /// </summary>
        public bool IsMaxmimazeState
        {
            get
            {
                return Application.Current.MainWindow.WindowState == WindowState.Maximized;
            }
        }

        #endregion

        #region Commands

        #region Tutorial

        private void OnTutorial()
        {
            TutorialView dialog = new TutorialView();
            dialog.ShowDialog();
        }

        private void OnShowTutorial()
        {
            // Opens the wizard at the Wi-Fi tutorial slide, as opposed to OnTutorial, which opens
            // the separate tutorial dialog.
            WizardLauncher.Show(SlideTypes.MenuSingleSpeaker_WiFiTutorialSlide);
        }

        #endregion

        #region Minimize

        /// <summary>
        /// The command parameter is expected to be the window to minimize; it is cast with as, so a
        /// non-Window parameter reaches MinimizeWindow as null.
        /// </summary>
        private void OnMinimize(object obj)
        {
            System.Windows.SystemCommands.MinimizeWindow(obj as Window);
        }

        #endregion

        #region MaximizeRestore

        /// <summary>
        /// Toggles on the static isNormal flag, not on the window's current state. Example: a
        /// window at (100, 50) sized 800x600 is saved, moved to (0, 0) and sized to the primary
        /// screen's working area (the area excluding the taskbar); the next call puts back (100,
        /// 50) and 800x600.
        /// </summary>
        private void OnMaximizeRestore(object obj)
        {
            Window wnd = obj as Window;
            if (wnd != null)
            {
                if (isNormal)
                {
                    left = wnd.Left;
                    top = wnd.Top;
                    width = wnd.Width;
                    height = wnd.Height;
                    wnd.Left = 0;
                    wnd.Top = 0;
                    // Sizing to WorkingArea before setting WindowState keeps the window from
                    // covering the taskbar.
                    wnd.Width = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
                    wnd.Height = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
                    isNormal = false;
                    // The state is set on Application.Current.MainWindow, while the bounds above
                    // were set on the window passed as the parameter.
                    Application.Current.MainWindow.WindowState = WindowState.Maximized;
                    OnPropertyChanged("IsMaxmimazeState");
                }
                else
                {
                    wnd.Left = left;
                    wnd.Top = top;
                    wnd.Width = width;
                    wnd.Height = height;
                    isNormal = true;
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                    OnPropertyChanged("IsMaxmimazeState");
                }
            }
        }

        #endregion

        #region Close

        /// <summary>
        /// Always stops the current DMS instance. It disposes the tray icon and shuts the
        /// application down only while MainViewModel.Instance.IsClosing is set; otherwise the
        /// application keeps running.
        /// </summary>
        public void CleanResource()
        {

            _dmsApp.StopCurrentInstance();

            if (MainViewModel.Instance.IsClosing)
            {
                if (_trayMenu != null)
                {
                    _trayMenu.Dispose();
                }

                Application.Current.Shutdown();
            }
        }


        private void OnCloseExecute()
        {
            // Asks a Yes/No question; CleanResource is passed as the popup's action and nothing is
            // passed for the other callback, so shutdown goes through the popup's response
            // handling rather than running directly here.
            PopUpFactory.CreateQuestionDialogPopUp(
                new PopUpModel(
                    Common.Menu_Settings_QuavilorMultiroom,
                    Common.HTS_SID_WANT_TO_EXIT),
                EPopUpActions.Yes | EPopUpActions.No,
                () =>
                {
                    CleanResource();
                }, null);
        }

        #endregion

        #region Hide

        private void OnHideCommandExecute(object obj)
        {
            // Hides the window instead of closing it; OnTrayIconDoubleClickCommand shows it again.
            Application.Current.MainWindow.Hide();
        }

        #endregion

        #endregion Commands

        #region Settings

        /// <summary>
        /// The settings dialogs below follow one pattern: show the transparent overlay, open the
        /// dialog modally, and close the overlay once ShowDialog returns, so the overlay covers the
        /// main window for as long as the dialog is open.
        /// </summary>
        private void OnLicenseWindow()
        {
            SetingsDialogWindow dialog = new SetingsDialogWindow
            {
                Title = Common.Menu_OpenSourceLicenses,
                DataContext = new SettingsViewModel(SpeakeSettingsState.OpenSourceLicenses)
            };
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
            dialog.ShowDialog();
            PopUpFactory.TransparentWindowClose();
        }

        private void OnFrontLed()
        {
            SetingsDialogWindow dialog = new SetingsDialogWindow { Title = Common.Menu_Settings_SpeakerSettings_FrontLED };
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
            dialog.DataContext = new SettingsViewModel(SpeakerListViewModel.AllSpeakers, SpeakeSettingsState.FrontLed);

            dialog.ShowDialog();

            PopUpFactory.TransparentWindowClose();
        }

        private void OnDeviceID()
        {
            SetingsDialogWindow dialog = new SetingsDialogWindow { Title = Common.Menu_Settings_Support_DeviceID };
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
            dialog.DataContext = new SettingsViewModel(SpeakerListViewModel.AllSpeakers, SpeakeSettingsState.DeviceID);

            dialog.ShowDialog();
            PopUpFactory.TransparentWindowClose();
        }

        private void OnNetworkStatus()
        {
            SetingsDialogWindow dialog = new SetingsDialogWindow { Title = Common.Menu_Settings_NetworkStatus };
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
            dialog.DataContext = new SettingsViewModel(SpeakerListViewModel.AllSpeakers, SpeakeSettingsState.NetworkStatus);

            dialog.ShowDialog();
            PopUpFactory.TransparentWindowClose();
        }

        private void OnSoundFeedback()
        {
            SetingsDialogWindow dialog = new SetingsDialogWindow { Title = Common.Menu_Settings_SpeakerSettings_SoundFeedback };
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
            dialog.DataContext = new SettingsViewModel(SpeakerListViewModel.AllSpeakers, SpeakeSettingsState.SoundFeedback);

            dialog.ShowDialog();
            PopUpFactory.TransparentWindowClose();
        }

        /// <summary>
        /// Unlike its neighbours, this dialog opens without the transparent overlay.
        /// </summary>
        private void SoftwareAutoUpdate()
        {
            SetingsDialogWindow dialog = new SetingsDialogWindow { Title = Common.Menu_Settings_SpeakerSettings_SoftwareAutoUpdate };
            dialog.DataContext = new SettingsViewModel(SpeakerListViewModel.AllSpeakers, SpeakeSettingsState.SoftwareAutoUpdate);

            dialog.ShowDialog();
        }

        /// <summary>
        /// Opens only when Speakers has at least one entry, although the dialog is given
        /// AllSpeakers; with no speakers the command does nothing.
        /// </summary>
        private void ShowEqualizer()
        {
            if (SpeakerListViewModel.Speakers.Count > 0)
            {
                SetingsDialogWindow dialog = new SetingsDialogWindow { Title = Common.Menu_Settings_Device_Settings_Equalizer };
                PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
                dialog.DataContext = new SettingsViewModel(SpeakerListViewModel.AllSpeakers, SpeakeSettingsState.Equalizer);

                dialog.ShowDialog();
                PopUpFactory.TransparentWindowClose();
            }
        }

        private void OnLinkMateOutput()
        {
            SetingsDialogWindow dialog = new SetingsDialogWindow { Title = Common.Menu_Settings_SpeakerSettings_LinkMateOutput };
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);

            dialog.DataContext = new SettingsViewModel(SpeakerListViewModel.AllSpeakers, SpeakeSettingsState.LinkMateOutput);

            dialog.ShowDialog();
            PopUpFactory.TransparentWindowClose();
        }

        private void OnSoundbarNetworkStandby()
        {
            SetingsDialogWindow dialog = new SetingsDialogWindow { Title = Common.Menu_Settings_SpeakerSettings_SoundbarNetwordStandby };
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);

            dialog.DataContext = new SettingsViewModel(SpeakerListViewModel.AllSpeakers, SpeakeSettingsState.SoundbarNetworkStandby);
            dialog.ShowDialog();
            PopUpFactory.TransparentWindowClose();
        }

        private void OnAppVersion()
        {
            SetingsDialogWindow dialog = new SetingsDialogWindow { Title = Common.Menu_Settings_AppVersionTitle };
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
            // Passes Speakers instead of AllSpeakers, unlike the other speaker settings dialogs.
            dialog.DataContext = new SettingsViewModel(Speakers, SpeakeSettingsState.AppVersion);

            dialog.ShowDialog();
            PopUpFactory.TransparentWindowClose();
        }

        /// <summary>
        /// Kept as one instance and refilled on each opening, so SpeakerHub always returns the same
        /// collection object.
        /// </summary>
        private ObservableCollection<IDevice> _speakerhub = new ObservableCollection<IDevice>();

        public ObservableCollection<IDevice> SpeakerHub
        {
            get
            {
                return _speakerhub;
            }
        }

        /// <summary>
        /// Refills the combined list, speakers first and then hubs, before opening the multiroom
        /// settings dialog with it. Example: 2 speakers and 1 hub give 3 entries in that order.
        /// </summary>
        private void OnQuavilorMultiroomCommand()
        {
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
            _speakerhub.Clear();

            foreach (IDevice speaker in _speakerListViewModel.Speakers)
            {
                _speakerhub.Add(speaker);
            }

            if (_speakerListViewModel.Hubs.Count > 0)
            {
                foreach (IDevice hub in _speakerListViewModel.Hubs)
                {
                    _speakerhub.Add(hub);
                }
            }

            SetingsDialogWindow dialog = new SetingsDialogWindow { Title = Common.Menu_Quavilor_Multiroom };
            dialog.DataContext = new SettingsViewModel(SpeakerHub, SpeakeSettingsState.QuavilorMultiroom);
            dialog.ShowDialog();
            PopUpFactory.TransparentWindowClose();
        }

        private void OnAlarm()
        {
            // 선택 
            if (_speakerListViewModel != null &&
                _speakerListViewModel.AlarmViewModel != null &&
                _speakerListViewModel.AlarmViewModel.Alarms != null)
            {
                // The lambda assigns false and yields false, so Any never finds a match and visits
                // every alarm, which clears IsSelected on all of them before the window opens.
                _speakerListViewModel.AlarmViewModel.Alarms.Any(a => a.IsSelected = false);
            }

            if (_speakerListViewModel != null)
            {
                // The window is bound to the shared AlarmViewModel rather than a new one, so alarm
                // data persists between openings; this dialog opens without the overlay.
                AlarmWindow dialog = new AlarmWindow
                {
                    Title = Common.Menu_Settings_Clock_Alarm,
                    DataContext = _speakerListViewModel.AlarmViewModel
                };

                dialog.ShowDialog();
            }
        }
        private void OnSleepTimer()
        {
            SetingsDialogWindow dialog = new SetingsDialogWindow { Title = Common.Menu_Settings_Clock_SleepTimer };
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
            dialog.DataContext = new SettingsViewModel(_speakerListViewModel.AllSpeakers, SpeakeSettingsState.SleepTimer);
            dialog.ShowDialog();
            PopUpFactory.TransparentWindowClose();
        }

        private void OnTermConditions()
        {
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
            TermConditionWindow dialog = new TermConditionWindow { Title = Common.Menu_Settings_Device_Settings_Term };
            // The DataContext is the AllSpeakers collection itself, not a settings view model.
            dialog.DataContext = AllSpeakers;
            dialog.ShowDialog();
            PopUpFactory.TransparentWindowClose();
        }

        private void OnEditName()
        {
            SetingsDialogWindow dialog = new SetingsDialogWindow { Title = Common.Menu_Settings_Device_Settings_EditName };
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
            dialog.DataContext = new SettingsViewModel(SpeakerListViewModel.AllSpeakers, SpeakeSettingsState.EditSpeakerName);
            dialog.ShowDialog();
            PopUpFactory.TransparentWindowClose();
        }

        private void OnWirelessBand()
        {
            SetingsDialogWindow dialog = new SetingsDialogWindow { Title = Common.Menu_Settings_Device_Settings_HUB };
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
            // Bound to Hubs only, so the wireless band dialog lists hubs but not speakers.
            dialog.DataContext = new SettingsViewModel(SpeakerListViewModel.Hubs, SpeakeSettingsState.HubWirelessBand);
            dialog.ShowDialog();
            PopUpFactory.TransparentWindowClose();
        }

        /// <summary>
        /// Shows the overlay, hides the skip control and shows its inverse on the DMS settings
        /// singleton, then shows the DMS. Once ShowDMS returns, the My PC player is taken out of
        /// busy state and rewound to position 0.
        /// </summary>
        private void OnDMSClick()
        {
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
            SpeakerLocator spLocator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
            // The cast yields null when the current player is not a My PC player, and the reset
            // below is then skipped.
            MyPcPlayerViewModel player = spLocator.CurrentPlayer as MyPcPlayerViewModel;
            if (DMSSettingsViewModel.Instance != null)
            {
                DMSSettingsViewModel.Instance.SkipVisibility = Visibility.Collapsed;
                DMSSettingsViewModel.Instance.InvertSkipVisibility = Visibility.Visible;
            }

            _dmsApp.ShowDMS();

            if (player != null)
            {
                player.IsBusy = false;
                player.TrackPosition = 0;
            }
        }

        private void OnShowFAQ()
        {
            System.Diagnostics.Process.Start(urlFAQ);
        }

        private void OnContactQuavilor()
        {
            SetingsDialogWindow dialog = new SetingsDialogWindow { Title = Common.Menu_Settings_Support_ContactQuavilor };
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
            dialog.DataContext = new SettingsViewModel(SpeakeSettingsState.ContactQuavilor);

            dialog.ShowDialog();
            PopUpFactory.TransparentWindowClose();
        }

        #endregion

        #region Connect now

        #endregion

        #region Add Speaker

        /// <summary>
        /// The choice follows the visible panel, not a fresh network check: while the
        /// connect-network panel shows, the network-lost dialog opens modally behind the overlay;
        /// otherwise the Wi-Fi setup wizard starts.
        /// </summary>
        private void OnAddSpeaker()
        {
            if (IsConnectNetworkViewVisible == Visibility.Visible && _networkLostWindow != null)
            {
                PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
                _networkLostWindow.ShowDialog();
                PopUpFactory.TransparentWindowClose();
            }
            else
            {
                WizardLauncher.Show(SlideTypes.SingleSpeaker_WiFiAudioInitialSetup);
            }
        }

        #endregion

        #region NowPlaying Commands

        /// <summary>
        /// The window state must be captured before the mode flag flips, because
        /// OnDefaultWindowStateCommand reapplies it; the now-playing command has to run before the
        /// default one.
        /// </summary>
        private void OnNowPlayingWindowStateCommand(object param)
        {
            _previousWindowState = WindowStateInfo.Current;
            IsNowPlayingMode = true;
        }

        /// <summary>
        /// Reapplies the placement saved on entering now-playing mode, then clears the flag.
        /// </summary>
        private void OnDefaultWindowStateCommand()
        {
            _previousWindowState.ApplyToMainWindow();
            IsNowPlayingMode = false;
        }

        #endregion

        #region Public commands

        /// <summary>
        /// Uses Command, which passes the binding parameter through, unlike the RelayCommands that
        /// ignore theirs.
        /// </summary>
        public ICommand NowPlayingWindowStateCommand
        {
            get
            {
                return _nowPlayingWindowStateCommand ??
                       (_nowPlayingWindowStateCommand = new Command(OnNowPlayingWindowStateCommand));
            }
        }

        public ICommand DefaultWindowStateCommand
        {
            get
            {
                return _defaultWindowStateCommand ??
                       (_defaultWindowStateCommand = new RelayCommand(e => OnDefaultWindowStateCommand(), null));
            }
        }

        public ICommand AddSpeakerCommand
        {
            get
            {
                return _addSpeakerCommand ??
                       (_addSpeakerCommand = new RelayCommand(e => OnAddSpeaker(), null));
            }
        }

        public ICommand TutorialCommand
        {
            get
            {
                return _tutorialCommand ??
                       (_tutorialCommand = new RelayCommand(e => OnTutorial(), null));
            }
        }

        public ICommand ShowTutorialCommand
        {
            get
            {
                return _showtutorialCommand ??
                       (_showtutorialCommand = new RelayCommand(e => OnShowTutorial(), null));
            }
        }

        private ICommand _showSetupGuideCommand;

        // The wizard from its default first slide: the automatic search, hub detection and the setup guide.
        public ICommand ShowSetupGuideCommand
        {
            get { return _showSetupGuideCommand ?? (_showSetupGuideCommand = new RelayCommand(e => WizardLauncher.Show(), null)); }
        }

        public ICommand MinimizeCommand
        {
            get { return _minimizeCommand ?? (_minimizeCommand = new Command(OnMinimize)); }
        }

        /// <summary>
        /// The binding must pass the window as the command parameter; see OnMaximizeRestore.
        /// </summary>
        public ICommand MaximizeRestoreCommand
        {
            get { return _maximizeRestoreCommand ?? (_maximizeRestoreCommand = new Command(OnMaximizeRestore)); }
        }

        public ICommand HideCommand
        {
            // Forwards the parameter, although OnHideCommandExecute always hides the main window
            // whatever it is.
            get { return _hideCommand ?? (_hideCommand = new RelayCommand(e => OnHideCommandExecute(e), null)); }
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new RelayCommand(e => OnCloseExecute(), null)); }
        }

        public ICommand MusicCommand
        {
            get
            {
                return _musicCommand ??
                       (_musicCommand = new RelayCommand(e => System.Windows.MessageBox.Show("Music command in MainApplicationViewModel is not implemented."), null));
            }
        }

        public ICommand LicenseCommand
        {
            get
            {
                return _licenseCommand ??
                       (_licenseCommand = new RelayCommand(e => OnLicenseWindow(), null));
            }
        }

        public ICommand FrontLedCommand
        {
            get
            {
                return _frontLedCommand ??
                       (_frontLedCommand = new RelayCommand(e => OnFrontLed(), null));
            }
        }

        public ICommand DeviceIDCommand
        {
            get
            {
                return _deviceIDCommand ??
                       (_deviceIDCommand = new RelayCommand(e => OnDeviceID(), null));
            }
        }

        public ICommand NetworkStatusCommand
        {
            get
            {
                return _networkStatusCommand ??
                       (_networkStatusCommand = new RelayCommand(e => OnNetworkStatus(), null));
            }
        }

        public ICommand SoundFeedbackCommand
        {
            get
            {
                return _soundFeedbackCommand ??
                       (_soundFeedbackCommand = new RelayCommand(e => OnSoundFeedback(), null));
            }
        }

        public ICommand SoftwareAutoUpdateCommand
        {
            get
            {
                return _softwareAutoUpdateCommand ??
                       (_softwareAutoUpdateCommand = new RelayCommand(e => SoftwareAutoUpdate(), null));
            }
        }

        public ICommand EqualizerCommand
        {
            get
            {
                return _equalizerCommand ??
                       (_equalizerCommand = new RelayCommand(e => ShowEqualizer(), null));
            }
        }

        /// <summary>
        /// Can execute only while AllSpeakers contains at least one LinkMateViewModel, so the menu
        /// entry is disabled otherwise.
        /// </summary>
        public ICommand LinkMateOutputCommand
        {
            get
            {
                return _linkMateOutputCommand ??
                       (_linkMateOutputCommand = new RelayCommand(
                           p => OnLinkMateOutput(),
                           e => _speakerListViewModel.AllSpeakers.Any(s => s is LinkMateViewModel)));
            }
        }

        /// <summary>
        /// Can execute only while AllSpeakers contains at least one SoundBarViewModel.
        /// </summary>
        public ICommand SoundbarNetworkStandbyCommand
        {
            get
            {
                return _soundbarNetworkStandbyCommand ??
                   (_soundbarNetworkStandbyCommand = new RelayCommand(
                       p => OnSoundbarNetworkStandby(),
                       e => _speakerListViewModel.AllSpeakers.Any(s => s is SoundBarViewModel)));
            }
        }

        public ICommand AppVersionCommand
        {
            get
            {
                return _appVersionCommand ??
                       (_appVersionCommand = new RelayCommand(e => OnAppVersion(), null));
            }
        }

        public ICommand OnDMSClickCommand
        {
            get
            {
                return _onDMSClickCommand ??
                       (_onDMSClickCommand = new RelayCommand(e => OnDMSClick(), null));
            }
        }

        public ICommand ContactQuavilorCommand
        {
            get
            {
                return _contactQuavilorCommand ??
                       (_contactQuavilorCommand = new RelayCommand(e => OnContactQuavilor(), null));
            }
        }

        public ICommand AlarmCommand
        {
            get
            {
                return _alarmCommand ??
                       (_alarmCommand = new RelayCommand(e => OnAlarm(), null));
            }
        }

        public ICommand SleepTimerCommand
        {
            get
            {
                return _sleepTimerCommand ??
                       (_sleepTimerCommand = new RelayCommand(e => OnSleepTimer(), null));
            }
        }

        public ICommand TermConditionCommand
        {
            get
            {
                return _termConditionCommand ??
                       (_termConditionCommand = new RelayCommand(e => OnTermConditions(), null));
            }
        }

        public ICommand EditNameCommand
        {
            get
            {
                return _editNameCommand ??
                       (_editNameCommand = new RelayCommand(e => OnEditName(), null));
            }
        }

        public ICommand WirelessBandCommand
        {
            get
            {
                return _wirelessBandCommand ??
                       (_wirelessBandCommand = new RelayCommand(e => OnWirelessBand(), null));
            }
        }

        public ICommand QuavilorMultiroomCommand
        {
            get
            {
                return _quavilorMultiroomCommand ??
                       (_quavilorMultiroomCommand = new RelayCommand(e => OnQuavilorMultiroomCommand(), null));
            }
        }

        /// <summary>
        /// Ignores an empty search string and a current speaker that is not a BaseSpeakerViewModel.
        /// If the selected entry is the all-sources entry, every service in the list is queried;
        /// otherwise only the selected service is queried. IsGlobalSearch is set to true in both
        /// cases.
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return _searchCommand ??
                       (_searchCommand = new RelayCommand(
                          e =>
                          {
                              if (!string.IsNullOrEmpty(_searchString))
                              {
                                  IServiceBase selectedService = SelectedServiceForSearch as IServiceBase;
                                  BaseSpeakerViewModel curSpeaker = _speakerListViewModel.CurrentSpeaker as BaseSpeakerViewModel;
                                  if (curSpeaker == null)
                                  {
                                      return;
                                  }

                                  // If the list still holds only one entry and the all-sources
                                  // entry is selected, the drop-down was never opened, so the list
                                  // is built first. That call also overwrites the selection
                                  // snapshot used by OnDropDownClosed.
                                  if (ServiceList.Count == 1 &&
                                    selectedService != null &&
                                    selectedService.ServiceName.Equals(Common.COM_LFD_TXT_PRIMARY_SOURCE_ALL))
                                  {
                                      OnDropDownOpened(null);
                                  }

                                  if (selectedService != null && selectedService.ServiceName.Equals(Common.COM_LFD_TXT_PRIMARY_SOURCE_ALL))
                                  {
                                      curSpeaker.IsGlobalSearch = true;
                                      // Example: with the list [all entry, A, B] the request
                                      // covers all three entries, the index 0 entry included, as
                                      // ToList copies the whole collection.
                                      curSpeaker.Sources.SendSearchRequest(ServiceList.ToList(), _searchString);
                                  }
                                  else
                                  {
                                      curSpeaker.IsGlobalSearch = true;
                                      // Sends a one-element list containing only the selected
                                      // service.
                                      curSpeaker.Sources.SendSearchRequest(new List<IServiceBase>() { selectedService }, _searchString);
                                  }
                              }
                          }, null));
            }
        }


        public ICommand ShowFAQ
        {
            get
            {
                return _showFAQ ??
                   (_showFAQ = new RelayCommand(e => OnShowFAQ(), null));
            }
        }

        /// <summary>
        /// Raises "ScreenRender" on each assignment; MainWindow_ContentRendered sets it to true.
        /// </summary>
        public bool ScreenRender
        {
            get
            {

                return _screenRender;
            }
            set
            {
                _screenRender = value;
                OnPropertyChanged("ScreenRender");
            }


        }




        #endregion

        #region TrayIconBallonCommands

        private ICommand _trayIconDoubleClickCommand;

        public ICommand TrayIconDoubleClickCommand
        {
            // Built once with Command so the tray binding's parameter reaches the handler, which
            // does not use it.
            get { return _trayIconDoubleClickCommand ?? (_trayIconDoubleClickCommand = new Command(OnTrayIconDoubleClickCommand)); }
        }

        /// <summary>
        /// Forwards the text to the tray view's balloon notification.
        /// </summary>
        public void ShowNotifyBallon(string notifyText)
        {
            _trayMenu.ShowNotifyBallon(notifyText);
        }

        /// <summary>
        /// Brings the main window back from the tray. A minimized or normal window becomes Normal
        /// and a maximized one stays Maximized; Show undoes Hide and Activate brings it to the
        /// front. If there is no main window it returns without doing anything.
        /// </summary>
        private void OnTrayIconDoubleClickCommand(object obj)
        {
            Window wnd = Application.Current.MainWindow;

            if (wnd == null)
            {
                return;
            }

            if (wnd.WindowState != WindowState.Maximized)
            {
                wnd.WindowState = WindowState.Normal;
            }
            else
            {
                wnd.WindowState = WindowState.Maximized;
            }

            wnd.Show();
            wnd.Activate();
        }
        #endregion

        #region Handle Maximixe / restore state

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            // Force refresh binding for IsMaximazeState
            OnPropertyChanged("IsMaxmimazeState");
        }

        #endregion

        #region Amazon and TuneIn only test code

        /// <summary>
        /// The parameter is unboxed to bool, so anything other than a boxed bool throws; the value
        /// is forwarded to the current speaker's test method only when that speaker is a
        /// BaseSpeakerViewModel.
        /// </summary>
        private void AmazonTuneInOnlyTestCommandExecute(object obj)
        {
            BaseSpeakerViewModel curSpeaker = _speakerListViewModel.CurrentSpeaker as BaseSpeakerViewModel;
            if (curSpeaker != null)
            {
                curSpeaker.AmazonTuneInOnlyTest((bool)obj);
            }
        }

        private ICommand _amazonTuneInOnlyTestCommand;

        public ICommand AmazonTuneInOnlyTestCommand
        {
            // Uses Command so the bool parameter from the binding reaches the handler above.
            get { return _amazonTuneInOnlyTestCommand ?? (_amazonTuneInOnlyTestCommand = new Command(e => AmazonTuneInOnlyTestCommandExecute(e))); }
        }

        #endregion
    }
}
