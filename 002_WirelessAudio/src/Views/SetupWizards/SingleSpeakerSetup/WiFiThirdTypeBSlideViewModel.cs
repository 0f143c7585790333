/*
 * Wizard slide that sends the speaker the credentials of a Wi-Fi network and then waits for the
 * speaker to appear in the speaker list. The constructor subscribes to static WizardSocketCommands
 * events and asks the speaker for its access-point list. OnUpdateAPListEvent picks the entry whose
 * name matches GetApNameConnected and keeps its index, while OnUpdateSpeakerName records the
 * speaker's name, MAC and key. ConnectWifi runs on a worker thread: it sends the connect request,
 * joins the PC to the same network, polls the speaker list for that MAC and navigates to success
 * or failure. Dispose detaches the static handlers.
 */
namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    using System;
    using System.Collections.ObjectModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using PrimitivesMVVM;
    using ViewModels;
    using Views.SetupWizards.Interfaces;
    using WirelessAudio.Controllers.Communicators;
    using WirelessAudio.DMS;
    using WirelessAudio.DMS.ViewModels;
    using WirelessAudio.ExtensionMethods;
    using WirelessAudio.Views;
    using WirelessAudio.Views.SetupWizards.Setup;

    public class WiFiThirdTypeBSlideViewModel : BaseSlideViewModel, IDisposable
    {
        /// <summary>
        /// Null when no socket service or connection model was given, or when none was returned for
        /// the IP.
        /// </summary>
        private IWizardSocketCommands wizardCommands;
        private ISpeakerCommunicator _communicator;
        /// <summary>
        /// Index of the matched AP as the speaker reported it; null until OnUpdateAPListEvent finds
        /// a match, and then sent with the connect request.
        /// </summary>
        private string _index;
        /// <summary>
        /// Static, so the last speaker name set here outlives this slide instance.
        /// </summary>
        public static string SpName;
        public static string WiFiApNameCopy;
        /// <summary>
        /// MAC of the speaker being set up, taken from the communicator; the connect loop looks for
        /// a speaker with this MAC.
        /// </summary>
        private string __addedSpeakerMac = "";
        /// <summary>
        /// Null when no listed AP matched, in which case the connect step sends a secured connect
        /// as for a hidden network.
        /// </summary>
        private IAccessPointModel _connectedAP;
        private object _lock = new object();
        private ICommand _navigatePrevious;
        private bool _isWifiEnable;
        private AppCoreSpace.AppCore _appCore;
        /// <summary>
        /// The getters compare against this exact text, so it must stay in step with them.
        /// </summary>
        private string _wifiApName = "<<AP Name>>";
        private string _wifiApNameString = " ";

        private string _wifiConnectedSpeakerName = "<<Speaker Name>>";

        private string _wifiPassword = string.Empty;

        private ICommand _connectWifi;
        private ICommand _selectWifiCommand;

        bool _isConnectVisible;

        /// <summary>
        /// The handlers are attached before RequestApList, so an AP-list reply that arrives quickly
        /// still reaches OnUpdateAPListEvent.
        /// </summary>
        public WiFiThirdTypeBSlideViewModel(ViewModelBase connectionModel, INavigationService navigation, ISocketService socketService) : base(connectionModel, navigation)
        {
            WizardSocketCommands.UpdateAPListEvent += OnUpdateAPListEvent;
            WizardSocketCommands.UpdateSpeakerName += OnUpdateSpeakerName;

            if (socketService != null && ConnectionModel != null)
                wizardCommands = socketService.GetWizardSocketCommands(ConnectionModel.IP);
            if (wizardCommands != null)
            {
                wizardCommands.IsBusyChanged += wizardCommands_IsBusyChanged;

                System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;

                // The reply arrives through the static UpdateAPListEvent.
                wizardCommands.RequestApList();

                _communicator = wizardCommands.GetCommunicator();
            }
            else
            {
                // With no command channel, the user is told to detect the speaker, the PC's
                // network list is rescanned, and the wizard moves to the retry slide.
                WirelessAudio.Helpers.PopUpFactory.CreateMessagePopUp(new Models.PopUpModel(Resources.Common.Base_NOTICE, Resources.Common.InitialSetup_WiFiTitle + " " + Resources.Common.DetectSpeakerText));
             
                WLANUtility.ReScanWiFi();
                Navigate(SlideTypes.RetryConnect);

            }
        }

        void wizardCommands_IsBusyChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("IsBusy");
        }

        /// <summary>
        /// Because the WifiConnectedSpeakerName setter ignores blank names, SpName keeps the
        /// previous name when the communicator reports a blank one.
        /// </summary>
        private void OnUpdateSpeakerName()
        {
            if (_communicator!=null)
            {
                WifiConnectedSpeakerName = _communicator.SpeakerName;
                SpName = WifiConnectedSpeakerName;
                __addedSpeakerMac = _communicator.Mac;
                AddedSpeakerKey = _communicator.Key;
            }
        }

        /// <summary>
        /// If GetApNameConnected returns a blank name, WiFiApNameCopy takes it but the setter keeps
        /// the old WiFiApName. Names match exactly and case-sensitively, and the first match wins.
        /// With no match, _index and _connectedAP keep their earlier values.
        /// </summary>
        private void OnUpdateAPListEvent()
        {
            if (wizardCommands != null && wizardCommands.CurrentAPList.Count > 0 && wizardCommands.CurrentAPList[0].ApName != null)
            {
                WiFiApName = WiFiApNameCopy = GetApNameConnected();

                foreach (IAccessPointModel ap in wizardCommands.CurrentAPList)
                {
                    if (ap != null && ap.ApName.Equals(WiFiApName))
                    {
                        _index = ap.Index;
                        _connectedAP = ap;
                        break;
                    }
                }
            }
        }

        public ICommand NavigatePrevious
        {
            get
            {
                return _navigatePrevious ?? (_navigatePrevious =
                  new MVVM.Base.Command(OnExecuteCommandPrevious));
            }
        }

        /// <summary>
        /// Back goes to the audio-setup selection slide.
        /// </summary>
        void OnExecuteCommandPrevious(object obj)
        {
            CommandNavigate.Execute(SlideTypes.SingleSpeaker_WiFiAudioSelectSetup);
        }

        void NetworkChange_NetworkAvailabilityChanged(object sender, System.Net.NetworkInformation.NetworkAvailabilityEventArgs e)
        {
            var isOnline = e.IsAvailable;
        }


        #region Dispose

        /// <summary>
        /// Without these removals, the static events keep this slide alive and its handlers keep
        /// running after it is gone.
        /// </summary>
        public void Dispose()
        {
            WizardSocketCommands.UpdateAPListEvent -= OnUpdateAPListEvent;
            WizardSocketCommands.UpdateSpeakerName -= OnUpdateSpeakerName;
            System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
            if (wizardCommands != null)
                wizardCommands.IsBusyChanged -= wizardCommands_IsBusyChanged;
        }


        #endregion Dispose

        #region Properties
        public bool IsWifiEnable
        {
            get
            {
                return _isWifiEnable;
            }

            set
            {
                _isWifiEnable = value;

                OnPropertyChanged("IsWifiEnable");
            }

        }

        /// <summary>
        /// Reading the name sets IsWifiEnable to true once it is no longer the placeholder; this
        /// code never sets it back to false.
        /// </summary>
        public string WiFiApName
        {
            get
            {
                if (!_wifiApName.Equals("<<AP Name>>"))
                    IsWifiEnable = true;
                return _wifiApName;
            }

            // Blank or null values are ignored, so the placeholder or the last good name stays.
            // WiFiApNameString is notified too because it is built from this name.
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    _wifiApName = value;
                    OnPropertyChanged("WiFiApName");
                    OnPropertyChanged("WiFiApNameString");
                }
            }
        }

        /// <summary>
        /// Builds the password prompt by putting the current AP name into the resource's format
        /// string. The setter ignores the assigned value.
        /// </summary>
        public string WiFiApNameString
        {
            get
            {
                if (!_wifiApName.Equals("<<AP Name>>"))
                    IsWifiEnable = true;
                return string.Format(Resources.Common.COM_MIX_ENTER_THE_PASSWORD_FOR, WiFiApName);
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(_wifiApName))
                {
                    _wifiApNameString = string.Format(Resources.Common.COM_MIX_ENTER_THE_PASSWORD_FOR, WiFiApName);
                    OnPropertyChanged("WiFiApName");
                }
            }
        }


        public string WifiConnectedSpeakerName
        {
            get
            {
                return _wifiConnectedSpeakerName;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    _wifiConnectedSpeakerName = value;
                    OnPropertyChanged("WifiConnectedSpeakerName");
                }
            }
        }

        /// <summary>
        /// Used both for ConnectSecuredAP and for the PC's own join; it notifies only when the
        /// value actually changes.
        /// </summary>
        public string WifiPassword
        {
            get
            {
                return _wifiPassword;
            }

            set
            {
                if (_wifiPassword != value)
                {
                    _wifiPassword = value;
                    OnPropertyChanged("WifiPassword");
                }
            }
        }

        #endregion Properties
        #region Search Execution

        /// <summary>
        /// Created on first use with a new random client UUID, so each slide instance gets its own.
        /// </summary>
        private AppCoreSpace.AppCore AppCore
        {
            get
            {
                return _appCore ?? (_appCore = new AppCoreSpace.AppCore(new AppCoreSpace.AppCoreInfo()
                {
                    ClientUUID = Guid.NewGuid().ToString(), //generate a UUID
                    ClientArea = "AREA_US",
                    ClientName = "Wireless Audio",//your application name
                    ClientVersion = "1.0"//your application version
                }));
            }
        }
        #endregion  Search Execution
        #region Methods
        public ICommand ConnectWifi
        {
            get
            {
                return _connectWifi ?? (_connectWifi =
                  new MVVM.Base.Command(OnExecuteCommandConnectWifi));
            }
        }

        /// <summary>
        /// The work runs on a new STA thread so the long sleeps do not block the UI; anything
        /// touching windows goes through Dispatcher.Invoke.
        /// </summary>
        private void OnExecuteCommandConnectWifi(object obj)
        {
            Thread t = new Thread(() =>
            {
                ObservableCollection<WirelessAudio.Devices.IDevice> _speakers=null;

                // Also serves as the still-waiting flag: the success path clears it, and the
                // checks after the loop use it to tell success from failure.
                IsConnectVisibile = true;
              
                Application.Current.Dispatcher.Invoke((Action)delegate ()
                {
                    setWindowTopProp(false);
                    WirelessAudio.Helpers.PopUpFactory.TransparentWindowOverlay(Models.Enums.EPopUpActions.None);

                });
                
                // With a matched AP, IsLocked picks a secured or an open connect. Without one, a
                // secured connect is sent with whatever _index holds, which is null if no list
                // entry ever matched.
                if (_connectedAP != null)
                {
                    if (_connectedAP.IsLocked)
                    {
                        wizardCommands.ConnectSecuredAP(_index, _wifiPassword);
                    }
                    else
                    {
                        // for an open AP.

                        wizardCommands.ConnectUnSecuredAP(_index);
                    }
                }


                else
                {
                    // For a secured hidden SSID
                    wizardCommands.ConnectSecuredAP(_index, _wifiPassword);

                }

                // Wait for some time to get connected.

                Thread.Sleep(5000);

                // Check if the user has entered the correct Wi-Fi.

                for (int i = 0; i < 30; i++)
                {
                    // Up to 30 tries, 2 s apart, and each try itself polls for up to 10 s. Adding
                    // the initial 5 s, this can take about 5 + 30 × 12 = 365 s. A failed join is
                    // not treated as an error, and the speaker search still runs.
                    if (WLANUtility.GetAvailableWiFiSSID(WiFiApName, WifiPassword))
                    {
                        break;
                    }

                    Thread.Sleep(2000);
                }

                
                try
                {
                    // Up to 31 passes (i from 30 down to 0) about a second apart, so the speaker
                    // has roughly half a minute to appear.
                    for (int i = 30; i >= 0; i--)
                    {
                        // Lock the object to have thread safe access.


                        bool lockWasTaken = false;
                        try
                        {
                            Monitor.Enter(_lock, ref lockWasTaken);

                            // The list is copied on the UI thread, so the foreach below walks a
                            // snapshot and not the live collection.
                            Application.Current.Dispatcher.Invoke((Action)delegate ()
                            {
                              _speakers = new ObservableCollection<WirelessAudio.Devices.IDevice>(SpeakerListViewModel.getInstance().Speakers);
                            });
                        }
                        finally
                        {
                            if (lockWasTaken)
                            {
                                Monitor.Exit(_lock);
                            }
                        }

                        foreach (var item in _speakers)
                        {
                            // Compared with the MAC stored by OnUpdateSpeakerName, using
                            // case-sensitive string equality.
                            if (item != null && item.SpeakerMAC.Equals(__addedSpeakerMac))
                            {
                                // Publishes the found speaker before the completed slide is shown.
                                MainViewModel.Instance.AddedSpeaker = item;
                                Application.Current.Dispatcher.Invoke((Action)delegate ()
                                {
                                    WirelessAudio.Helpers.PopUpFactory.TransparentWindowClose();
                                    setWindowTopProp(true);
                                });
                                // Resets the join flag and deletes the temporary profile file that
                                // WLANUtility wrote.
                                WLANUtility.cleanUp();

                                // Speaker is added, show success screen.

                                Navigate(SlideTypes.WiFiSetupCompleted, SlideTypes.SingleSpeaker_WiFiThirdTypeBSlide);
                                IsConnectVisibile = false;

                                break;
                            }
                        }


                        // Leaves the outer loop after a match.
                        if (IsConnectVisibile == false)
                        {
                            break;
                        }


                        Thread.Sleep(1000);
                    }
                }
                catch
                {
                    // An exception before a match leaves IsConnectVisibile true, so the failure
                    // path below runs.
                    WirelessAudio.Logging.Logger.GetLogger.Debug("\n\n\n======== Add Speaker Exception Locking  ========");
                }

                // After a match, the overlay has already been closed and the success slide shown.
                if (IsConnectVisibile == false)
                {
                    return;
                }

                // The failure path closes the overlay and clears the flag on the UI thread, then
                // resets the WLAN state before showing the failed slide.
                Application.Current.Dispatcher.Invoke((Action)delegate ()
                {
                    WirelessAudio.Helpers.PopUpFactory.TransparentWindowClose();
                    IsConnectVisibile = false;
                });
                WLANUtility.cleanUp();

                // Speaker is not added successfully diplay a failure screen.

                CommandNavigate.Execute(SlideTypes.WiFiSetupFailed);

            }); t.SetApartmentState(ApartmentState.STA); t.Start();

        }
        public ICommand SelectWifiCommand
        {
            get
            {
                return _selectWifiCommand ?? (_selectWifiCommand =
                  new MVVM.Base.Command(OnExecuteCommandSelectWifi));
            }
        }

        void OnExecuteCommandSelectWifi(object obj)
        {
            CommandNavigate.Execute(SlideTypes.SingleSpeaker_WiFiFourthSlide);
        }

        #endregion Methods

        /// <summary>
        /// False when there is no command channel; wizardCommands_IsBusyChanged tells the view when
        /// this changes.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return (wizardCommands != null) && wizardCommands.IsBusy;
            }
        }
        /// <summary>
        /// The worker thread sets this directly, so the notification is raised off the UI thread
        /// there.
        /// </summary>
        public bool IsConnectVisibile
        {
            get
            {
                return _isConnectVisible;
            }
            set
            {
                _isConnectVisible = value;

                OnPropertyChanged("IsConnectVisibile");
            }
        }
    }
}
