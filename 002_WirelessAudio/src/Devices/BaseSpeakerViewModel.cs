/*
 * Drives the UI state for one networked speaker. It subscribes to the XML replies that its
 * ISpeakerCommunicator raises, turns them into bindable properties, and sends requests back
 * through the communicator's request queue. Music-info, radio-info, source-change and play-status
 * replies decide which player view model sits in Player. Queue replies and several property
 * setters feed ChangeGridWidthExecute, which sizes the queue and volume area. Startup runs in two
 * stages: the constructor wires the core handlers and sends the first requests, and the first
 * play-status reply removes its own two handlers and starts DelayedRequests. Upgrade progress goes
 * out through three static delegates that every instance shares.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using Microsoft.Win32;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.DMS.Controller;
using WirelessAudio.Helpers;
using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.Logging;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Properties;
using WirelessAudio.Resources;
using WirelessAudio.Services.Devices;
using WirelessAudio.Services.MyPC.Models;
using WirelessAudio.Services.MyPC.ViewModels;
using WirelessAudio.Services._ChiefViewModels;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._PlayerViewModels;
using WirelessAudio.Services._PlayerViewModels.Sources;
using WirelessAudio.ViewModels;
using WirelessAudio.Views.Equalizer;
using WirelessAudio.Views.PopUp;
using WirelessAudio.Views.UserControls.Player;
using WirelessAudio.Views.UserControls.Player.TuneInPlayer;
using WirelessAudio.Views.UserControls.Player.UnKnownPlayer;

namespace WirelessAudio.Devices
{
    public class BaseSpeakerViewModel : ViewModelBase, IDevice, INotifyPropertyChanged, IDisposable
    {
        
        /// <summary>
        /// Signature of the name-change event. The argument is the speaker whose SpeakerName was
        /// just replaced by a spkname reply.
        /// </summary>
        public delegate void OnSpeakerNameChangedEventHandler(BaseSpeakerViewModel sender);

        /// <summary>
        /// Starts with an empty lambda, so OnSpkNameResponse can raise it without a null check. The
        /// constructor adds DmsServerController's handler and Dispose removes it again.
        /// </summary>
        public event OnSpeakerNameChangedEventHandler OnSpeakerNameChangedEvent = (param0) => { };

        #region Variables...

        /// <summary>
        /// Shown as UpgradeMessage when a manual upgrade start reply has a current version that
        /// differs from the destination version.
        /// </summary>
        private const string INITIALIZING = "Initializing...";
        /// <summary>
        /// Static, so one handler serves every speaker instance. It is raised by
        /// OnManualSpeakerUpgradeResponse when a start reply carries no percentstatus value.
        /// </summary>
        public static UpgradeStartSuccessDelegate UpgradeStartSuccessEvent = null;
        /// <summary>
        /// Static and shared by all instances. OnManualSpeakerUpgradeErrorEvent raises it with the
        /// reply's speaker ip and the parsed error code.
        /// </summary>
        public static UpgradeStartErrorEventDelegate UpgradeStartErrorEvent = null;
        /// <summary>
        /// Raised on upgrade-event replies, on every upgrade-status reply and on a start reply
        /// already at the target version. Listeners tell start from finish by reading
        /// IsUpgradeCompleted, which is set just before each raise.
        /// </summary>
        public static UpgradeStartSuccessDelegate UpgradeStartedOrCompletedEvent = null;
        readonly SpeakerIconProvider _speakerIconProvider;
        readonly TrackPositionTracer _trackPositionTracer;
        /// <summary>
        /// True from the constructor until the first current-function reply. That first reply
        /// restores the speaker's last mode; later replies only react to a switch to wifi.
        /// </summary>
        bool isConsCalled = false;
        /// <summary>
        /// Set by the constructor and cleared by the first music-info reply for a MyPC player,
        /// which forces that player to stop once.
        /// </summary>
        bool _isAppRestarted = false;
        private bool _isToggleChecked;
        /// <summary>
        /// Used as the count in the first queue-list request. Add, delete and queue-list replies
        /// then overwrite it with the totals the speaker reports.
        /// </summary>
        int _totalQueueCount = 65536;
        /// <summary>
        /// Guards the Buyer update and the service list rebuilt from it in OnSpeakerBuyerResponse.
        /// </summary>
        private Object _cpLoadedLocker = new object();
        private bool _changeGridWidth;
        /// <summary>
        /// Backing field for QueueBorderVisible. It stays Collapsed until ChangeQueueVisibility
        /// finds a visible playlist and a service with a queue list.
        /// </summary>
        private Visibility _queueBirderVisible = Visibility.Collapsed;

        #endregion

        #region Constructor...
        /// <summary>
        /// With a null communicator the body is skipped entirely, so every field keeps its default.
        /// Members that use _communicator, _sources or the readonly _speakerIconProvider would then
        /// meet null.
        /// </summary>
        public BaseSpeakerViewModel(ISpeakerCommunicator communicator,int maxVolumeLevel)
        {
            // All wiring lives inside this check, so the handler subscriptions and first requests
            // only happen for a real communicator.
            if (communicator != null)
            {
                isConsCalled = true;
                _isAppRestarted = true;
                this._mAC = communicator.Key;
                this._communicator = communicator;
                _speakerIcon = "/Resources/Images/SpeakersIcons/speakers_icon_seaker_02_nor.png";
                // The speaker's own volume model. GetPlayerVolumeViewModel hands it to new players
                // unless a group volume model has been set.
                this._volumeViewModel = new VolumeViewModel(_communicator,maxVolumeLevel);
                _speakerIconProvider = new SpeakerIconProvider();
                _sleepTimerViewModel = new SleepTimerViewModel(communicator);
                // Must run before the SourcesViewModel line, because SetSourceSpkVM is given the
                // _connectionSource that this call creates.
                SetConnectionSource();
                _sources = new SourcesViewModel(_communicator);
                _sources.SetSourceSpkVM(_connectionSource);
                // SignOutStatus is a plain communicator event rather than part of
                // SpeakerResponseEventProvider; Cp_SignOutStatus handles it.
                _communicator.SignOutStatus += Cp_SignOutStatus;
                //Sleep Response
                _communicator.SpeakerResponseEventProvider.OnSleepTimeEventResponse += OnSleepTimeEventResponse;
                //Music Info Response
                _communicator.SpeakerResponseEventProvider.OnMusicInfoResponse += OnMusicInfoResponse;
                //Register Radio Info
                RegisterCallBack("RadioInfo", new STARelayCommand(RadioInfoResponse));
                //Spk Name
                _communicator.SpeakerResponseEventProvider.OnSpkNameResponse += OnSpkNameResponse;
                // Starts from the name the communicator already holds. Later spkname replies
                // replace it and raise OnSpeakerNameChangedEvent.
                SpeakerName = _communicator.SpeakerName;
                _communicator.SpeakerResponseEventProvider.OnSpkIconResponse += OnSpkIconResponse;
                // The icon handler is attached on the previous line, so the reply to this request
                // has a listener when it arrives.
                SendRequest(RequestsFactoryUic.GetSpeakerIcon(), ActionPriority.Normal);
                //Register Spotify
                _communicator.Register("CpInfo", new RelayCommand(OnGetCpInfoResponce));
                //Register Spotify.
                _communicator.Register("SelectCpService", new RelayCommand(OnSpotifyChangeStatus));
                //check spotify signed in status for UIC.
                _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryServices.GetCpInfo("Spotify"), ActionPriority.Normal);
                //Current Function
                _communicator.SpeakerResponseEventProvider.OnCurrentFuncResponse += OnCurrentFuncResponse;
                //onConnectionStatusResponse
                _communicator.SpeakerResponseEventProvider.OnConnectionStatusResponse += OnConnectionStatusResponse;
                // Two handlers go on the same play-status event, and each detaches itself on its
                // first call. The first play-status reply therefore both picks the player path
                // (UicPlayStatusResponse) and starts the second batch of requests
                // (DelayedRequests).
                _communicator.SpeakerResponseEventProvider.OnPlayStatusResponseUic += UicPlayStatusResponse;
                _communicator.SpeakerResponseEventProvider.OnPlayStatusResponseUic += DelayedRequests;
                //Play Time
                _communicator.SpeakerResponseEventProvider.OnMusicPlayTimeResponse += OnPlayTimeResponse;
                _communicator.SpeakerResponseEventProvider.OnStartPlaybackEventResponse += OnStartPlaybackEventResponse;
                _communicator.SpeakerResponseEventProvider.OnPausePlaybackEventResponse += OnPausePlaybackEventResponse;
                _communicator.SpeakerResponseEventProvider.OnStopPlaybackEventResponse += OnStopPlaybackEventResponse;
                //UPGRADATION.
                _communicator.SpeakerResponseEventProvider.OnManualSpeakerUpgrade += OnManualSpeakerUpgradeResponse;
                _communicator.SpeakerResponseEventProvider.OnSpeakerUpgradeStatus += OnSpeakerUpgradeStatusResponse;
                _communicator.SpeakerResponseEventProvider.OnSpeakerUpgradeEvent += OnSpeakerUpgradeEventResponse;
                _communicator.SpeakerResponseEventProvider.OnManualSpeakerUpgradeErrorEvent += OnManualSpeakerUpgradeErrorEvent;
                _communicator.SpeakerResponseEventProvider.OnApInfoResponse += OnApInfoResponse;
                _communicator.SpeakerResponseEventProvider.OnEndPlaybackEventResponse += OnEndPlaybackEventResponse;
                _communicator.SpeakerResponseEventProvider.OnLedStatusResponse += OnLedStatusResponse;
                _communicator.SpeakerResponseEventProvider.OnQueueListResponse += OnQueueListResponse;
                _communicator.SpeakerResponseEventProvider.OnAddSongsToMultiQueueResult += OnAddSongsToMultiQueueResult;
                _communicator.SpeakerResponseEventProvider.OnDelSongsFromMultiQueueResult += OnDelSongsFromMultiQueueResult;
                _communicator.SpeakerResponseEventProvider.OnMoveSongFromMultiQueueResult += OnMoveSongFromMultiQueueResult;
                _communicator.SpeakerResponseEventProvider.OnSetIpInfo += OnSetIpInfo;
                // These requests are sent only after all the handlers above are attached, so none
                // of the replies arrives without a listener.
                SendRequest(RequestsFactoryUic.GetPlayStatus(), ActionPriority.Normal);
                SendRequest(RequestsFactoryUic.GetApInfo(), ActionPriority.Normal);
                SendRequest(RequestsFactoryUic.SetIpInfo(), ActionPriority.Normal);
                // _totalQueueCount is still its initial value here, so the first queue-list
                // request asks for that many entries.
                SendRequest(RequestsFactoryUic.GetCurrentMultiQueuelist(_totalQueueCount), ActionPriority.Normal);                
                // A new delegate wrapping the same target and method compares equal, so the
                // matching -= in Dispose removes this handler.
                OnSpeakerNameChangedEvent += new OnSpeakerNameChangedEventHandler(DmsServerController.Instance.OnSpeakerNameChangedEvent);
                _trackPositionTracer = new TrackPositionTracer(_communicator);
                // SystemEvents is static and keeps a reference to this handler. Until Dispose
                // unsubscribes it, the instance stays reachable.
                SystemEvents.PowerModeChanged += PowerModeChanged;
                IsUpgradeCompleted = false;
                // From now on, a change of Sources.CurrentService re-runs ChangeQueueVisibility
                // through Sources_PropertyChanged.
                Sources.PropertyChanged += new PropertyChangedEventHandler(Sources_PropertyChanged);
            }
        }
     

        #endregion

        #region Properties.
        #region QueueList Hide and Show Logic.
        /// <summary>
        /// When checked, the grid is always widened. When unchecked, the width follows
        /// ShowVolumeControl. For example, setting false while ShowVolumeControl is true still
        /// leaves ChangeGridWidth true.
        /// </summary>
        public bool IsToggleChecked
        {
            get { return _isToggleChecked; }
            set
            {
                _isToggleChecked = value;
                if (!_isToggleChecked)
                {
                    if (ShowVolumeControl)
                    {
                        ChangeGridWidth = true;
                    }
                    else
                    {
                        ChangeGridWidth = false;
                    }
                }
                else
                    ChangeGridWidth = true;
                OnPropertyChanged("IsToggleChecked");
            }

        }

        /// <summary>
        /// To change the width and height of the Griid based on the volumeslider
        /// </summary>
        public bool ChangeGridWidth
        {
            // Written by IsToggleChecked and by the last line of ChangeGridWidthExecute. The
            // latter runs after the toggle has been set, so its value is the one that stays.
            get { return _changeGridWidth; }
            set
            {
                _changeGridWidth = value;
                OnPropertyChanged("ChangeGridWidth");
            }
        }
        /// <summary>
        /// The property name is spelled correctly here while the backing field is not. Bindings use
        /// the string passed to OnPropertyChanged.
        /// </summary>
        public Visibility QueueBorderVisible
        {
            get { return _queueBirderVisible; }
            set { _queueBirderVisible = value; OnPropertyChanged("QueueBorderVisible"); }
        }

        /// <summary>
        /// Reacts only to CurrentService changes on Sources and ignores every other property.
        /// </summary>
        void Sources_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("CurrentService"))
            {
                this.ChangeQueueVisibility();
            }
        }
        /// <summary>
        /// To Change the Queue visibility based on the Player Visibility.
        /// </summary>
        public void ChangeQueueVisibility()
        {
            // Starts Collapsed and becomes Visible only when there is a service and a player, the
            // player's playlist is visible and the service reports a queue list.
            Visibility visibility = Visibility.Collapsed;            
            if (_sources != null && _sources.CurrentService != null && _player != null)
            {
                // Marks MypcNearByDev by player type. ChangeGridWidthExecute, called at the end,
                // resets the flag under the same null checks and sets it again from the MyPC queue
                // playlist, so its result is the one that stays.
                if (_player is MyPcPlayerViewModel )
                {
                    _sources.CurrentService.MypcNearByDev = true;
                }
                else
                {
                    _sources.CurrentService.MypcNearByDev = false;
                }
                // Showing the queue also checks the toggle, and the toggle's setter widens the
                // grid.
                if (_player.IsPlayListVisible && _sources.CurrentService.HasQueueList)                    
                {
                    visibility = Visibility.Visible;
                    IsToggleChecked = true;
                }
            }
            QueueBorderVisible = visibility;
            // Always runs, even when the null checks above failed, so the grid width is
            // recalculated on every call.
            ChangeGridWidthExecute();
        }
        /// <summary>
        /// ChangeGridWidth Executed when...
        /// </summary>
        private void ChangeGridWidthExecute()
        {
            // Collects every reason to widen the grid in volumeConfiguration. For example, a
            // MyPcSourceViewModel service, a queue playlist holding 3 songs and HasQueueList false
            // give: flag and volumeConfiguration true, then IsToggleChecked false. That toggle
            // briefly sets ChangeGridWidth to ShowVolumeControl, but the final line sets it to
            // true.
            bool volumeConfiguration = false;
            //The below code is writtent to display the Queye  list when the MyPc device has songs added to queue list always.
            if (_sources != null && _sources.CurrentService != null&&_player!=null )
            {
                // Cleared first, so the flag ends true only when one of the two source-type checks
                // below finds songs in the shared MyPC queue playlist.
                _sources.CurrentService.MypcNearByDev = false;
                if (_sources.CurrentService is DevicesSourceViewModel)
                {
                    if (MyPcPlaylists.Instance.QueuePlaylist != null && MyPcPlaylists.Instance.QueuePlaylist.SongList.Count > 0)
                    {
                        _sources.CurrentService.MypcNearByDev = true;
                        volumeConfiguration = true;
                    }
                    
                }

                if (_sources.CurrentService is MyPcSourceViewModel)
                {
                    if (MyPcPlaylists.Instance.QueuePlaylist != null && MyPcPlaylists.Instance.QueuePlaylist.SongList.Count > 0)
                    {
                        _sources.CurrentService.MypcNearByDev = true;
                        volumeConfiguration = true;
                    }

                }

                // Here the service must also report a queue list. Otherwise the toggle is
                // unchecked, even though a songs-present case above may still have set
                // volumeConfiguration.
                if (_sources.CurrentService.HasQueueList && MyPcPlaylists.Instance.QueuePlaylist != null && MyPcPlaylists.Instance.QueuePlaylist.SongList.Count > 0)
                {
                    this.IsToggleChecked = true;
                    volumeConfiguration = true;
                }
                else
                {
                    this.IsToggleChecked = false;
                }
            }
            
            // check volume slider
            if (ShowVolumeControl)
            {
                volumeConfiguration = true;
            }
            // check global search
            if (IsGlobalSearch)
            {
                volumeConfiguration = true;
            }

            // The single final write. It overrides whatever the IsToggleChecked setter wrote
            // earlier in this method.
            this.ChangeGridWidth = volumeConfiguration;
        }
        /// <summary>
        /// On an ok reply, adopts the new total from totalcount and asks for the whole list again
        /// with that count. Any other result leaves the stored count and the list unchanged.
        /// </summary>
        private void OnDelSongsFromMultiQueueResult(XElement root)
        {
            var result = XmlServiceHelper.GetElementAttrValue(root, "response", "result");
            if (String.Compare(result, "ok") == 0)
            {
                // int.Parse throws FormatException on a non-numeric value, and then no refresh
                // request is sent.
                _totalQueueCount = int.Parse(XmlServiceHelper.ElementValue(root, "totalcount"));
                this.SendRequest(RequestsFactoryUic.GetCurrentMultiQueuelist(_totalQueueCount));
            }
        }

        /// <summary>
        /// A move leaves the length unchanged, so the list is fetched again with the stored total
        /// and the result attribute is not checked.
        /// </summary>
        private void OnMoveSongFromMultiQueueResult(XElement root)
        {
            this.SendRequest(RequestsFactoryUic.GetCurrentMultiQueuelist(_totalQueueCount));
        }

        /// <summary>
        /// Same flow as the delete reply. For example, totalcount 12 stores 12 and sends
        /// GetCurrentMultiQueuelist(12).
        /// </summary>
        private void OnAddSongsToMultiQueueResult(XElement root)
        {
            var result = XmlServiceHelper.GetElementAttrValue(root, "response", "result");
            if (String.Compare(result, "ok") == 0)
            {
                _totalQueueCount = int.Parse(XmlServiceHelper.ElementValue(root, "totalcount"));
                this.SendRequest(RequestsFactoryUic.GetCurrentMultiQueuelist(_totalQueueCount));
            }

        }
        #endregion
        /// <summary>
        /// Replaces IPInfo with the uuid to ip table from the reply. The reply is ignored unless
        /// its speakerip matches this speaker's address.
        /// </summary>
        private void OnSetIpInfo(XElement root)
        {
            var spkIp = XmlServiceHelper.ElementValue(root, "speakerip");   
            // String.Equals on spkIp means the reply is expected to carry a speakerip element.
            if(spkIp.Equals(this.SpeakerIp))
            {
             var result = XmlServiceHelper.GetElementAttrValue(root, "response", "result");
                if (String.Compare(result, "ok") == 0)
                {
                    if(IPInfo.Count()!=0)
                    {
                        // Clear alone would already empty the map. The count check only skips the
                        // call when the map is already empty.
                        IPInfo.Clear();
                    }
                    // Expects an iptablelist element. Each child element contributes one uuid
                    // attribute and one ip value.
                    var ipTbale = root.Descendants("iptablelist").FirstOrDefault();
                    var ipTable = ipTbale.Elements();
                    foreach (var ipRecord in ipTable)
                    {
                        var uuid = XmlServiceHelper.GetElementAttrValue(ipRecord, "uuid");
                        var ip = XmlServiceHelper.ElementValue(ipRecord, "ip");
                        // Dictionary.Add throws ArgumentException on a repeated uuid, which ends
                        // the loop and leaves the table partly filled.
                        IPInfo.Add(uuid, ip);
                    }
                }
            }
        }

        /// <summary>
        /// Every queue-list reply goes to the shared MyPcPlaylists with this speaker's MAC first,
        /// even when no player exists yet.
        /// </summary>
        private void OnQueueListResponse(XElement root)
        {
           
            MyPcPlaylists.Instance.OnQueueListResponse(root, this.SpeakerMAC);
            if (_player != null)
            {
                var result = XmlServiceHelper.GetElementAttrValue(root, "response", "result");
                if (String.Compare(result, "ok") == 0)
                {
                    // Keeps the reported listtotalcount, so later move replies and refreshes ask
                    // for the full list.
                    _totalQueueCount = int.Parse(XmlServiceHelper.ElementValue(root, "listtotalcount"));
                    var srcName = root.Element("response").Element("sourcename").Value;
                    var songs = root.Descendants("music");
                    var count = songs.Count();
                    if (count > 0)
                    {
                        // At least one music element makes the playlist visible. This is queued
                        // asynchronously on the UI thread, so ChangeGridWidthExecute below may run
                        // before the flag is set.
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            _player.IsPlayListVisible = true;                            
                        });

                    }
                    
                    
                }
            }
            // Runs whatever the result, so the grid width follows the playlist state that
            // MyPcPlaylists now holds.
            ChangeGridWidthExecute();
        }
        /// <summary>
        /// Raises the static error delegate only when the result is ok and errCode is not blank.
        /// Any other reply is dropped silently.
        /// </summary>
        private void OnManualSpeakerUpgradeErrorEvent(XElement obj)
        {
            var result = XmlServiceHelper.GetElementAttrValue(obj, "response", "result");            
            if (String.Compare(result, "ok") == 0)
            {
                string errCode = XmlServiceHelper.ElementValue(obj, "errCode");
                if (!string.IsNullOrWhiteSpace(errCode))
                {
                    string ip = XmlServiceHelper.ElementValue(obj, "speakerip");
                    if (UpgradeStartErrorEvent != null)
                    {
                        // int.Parse throws FormatException if errCode is not numeric. The delegate
                        // is then not raised.
                        UpgradeStartErrorEvent(ip, int.Parse(errCode));
                    }
                }
            }
        }
        bool _initialLEDException = false;

        /// <summary>
        /// Written by the upgrade handlers just before they raise UpgradeStartedOrCompletedEvent.
        /// Handlers of that delegate read it to tell start from finish.
        /// </summary>
        public bool IsUpgradeCompleted { get; set; }

        private string _micomVersion = string.Empty;
        public String MicomVersion
        {
            get { return _micomVersion; }
            set { _micomVersion = value; OnPropertyChanged("MicomVersion"); }
        }

        private Visibility _progressBarVisibility = Visibility.Hidden;
        public Visibility ProgressBarVisibility
        {
            get { return _progressBarVisibility; }
            set { _progressBarVisibility = value; OnPropertyChanged("ProgressBarVisibility"); }
        }
        /// <summary>
        /// Filled by OnSetIpInfo, with uuid as the key and ip as the value. The public getter
        /// returns this same instance.
        /// </summary>
        Dictionary<string, string> iPInfo = new Dictionary<string, string>();
        public Dictionary<string, string> IPInfo { get { return iPInfo; } }
        private bool _validSettingSpeaker = true;
        public bool ValidSettingSpeaker
        {
            get
            {
                return _validSettingSpeaker;
            }
            set
            {
                _validSettingSpeaker = value;
                OnPropertyChanged("ValidSettingSpeaker");
            }
        }
         /// <summary>
         /// The initial message, and the one restored whenever an upgrade reply shows the target
         /// version reached.
         /// </summary>
         private string _upgradeMessage = Common.COM_SID_CURRENT_LASTEST_VERSION;
        /// <summary>
        /// Reads and writes _initialLEDException. This is separate from the public
        /// _initialLedStatus field that CancelLedStatusCommand restores from.
        /// </summary>
        public bool InitialLEDStatus
        {
            get
            {
                return _initialLEDException;
            }
            set
            {
                _initialLEDException = value;
                OnPropertyChanged("InitialLEDStatus");
            }
        }
        /// <summary>
        /// The LED value restored by the cancel command. Nothing in this class writes it, so it
        /// keeps its default (false) unless set from outside.
        /// </summary>
        public bool _initialLedStatus;
        bool _ledStatus = false;

        /// <summary>
        /// Every assignment immediately enqueues a SetLed request with the new value, before the
        /// change is announced to bindings.
        /// </summary>
        public bool LedStatus
        {
            get
            {
                return _ledStatus;
            }
            set
            {
                _ledStatus = value;
                ExecuteChangeLEDBackStatusCommand(null);
                OnPropertyChanged("LedStatus");
            }
        }

        ICommand _changeLEDStatusCommand;

        public ICommand ChangeLEDStatusCommand
        {
            get
            {
                // Created on first access and cached, so bindings always get the same command
                // instance.
                return _changeLEDStatusCommand ?? (_changeLEDStatusCommand = new STARelayCommand(ExecuteChangeLEDBackStatusCommand));
            }
        }

        ICommand _cancelLedtatusCommand;

        public ICommand CancelLedStatusCommand
        {
            get
            {
                return _cancelLedtatusCommand ?? (_cancelLedtatusCommand = new STARelayCommand(ExecuteCancelLEDStatusCommand));
            }
        }

        /// <summary>
        /// Writes the backing field directly instead of using the setter, so a reported state is
        /// not sent back to the speaker as a SetLed request.
        /// </summary>
        private void OnLedStatusResponse(XElement parameter)
        {
            _ledStatus = (XmlServiceHelper.GetElementValue(parameter, "led") == "on") ? true : false;
            OnPropertyChanged("LedStatus");
        }


        /// <summary>
        /// Sends the current LedStatus. The parameter is ignored, which lets the setter call it
        /// with null.
        /// </summary>
        private void ExecuteChangeLEDBackStatusCommand(object parameter)
        {
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetLed(LedStatus), ActionPriority.Normal);
        }
        /// <summary>
        /// Going through the LedStatus setter both restores the value and sends it to the speaker.
        /// </summary>
        private void ExecuteCancelLEDStatusCommand(object parameter)
        {
            LedStatus = _initialLedStatus;

        }
        bool _showVolumeCtrl = false;

        /// <summary>
        /// The grid width is recalculated before bindings hear of the change, so ChangeGridWidth is
        /// already current when the notification arrives.
        /// </summary>
        public bool ShowVolumeControl
        {
            get { return _showVolumeCtrl; }
            set
            {
                _showVolumeCtrl = value;
                ChangeGridWidthExecute();
                OnPropertyChanged("ShowVolumeControl");
            }
        }
        public string UpgradeMessage
        {
            get { return this._upgradeMessage; }
            set { this._upgradeMessage = value; OnPropertyChanged("UpgradeMessage"); }
        }

        private int _upgradePercentage;
        /// <summary>
        /// The spelling of the property name is the binding name, so a rename must also change the
        /// OnPropertyChanged string.
        /// </summary>
        public int UpgardePercentage
        {
            get { return this._upgradePercentage; }
            set { this._upgradePercentage = value; OnPropertyChanged("UpgardePercentage"); }
        }
        /// <summary>
        /// Handler for upgradeevent response.
        /// </summary>
        /// <param name="obj"></param>
        private void OnSpeakerUpgradeEventResponse(XElement obj)
        {
            string result = XmlServiceHelper.GetElementAttrValue(obj, "response", "result");
            if (string.Compare(result, "ok") == 0)
            {
                // An ok upgrade event means an upgrade has begun. The completion flag is cleared
                // before listeners are told.
                IsUpgradeCompleted = false;
                if (UpgradeStartedOrCompletedEvent != null)
                {
                    UpgradeStartedOrCompletedEvent();
                }
            }
        }


        #region Signal strength
        /// <summary>
        /// Holds the rssi text from the AP-info reply. It starts at "4" until the first reply
        /// arrives.
        /// </summary>
        private string _signalStrength = "4";

        /// <summary>
        /// Copies each AP-info field straight into its property. Each setter raises its own change
        /// notification, even when the value is unchanged.
        /// </summary>
        private void OnApInfoResponse(XElement obj)
        {
            this.SignalStrength = XmlServiceHelper.ElementValue(obj, "rssi");
            this.Channel = XmlServiceHelper.ElementValue(obj, "ch");
            this.ConnectionTypeSpk = XmlServiceHelper.ElementValue(obj, "connectiontype");
            this.SSID = XmlServiceHelper.ElementValue(obj, "ssid");
            this.wifidirectssid = XmlServiceHelper.ElementValue(obj, "wifidirectssid");
            this.wifidirectrssi = XmlServiceHelper.ElementValue(obj, "wifidirectrssi");
            this.wifidirectch = XmlServiceHelper.ElementValue(obj, "wifidirectch");
        }
        /// <summary>
        /// Resets the player to stopped at position 0. It uses _player directly, so a player must
        /// already exist when this event arrives.
        /// </summary>
        private void OnEndPlaybackEventResponse(XElement obj)
        {
            _player.PlayStatus = Models.Enums.PlayStatuses.stop;
            _player.TrackPosition = 0;
        }

        private string _wifidirectssid = string.Empty; //UIC
        public string wifidirectssid //UIC
        {
            get { return _wifidirectssid; }
            set { _wifidirectssid = value; OnPropertyChanged("wifidirectssid"); }
        }

        private string _wifidirectrssi = "4";
        public string wifidirectrssi //UIC
        {
            get { return _wifidirectrssi; }
            set { _wifidirectrssi = value; OnPropertyChanged("wifidirectrssi"); }
        }


        private string _wifidirectch = string.Empty;//UIC
        public string wifidirectch //UIC
        {
            // An empty or "0" channel shows as empty. Any other value is prefixed, so "36" shows
            // as "CH36".
            get { if (_wifidirectch.Equals(string.Empty) || _wifidirectch.Equals("0")) { return string.Empty; } return "CH" + _wifidirectch; }
            set { _wifidirectch = value; OnPropertyChanged("wifidirectch"); }
        }

        public string SignalStrength
        {
            get { return _signalStrength; }
            set { _signalStrength = value; OnPropertyChanged("SignalStrength"); }
        }
        public bool IsSpkInitialized
        {
            get
            {
                return _isspkInitialized;
            }

            set
            {
                _isspkInitialized = value;
                OnPropertyChanged("IsSpkInitialized");
            }
        }
        public string ConnectionTypeSpk
        {
            get { return _connectiontypespk; }
            set { _connectiontypespk = value; OnPropertyChanged("ConnectionTypeSpk"); }
        }

        private string _connectiontypespk = string.Empty;
        private string _ssid = string.Empty;
        public string SSID
        {
            get { return _ssid; }
            set { _ssid = value; OnPropertyChanged("SSID"); }
        }

        private string _channel;
        public string Channel
        {
            // Unlike wifidirectch, "CH" is always prefixed. An unset channel therefore shows as
            // "CH" alone.
            get { return "CH" + _channel ; }
            set { _channel = value; OnPropertyChanged("Channel"); }
        }

        /// <summary>
        /// Starts on Queue. The Player setter and music-info replies reset it to Queue, and
        /// IsGlobalSearch switches it to GlobalSearch.
        /// </summary>
        private ViewModelBase.SearchWindowState _windowState = ViewModelBase.SearchWindowState.Queue;
        private string _softwareVersion = string.Empty;
        private bool _isspkInitialized = false;
        private string _subSoftwareVersion = string.Empty;
        private string _displayVersion = string.Empty;


        /// <summary>
        /// Response handler for OnSpeakerUpgradeStatus.
        /// making gui changes based on upgradestatus.
        /// </summary>
        /// <param name="obj"></param>
        private void OnSpeakerUpgradeStatusResponse(XElement obj)
        {
            string result = XmlServiceHelper.GetElementAttrValue(obj, "response", "result");
            if (string.Compare(result, "ok") == 0)
            {
                // A blank upgradestatus ends handling without any change. Otherwise the value is
                // parsed as the percentage, and int.Parse throws on non-numeric text.
                string status = XmlServiceHelper.ElementValue(obj, "upgradestatus");
                if (!string.IsNullOrWhiteSpace(status))
                {
                    UpgardePercentage = int.Parse(status);
                    // Only the exact text "100" counts as finished. Any other percentage clears
                    // IsUpgradeCompleted and raises the same delegate.
                    if (status.CompareTo("100") == 0)
                    {
                        IsUpgradeCompleted = true;
                        if (UpgradeStartedOrCompletedEvent != null)
                        {
                            UpgradeStartedOrCompletedEvent();

                        }
                        // Blocks the thread running this handler for half a second. Only then are
                        // the new version and the idle message set and the progress bar hidden.
                        System.Threading.Thread.Sleep(500);
                        this.SoftwareVersion = XmlServiceHelper.ElementValue(obj, "destinationversion");
                        UpgradeMessage = Common.COM_SID_CURRENT_LASTEST_VERSION;
                        ProgressBarVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        IsUpgradeCompleted = false;
                        if(UpgradeStartedOrCompletedEvent != null)
                        {
                            UpgradeStartedOrCompletedEvent();

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Response handler for OnMnualSpeakerUpgrade.
        /// </summary>
        /// <param name="obj"></param>
        private void OnManualSpeakerUpgradeResponse(XElement obj)
        {
            string result = XmlServiceHelper.GetElementAttrValue(obj, "response", "result");
            if (string.Compare(result, "ok") == 0)
            {
                string eventStatus = XmlServiceHelper.ElementValue(obj, "event");
                // Only a "start" event is handled. Other event values in an ok reply are ignored.
                if (string.Compare(eventStatus, "start") == 0)
                {
                    string destinationVersion = XmlServiceHelper.ElementValue(obj, "destinationversion");
                    string currentVersion = XmlServiceHelper.ElementValue(obj, "currentversion");
                    this.SoftwareVersion = destinationVersion;
                    // Equal current and destination versions mean there is nothing to install, so
                    // the idle state is shown at once. Otherwise the progress bar appears with the
                    // initializing text.
                    if (currentVersion.CompareTo(destinationVersion) == 0)
                    {
                        IsUpgradeCompleted = true;
                        if (UpgradeStartedOrCompletedEvent != null)
                        {
                            UpgradeStartedOrCompletedEvent();

                        }
                        UpgradeMessage = Common.COM_SID_CURRENT_LASTEST_VERSION;
                        ProgressBarVisibility = Visibility.Collapsed;

                    }
                    else
                    {
                        IsUpgradeCompleted = false;
                        UpgradeMessage = INITIALIZING;
                        ProgressBarVisibility = Visibility.Visible;
                    }
                    // The success delegate fires only when percentstatus is blank. A start reply
                    // that already carries progress does not raise it.
                    string status = XmlServiceHelper.ElementValue(obj, "percentstatus");
                    if (string.IsNullOrWhiteSpace(status))
                    {
                        string speakerIP = XmlServiceHelper.ElementValue(obj, "speakerip");
                        if (UpgradeStartSuccessEvent != null)
                        {
                            UpgradeStartSuccessEvent();
                        }
                    }
                }
            }
        }

        public virtual void Dispose()
        {
            // The static SystemEvents subscription is removed first, so this instance no longer
            // receives power-mode changes.
            SystemEvents.PowerModeChanged -= PowerModeChanged;
            if (_trackPositionTracer != null)
            {
                _trackPositionTracer.Dispose();
            }
            // Reads _connectionSource without a null check. Dispose therefore expects an instance
            // built with a communicator.
            _connectionSource.OnSourceChangedEvent -= OnSourceChangedEvent;
            OnSpeakerNameChangedEvent -= new OnSpeakerNameChangedEventHandler(DmsServerController.Instance.OnSpeakerNameChangedEvent);
            _communicator.SpeakerResponseEventProvider.OnSpkNameResponse -= OnSpkNameResponse;
            _communicator.SpeakerResponseEventProvider.OnSpkIconResponse -= OnSpkIconResponse;
            //Audio UI
            _communicator.SpeakerResponseEventProvider.OnAudioUIResponse -= OnAudioUIResponse;

            //Software Version
            _communicator.SpeakerResponseEventProvider.OnSoftwareVersionResponse -= OnSoftwareVersionResponse;
            _communicator.SpeakerResponseEventProvider.OnValidAppVersionResponse -= OnValidAppVersionResponse;
            _communicator.SpeakerResponseEventProvider.OnSubSoftwareVersionResponse -= OnSubSoftwareVersionResponse;

            //Auto Update
            _communicator.SpeakerResponseEventProvider.OnAutoUpdateResponse -= OnAutoUpdateResponse;

            //Play Time
            _communicator.SpeakerResponseEventProvider.OnMusicPlayTimeResponse -= OnPlayTimeResponse;

            _communicator.SpeakerResponseEventProvider.OnSpeakerBuyerResponse -= OnSpeakerBuyerResponse;
            _communicator.SpeakerResponseEventProvider.OnSpeakerWifiRegionResponse -= OnSpeakerWifiRegionResponse;
            _communicator.SpeakerResponseEventProvider.OnSleepTimeEventResponse -= OnSleepTimeEventResponse;
            _communicator.SpeakerResponseEventProvider.OnStartPlaybackEventResponse -= OnStartPlaybackEventResponse;
            _communicator.SpeakerResponseEventProvider.OnStopPlaybackEventResponse -= OnStopPlaybackEventResponse;
            _communicator.SpeakerResponseEventProvider.OnPausePlaybackEventResponse -= OnPausePlaybackEventResponse;
            // Drops the keyed callbacks registered in the constructor, by the same keys.
            _communicator.UnRegister("RadioInfo");
            _communicator.UnRegister("SelectCpService");
            _communicator.UnRegister("CpInfo");
            _communicator.SpeakerResponseEventProvider.OnLedStatusResponse -= OnLedStatusResponse;
            // The communicator is disposed last, after the handlers above are detached from it.
            _communicator.Dispose();
        }

        #endregion

        #region PRIVATE ViewModel Properties...
        private bool _isSpotifyConnected;
        private WirelessAudio.ViewModels.SleepTimerViewModel _sleepTimerViewModel;
        private WirelessAudio.ViewModels.IVolumeViewModel _volumeViewModel;
        private WirelessAudio.ViewModels.SourcesViewModel _sources;
        /// <summary>
        /// May be null until the Player getter creates an unknown-player placeholder or a handler
        /// assigns one. Many handlers use this field directly.
        /// </summary>
        private WirelessAudio.Views.UserControls.Player.ICommonPlayer _player;
        private WirelessAudio.ViewModels.EqualizerSpeakerViewModel _equalizer;
        /// <summary>
        /// Protected so that derived speaker types can supply their own instance by overriding
        /// SetConnectionSource.
        /// </summary>
        protected WirelessAudio.ViewModels.SourceSpeakerViewModel _connectionSource;

        #endregion Private ViewModel Properties...

        #region IDevice implementation...



        #region Public Properties...

        /// <summary>
        /// Raises a notification only when the value actually changes.
        /// </summary>
        public ViewModelBase.SearchWindowState WindowState
        {
            get { return _windowState; }
            set { if (_windowState != value) { _windowState = value; OnPropertyChanged("WindowState"); } }
        }
        public bool IsSpotifyConnected
        {
            get
            {
                return this._isSpotifyConnected;
            }
            set
            {
                this._isSpotifyConnected = value;
                OnPropertyChanged("IsSpotifyConnected");
            }
        }
        public WirelessAudio.ViewModels.SleepTimerViewModel SleepTimerViewModel { get { return _sleepTimerViewModel; } }
        public WirelessAudio.ViewModels.IVolumeViewModel VolumeViewModel { get { return _volumeViewModel; } }

        /// <summary>
        /// Reads from _speakerIconProvider, which the constructor creates only for a non-null
        /// communicator.
        /// </summary>
        public List<WirelessAudio.Helpers.SpeakerInfo> SpeakerInfoList
        {
            get
            {
                return _speakerIconProvider.SpeakerInfoList;
            }
        }
        public String MasterSpeakerMac // UIC
        {
            set;
            get;
        }
        private Boolean _isGrouped = false;
        /// <summary>
        /// Setting true also marks Sources as OS-grouped, while false leaves that flag for
        /// OnCurrentGroupChanged to clear. Every assignment, even an unchanged one, enqueues a
        /// SpkInGroup request.
        /// </summary>
        public bool IsGrouped
        {
            get
            {
                return _isGrouped;
            }
            set
            {
                _isGrouped = value;
                if (_isGrouped)
                {
                    this._sources.IsOSGrouped = value;
                }
                _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SpkInGroup(), ActionPriority.Normal);
                OnPropertyChanged("IsGrouped");
            }
        }
        public string Groupindex
        {
            set;
            get;
        }

        private bool _isEditMode;
        public bool IsEditMode
        {
            get
            {
                return _isEditMode;
            }
            set
            {
                _isEditMode = value;
                OnPropertyChanged("IsEditMode");
            }
        }

        public string ModelName
        {
            get
            {
                return this._communicator.ModelName;
            }
        }

        public string SpeakerIp
        {
            get
            {
                return this._communicator.Ip;
            }
        }

        private bool _isGlobalSearch;  // UIC 
        /// <summary>
        /// Turning search on switches WindowState to GlobalSearch. Turning it off leaves
        /// WindowState as it was. Both paths recalculate the grid width, since search alone widens
        /// it.
        /// </summary>
        public bool IsGlobalSearch
        {
            get
            {
                return _isGlobalSearch;
            }
            set
            {
                _isGlobalSearch = value;
                if (_isGlobalSearch)
                {
                    WindowState = ViewModelBase.SearchWindowState.GlobalSearch;
                }
                this.ChangeGridWidthExecute();
                OnPropertyChanged("IsGlobalSearch");
            }
        }

        public SourcesViewModel Sources
        {
            get
            {
                return _sources;
            }
        }
        /// <summary>
        /// Every read copies the surround and group flags onto the current player, so they track
        /// this speaker without separate notifications.
        /// </summary>
        public virtual ICommonPlayer Player
        {
            get
            {
                if (_player != null)
                {
                    // The player gets the speaker's own volume model only when no group volume
                    // model is set. With a group model set, the player keeps whatever it was
                    // given.
                    if (_groupVolumeViewModel == null)
                        this._player.VolumeViewModel = _volumeViewModel;

                    _player.IsSurroundStatus = IsSurroundStatus;
                    _player.IsSurroundVisible = IsSurroundVisible;
                    _player.IsGrouped = IsGrouped;
                    _player.IsGroupVisible = IsGroupVisible;
                    // For one hard-coded model name of the current speaker in the list, the
                    // surround controls are forced off after being copied.
                    if (SpeakerListViewModel.getInstance() != null && SpeakerListViewModel.getInstance().CurrentSpeaker is BaseSpeakerViewModel && ((BaseSpeakerViewModel)SpeakerListViewModel.getInstance().CurrentSpeaker).ModelName.Equals("HW-K950"))
                    {
                        _player.IsSurroundStatus = false;
                        _player.IsSurroundVisible = false;
                    }
                    // When the list's current speaker is a LinkMateViewModel, grouping and
                    // surround are all forced off.
                    if (SpeakerListViewModel.getInstance() != null && SpeakerListViewModel.getInstance().CurrentSpeaker is LinkMateViewModel)
                    {
                        _player.IsGrouped = _player.IsSurroundVisible = _player.IsSurroundStatus = false;
                    }

                    return this._player;
                }
                else
                {
                    // Creates a placeholder straight into the field rather than through the
                    // setter. This lazy creation therefore sends no notifications and does not
                    // reset WindowState or global search.
                    this._player = new UnKnownPlayerViewModel("UnKnown");
                    _player.IsSurroundStatus = IsSurroundStatus;
                    _player.IsSurroundVisible = IsSurroundVisible;
                    _player.IsGrouped = IsGrouped;
                    _player.IsGroupVisible = IsGroupVisible;
                    if (SpeakerListViewModel.getInstance() != null && SpeakerListViewModel.getInstance().CurrentSpeaker is LinkMateViewModel)
                    {
                        _player.IsGrouped = _player.IsSurroundVisible = _player.IsSurroundStatus = false;
                    }
                    return this._player;
                }

            }
            // Every new player returns the view to the queue and ends global search; that setter
            // also recalculates the grid width. The equalizer and tooltip bindings are then told
            // to re-read.
            set
            {
                this._player = value;
                WindowState = ViewModelBase.SearchWindowState.Queue;
                IsGlobalSearch = false;
                OnPropertyChanged("Player");
                OnPropertyChanged("ShowEquilizer");
                OnPropertyChanged("ShowOtherSrcToolTip");
            }
        }

        /// <summary>
        /// This getter has side effects as well as a result. It pushes the same visibility onto a
        /// grouped or surround speaker whose MasterSpeakerIp is this speaker's IP. The result is
        /// Visible only while the player's status text is "play".
        /// </summary>
        public Visibility ShowEquilizer
        {
            get
            {
                SpeakerListViewModel spkLst = SpeakerListViewModel.getInstance();

                if (this._player != null)
                {
                    if (_player.PlayStatus.ToString()== "play")
                    {
                        // FirstOrDefault takes the first speaker with a matching MasterSpeakerIp
                        // before the type test. If that speaker is neither grouped nor surround,
                        // neither lookup finds a target.
                        var subSpk = spkLst.Speakers.FirstOrDefault(obj => obj.MasterSpeakerIp == this.SpeakerIp) as GroupedSpeakerViewModel;
                        if (subSpk != null)
                            subSpk.ShowEquilizer = Visibility.Visible;
                        var surSpk = spkLst.Speakers.FirstOrDefault(obj => obj.MasterSpeakerIp == this.SpeakerIp) as SurroundViewModel;
                        if (surSpk != null)
                            surSpk.ShowEquilizer = Visibility.Visible;
                        return Visibility.Visible;
                    }
                    else
                    {
                        var subSpk = spkLst.Speakers.FirstOrDefault(obj => obj.MasterSpeakerIp == this.SpeakerIp) as GroupedSpeakerViewModel;
                        if (subSpk != null)
                            subSpk.ShowEquilizer = Visibility.Collapsed;
                        var surSpk = spkLst.Speakers.FirstOrDefault(obj => obj.MasterSpeakerIp == this.SpeakerIp) as SurroundViewModel;
                        if (surSpk != null)
                            surSpk.ShowEquilizer = Visibility.Collapsed;
                        return Visibility.Collapsed;
                    }
                }
                else
                {
                    var subSpk = spkLst.Speakers.FirstOrDefault(obj => obj.MasterSpeakerIp == this.SpeakerIp) as GroupedSpeakerViewModel;
                    if (subSpk != null)
                        subSpk.ShowEquilizer = Visibility.Collapsed;
                    var surSpk = spkLst.Speakers.FirstOrDefault(obj => obj.MasterSpeakerIp == this.SpeakerIp) as SurroundViewModel;
                    if (surSpk != null)
                        surSpk.ShowEquilizer = Visibility.Collapsed;
                    return Visibility.Collapsed;
                }

            }
        }

        public EqualizerSpeakerViewModel Equalizer
        {
            get
            {
                // Built on first access with this communicator and kept for the life of the
                // instance.
                return _equalizer ?? (_equalizer = new EqualizerSpeakerViewModel(_communicator));
            }
        }

        /// <summary>
        ///     SourceViewModel.
        /// </summary>
        public SourceSpeakerViewModel ConnectionSource { get { return _connectionSource; } }

        /// <summary>
        /// Taken from the communicator's Key at construction. SpeakerMAC instead reads the
        /// communicator's Mac each time.
        /// </summary>
        private readonly String _mAC;
        public String MAC { get { return _mAC; } }

        protected ISpeakerCommunicator _communicator;
        public ISpeakerCommunicator Communicator { get { return _communicator; } }

        public string SpeakerMAC
        {
            get
            {
                return this._communicator.Mac;
            }
        }

        private string _masterSpeakerIp = null;
        public String MasterSpeakerIp
        {
            get { return _masterSpeakerIp; }
            set { _masterSpeakerIp = value; OnPropertyChanged("MasterSpeakerIp"); }
        }


        protected string _speakerName;
        public String SpeakerName
        {
            get { return _speakerName; }
            set { _speakerName = value; OnPropertyChanged("SpeakerName"); }
        }


        protected String _speakerIcon;
        public String SpeakerIcon
        {
            get { return _speakerIcon; }
            set { _speakerIcon = value; OnPropertyChanged("SpeakerIcon"); }
        }

        int _speakerIconIndex;
        public int SpeakerIconIndex
        {
            get { return _speakerIconIndex; }
            set { _speakerIconIndex = value; OnPropertyChanged("SpeakerIconIndex"); }
        }

        private Boolean _autoUpdateStatus = false;
        /// <summary>
        /// Every assignment enqueues SetAutoUpdate with the value. OnAutoUpdateResponse writes the
        /// field directly to avoid sending the reported value back.
        /// </summary>
        public Boolean AutoUpdateStatus
        {
            get { return _autoUpdateStatus; }
            set
            {
                _autoUpdateStatus = value;
                this._communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetAutoUpdate(value), ActionPriority.Normal);
                OnPropertyChanged("AutoUpdateStatus");
            }
        }
        //--------Needed for Feedback saving option cancel-------------
        public Boolean _IntialFeedBackStatus = false;
        //-------------------------------------------------------------
        private Boolean _soundFeedbackStatus = false;
        /// <summary>
        /// Every assignment sends SetAudioUI. The cancel path re-assigns _IntialFeedBackStatus
        /// through this setter, so cancelling also sends a request.
        /// </summary>
        public Boolean SoundFeedbackStatus
        {
            get { return _soundFeedbackStatus; }
            set
            {
                _soundFeedbackStatus = value;
                this._communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetAudioUI(_soundFeedbackStatus), ActionPriority.Normal);
                OnPropertyChanged("SoundFeedbackStatus");
            }
        }

        public String SoftwareVersion
        {
            get { return _softwareVersion; }
            set { _softwareVersion = value; OnPropertyChanged("SoftwareVersion"); }
        }

        public String DisplayVersion
        {
            get { return _displayVersion; }
            set { _displayVersion = value; OnPropertyChanged("DisplayVersion"); }
        }

        public String SubSoftwareVersion
        {
            get { return _subSoftwareVersion; }
            set { _subSoftwareVersion = value; OnPropertyChanged("SubSoftwareVersion"); }
        }

        private Boolean _isBusy = false;
        public Boolean IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; OnPropertyChanged("IsBusy"); }
        }

        private Boolean _isMoreSourcesViewOpened = false;
        public Boolean IsMoreSourcesViewOpened
        {
            get { return _isMoreSourcesViewOpened; }
            set { _isMoreSourcesViewOpened = value; OnPropertyChanged("IsMoreSourcesViewOpened"); }
        }

        /// <summary>
        /// Three alarm flags, all false. The list instance is fixed and only its items can change.
        /// </summary>
        private List<Boolean> _alarms = new List<Boolean>() { false, false, false };
        public List<Boolean> Alarms { get { return _alarms; } }

        private string _buyer = string.Empty;
        public string Buyer
        {
            get
            {
                return _buyer;
            }
            set
            {
                _buyer = value;
                OnPropertyChanged("Buyer");
            }
        }

        private string _wifiRegion = string.Empty;
        public string WifiRegion
        {
            get
            {
                return _wifiRegion;
            }
            set
            {
                _wifiRegion = value;
                OnPropertyChanged("WifiRegion");
            }
        }

        protected int _masterSurroundIndex = 0;
        protected int _masterGroupIndex = 0;
        protected int _isMaster = 0;
        /// <summary>
        /// Maps the role to ConnectionSource.GroupType: 0 clears it, 1 uses _masterSurroundIndex
        /// and 2 uses _masterGroupIndex. For example, IsMaster = 2 with _masterGroupIndex 3 sets
        /// GroupType to 3. No change notification is raised.
        /// </summary>
        public virtual int IsMaster //UIC
        {
            get { return _isMaster; }
            set
            {
                _isMaster = value;
                switch (_isMaster)
                {
                    case 0:
                        this.ConnectionSource.GroupType = 0;
                        break;
                    case 1:
                        this.ConnectionSource.GroupType = _masterSurroundIndex;
                        break;
                    case 2:
                        this.ConnectionSource.GroupType = _masterGroupIndex;
                        break;

                    // Any other value is stored, but GroupType keeps its previous value.
                    default:
                        break;
                }
            }
        }
        private String _spkname;
        public String SpkName
        {
            get { return _spkname; }
            set { _spkname = value; OnPropertyChanged("SpkName"); }
        }

        private string _groupSpeakersName;

        public String GroupSpeakersName
        {
            get { return _groupSpeakersName; }
            set { _groupSpeakersName = value; OnPropertyChanged("GroupSpeakersName"); }
        }

        /// <summary>
        /// When set, GetPlayerVolumeViewModel gives this model to new players, and the Player
        /// getter stops overwriting the player's volume model.
        /// </summary>
        private IVolumeViewModel _groupVolumeViewModel;
        public IVolumeViewModel GroupVolumeViewModel
        {
            get { return _groupVolumeViewModel; }
            set { _groupVolumeViewModel = value; }
        }

        #endregion

        #region Public Methods...

        /// <summary>
        /// Creates the connection source, supplies IsInGroup as its group-state callback and routes
        /// its source changes to GetPlayerForSource.
        /// </summary>
        protected virtual void SetConnectionSource()
        {
            _connectionSource = new SourceSpeakerViewModel(_communicator);
            _connectionSource.GroupStates = new SourceSpeakerViewModel.GroupState(IsInGroup);
            _connectionSource.OnSourceChangedEvent += OnSourceChangedEvent;
        }

        /// <summary>
        /// True when IsGrouped is set or IsMaster is 2. For example, IsGrouped false with IsMaster
        /// 1 gives false.
        /// </summary>
        protected bool IsInGroup()
        {
            if (!IsGrouped && IsMaster != 2)
                return false;
            return true;
        }

        /// <summary>
        /// Registers the command under the key on the communicator. Dispose unregisters the
        /// RadioInfo key again.
        /// </summary>
        void RegisterCallBack(String key, ICommand command)
        {
            _communicator.Register(key, command);
        }


        /// <summary>
        /// Picks the player for an external input type and loads it from the reply. The connection
        /// source is marked as having loaded an input player first.
        /// </summary>
        private void GetPlayerForSource(XElement data, ConnectionType type)
        {
            // Chosen once and shared by every branch, so a group volume model, when set, controls
            // the new player.
            WirelessAudio.ViewModels.IVolumeViewModel volumeViewModel = GetPlayerVolumeViewModel();

            //Bad Solution for hiding & showing Home Menu.
            _connectionSource.SetLoadedPlayerType(true);

            switch (type)
            {
                case ConnectionType.aux:
                    this.Player = new AUXPlayerViewModel(volumeViewModel, "AUX");
                    this.Player.GetPlayerInfo(data);
                    break;
                case ConnectionType.bdhts:
                    this.Player = new HTSPlayerViewModel(volumeViewModel, "HTS");
                    this.Player.GetPlayerInfo(data);
                    break;
                case ConnectionType.bdp:
                    this.Player = new BDPlayerViewModel(volumeViewModel, "BDP");
                    this.Player.GetPlayerInfo(data);
                    break;
                case ConnectionType.bt:
                    this.Player = new BluetoothPlayerViewModel(volumeViewModel, "BT");
                    this.Player.GetPlayerInfo(data);
                    break;
                case ConnectionType.coaxial:
                    this.Player = new CoaxialPlayerViewModel(volumeViewModel, "Coaxial");
                    this.Player.GetPlayerInfo(data);
                    break;
                case ConnectionType.hdmi:
                    this.Player = new HDMIPlayerViewModel(volumeViewModel, "HDMI");
                    this.Player.GetPlayerInfo(data);
                    break;
                case ConnectionType.hdmi1:
                    this.Player = new HDMIPlayerViewModel(volumeViewModel, "HDMI1");
                    this.Player.GetPlayerInfo(data);
                    break;
                case ConnectionType.hdmi2:
                    this.Player = new HDMIPlayerViewModel(volumeViewModel, "HDMI2");
                    this.Player.GetPlayerInfo(data);
                    break;
                case ConnectionType.din:
                    this.Player = new DINPlayerViewModel(volumeViewModel, "D.IN");
                    this.Player.GetPlayerInfo(data);
                    break;
                case ConnectionType.optical:
                    this.Player = new OpticalPlayerViewModel(volumeViewModel, "Optical");
                    this.Player.GetPlayerInfo(data);
                    break;
                case ConnectionType.soundshare:
                    this.Player = new TVSoundConnectPlayerViewModel(volumeViewModel, "Soundshare");
                    this.Player.GetPlayerInfo(data);
                    break;
                case ConnectionType.tv:
                    this.Player = new TVPlayerViewModel(volumeViewModel, "TV");
                    this.Player.GetPlayerInfo(data);
                    break;
                case ConnectionType.usb:
                    this.Player = new UsbPlayerViewModel(volumeViewModel, "USB");
                    // USB also updates the connection source's connected flag: "off" means
                    // disconnected, and any other value, including none, means connected.
                    var connection = XmlServiceHelper.GetElementValue(data, "connection");
                    if (connection == "off")
                    {
                        _connectionSource.IsDeviceConnected = false;
                    }
                    else
                    {
                        _connectionSource.IsDeviceConnected = true;
                    }
                    this.Player.GetPlayerInfo(data);
                    break;
                default:
                    // For an unlisted type, only a player currently showing an external input is
                    // replaced with the unknown placeholder. A streaming or MyPC player stays.
                    if (this.Player.ServiceName == "AUX" || this.Player.ServiceName == "HTS" || this.Player.ServiceName == "BDP" || this.Player.ServiceName == "BT" || this.Player.ServiceName == "Coaxial" || this.Player.ServiceName == "HDMI" || this.Player.ServiceName == "HDMI1" || this.Player.ServiceName == "HDMI2" || this.Player.ServiceName == "D.IN" || this.Player.ServiceName == "Optical" || this.Player.ServiceName == "Soundshare" || this.Player.ServiceName == "TV" || this.Player.ServiceName=="USB")
                    {
                        this.Player = new UnKnownPlayerViewModel("Unknown");
                    }
                   break;
            }
            // The player swap above already raised these, but they are raised again so that the
            // loaded player info is reflected.
            OnPropertyChanged("ShowEquilizer");
            OnPropertyChanged("ShowOtherSrcToolTip");
        }

        /// <summary>
        /// True when the player's ServiceName is one of these input names. HDMI1 and HDMI2 are not
        /// in this list, so players created for them return false.
        /// </summary>
        public bool ShowOtherSrcToolTip
        {
            get
            {
                if (this.Player.ServiceName == "AUX" || this.Player.ServiceName == "HTS" || this.Player.ServiceName == "BDP" || this.Player.ServiceName == "BT" || this.Player.ServiceName == "Coaxial" || this.Player.ServiceName == "HDMI" || this.Player.ServiceName == "Optical" || this.Player.ServiceName == "Soundshare" || this.Player.ServiceName == "TV" || this.Player.ServiceName == "USB" || this.Player.ServiceName=="D.IN") { return true; }
                else { return false; }
            }
        }

        /// <summary>
        /// USED FOR RIGHT CLICK TO DLNA TEST CAUSE DLNA CONTOLLER DOESN'T HAVE KNOWLODGE FOR SLEEP & WAKE ISSUE.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            
            Logger.GetLogger.Debug("! PowerModeChanged !");
            // Any power-mode change, whether resume, suspend or status, enqueues a radio-info
            // request. RadioInfoResponse then rebuilds the player from the reply.
            SendRequest(RequestsFactoryTuneIn.GetRadioInfo(), ActionPriority.Normal);
        }

        /// <summary>
        /// With filterSameRequests left false, repeated identical requests are all enqueued.
        /// Callers can pass true to have the queue manager filter duplicates.
        /// </summary>
        public void SendRequest(String request, ActionPriority priority = ActionPriority.Normal, Boolean filterSameRequests = false)
        {
            _communicator.RequestsQueueManager.EnqueueRequest(request, priority, filterSameRequests);
        }

        /// <summary>
        /// Clears the OS-grouped flag when this speaker is no longer grouped. It then makes this
        /// communicator the one MyPcPlaylists uses.
        /// </summary>
        public void OnCurrentGroupChanged()
        {
            if (!_isGrouped)
            {
                _sources.IsOSGrouped = false;
            }
            if (this._communicator != null)
                MyPcPlaylists.Instance.CurrentCommunicator = this._communicator;
            if (this.Sources == null || this.Sources.Services == null || this.Sources.Services.Count < 1)
                return;
            // When services exist but none is selected, the first one becomes current. That
            // selection fires Sources_PropertyChanged and so ChangeQueueVisibility.
            if (this.Sources.CurrentService == null)
            {
                this.Sources.CurrentService = Sources.Services[0];
            }

        }
        /// <summary>
        /// Spotify Status from - select cp service api
        /// </summary>
        /// <param name="parameter"></param>
        private void OnSpotifyChangeStatus(object parameter)
        {
            // The plain key also gets every other service's SelectCpService reply: only Spotify's is this one's.
            string cpname = XmlServiceHelper.GetElementValue(parameter, "cpname");
            if (parameter != null && (cpname == "" || cpname == "Spotify"))
            {
                // Writes the field and raises only IsSpotifyConnected. A "1" sign-in status also
                // swaps the player for an unknown placeholder through the Player setter, which
                // resets the view state.
                this._isSpotifyConnected = XmlServiceHelper.GetElementValue(parameter, "signinstatus") == "1" ? true : false;
                if (this._isSpotifyConnected)
                {
                    this.Player = new UnKnownPlayerViewModel("UnKnown");
                }
                OnPropertyChanged("IsSpotifyConnected");
            }
        }
        /// <summary>
        /// spotify status from get cp info.
        /// </summary>
        /// <param name="parameter"></param>
        private void OnGetCpInfoResponce(object parameter)
        {
            if (parameter != null)
            {
                // No cpname filter here, because the constructor asks for the Spotify cp info
                // only.
                this._isSpotifyConnected = XmlServiceHelper.GetElementValue(parameter, "signinstatus") == "1" ? true : false;
                OnPropertyChanged("IsSpotifyConnected");
            }
        }
        /// <summary>
        /// A sleep time of 0 sets the player to paused. Reading through Player creates a
        /// placeholder if none exists yet.
        /// </summary>
        private void OnSleepTimeEventResponse(XElement parameter)
        {
            var sleepTime = XmlServiceHelper.GetIntValue(parameter, "sleeptime");
            if (sleepTime == 0)
            {
                Player.PlayStatus = Models.Enums.PlayStatuses.pause;
            }
        }

        /// <summary>
        /// The position is the tracer's result plus the reported playtime, in whatever unit both
        /// share. For example, a result of 3 and a playtime of 120 give 123.
        /// </summary>
        private void OnPlayTimeResponse(XElement root)
        {
            if (XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok")
            {
                if (this._player != null)
                {
                    int trackPosition;
                    // The same lock guards startTracing in the music-info and radio-info handlers,
                    // so reading the result never overlaps a restart.
                    lock (_trackPositionTracer)
                    {
                        trackPosition = _trackPositionTracer.getTracingResult();
                        int playTime = XmlServiceHelper.GetIntValue(root, "playtime");
                        Player.TrackPosition = trackPosition + playTime;
                    }
                    this.OnPropertyChanged("ShowEquilizer");
                }
            }
        }

        private void OnConnectionStatusResponse(XElement parameter)
        {
            if (parameter == null)
            {
                return;
            }
            // Every reply reaches the connection source, including non-ok ones. Only the USB case
            // below depends on the result.
            this._connectionSource.setConnectionStatus(parameter);
            if (XmlServiceHelper.GetElementAttrValue(parameter, "response", "result") == "ok")
            {
                var function = XmlServiceHelper.GetElementValue(parameter, "function");
                var connection = XmlServiceHelper.GetElementValue(parameter, "connection");

                // Only a USB function while a USB player is shown updates the connected flag and
                // reloads the player from this reply.
                if (function == "usb" && Player is UsbPlayerViewModel)
                {
                    if (connection == "off")
                    {
                        _connectionSource.IsDeviceConnected = false;
                    }
                    else
                    {
                        _connectionSource.IsDeviceConnected = true;
                    }
                    _player.GetPlayerInfo(parameter);
                }

            }
        }

        private void OnMusicInfoResponse(XElement root)
        {
            // Asks for the play status again on every music-info reply, whatever its result.
            SendRequest(RequestsFactoryUic.GetPlayStatus(), ActionPriority.Normal);
            if (XmlServiceHelper.GetElementAttrValue(root, "response", "result") == "ok")
            {
                //UI Culture and Culture
                var appCulture = Application.Current.Dispatcher.Thread.CurrentCulture;
                var appUICulture = Application.Current.Dispatcher.Thread.CurrentUICulture;
                // Copies the UI dispatcher thread's cultures onto the thread running this handler,
                // so formatting and resource lookups here match the UI.
                Thread.CurrentThread.CurrentCulture = appCulture;
                Thread.CurrentThread.CurrentUICulture = appUICulture;

                // Marks the connection source as not holding an external input player before a
                // music player is chosen.
                _connectionSource.SetLoadedPlayerType(false);
                // Falls back to "" so that the Equals call in the UI callback below never runs on
                // null.
                var sourcename = XmlServiceHelper.GetElementValue(root, "sourcename") ?? "";
                var source_udn = XmlServiceHelper.GetElementValue(root, "device_udn");

                // A device udn containing "usbdrv" sets isMyPhone, and such sources skip the MyPC
                // player creation below.
                var isMyPhone = source_udn != null && source_udn.Contains("usbdrv");

                // A USB source, or a player already showing USB, keeps or gets a USB player. The
                // player is only replaced when it is not already a UsbPlayerViewModel.
                if (sourcename == "USB" || (_player != null && _player.ServiceName == "USB"))
                {
                    var volumeModel = GetPlayerVolumeViewModel();
                    var isUsbPlayer = this.Player is UsbPlayerViewModel;

                    if (!isUsbPlayer)
                    {
                        Player = new UsbPlayerViewModel(volumeModel, "USB");
                    }
                }
                else if (!isMyPhone)
                {
                    // A new MyPC player is created only when the current one is not MyPC and the
                    // current service is not the other-sources service. Otherwise the existing
                    // player is reused.
                    if (_player == null || _player.ServiceName != Common.Title_MyPC)
                    {
                        if (_sources.CurrentService != _sources.OtherSourcesService)
                        {
                            var device_udn = XmlServiceHelper.GetElementValue(root, "device_udn");
                            // A udn equal to DmsHelper.DmsUid names the player with the MyPC
                            // title. Any other udn keeps the reported source name.
                            var device_Name = (device_udn == DmsHelper.DmsUid) ? Common.Title_MyPC : sourcename;
                            var source_Name = device_Name;
                            sourcename = device_Name;
                            var volumeModel = GetPlayerVolumeViewModel();
                            Player = new MyPcPlayerViewModel(volumeModel, source_Name, device_udn, sourcename);
                        }
                    }
                }

                // Uses _player directly. When no branch above created a player, one must already
                // exist.
                _player.GetPlayerInfo(root);
                // Runs synchronously on the UI thread, so the playlist, view state and tracer are
                // updated before this handler returns.
                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (_player is MyPcPlayerViewModel)
                                    {
                                        // stop player visibility
                                        if (_player is MyPcPlayerViewModel && sourcename.Equals(DmsHelper.DMSDeviceName()))
                                            _player.IsPlayListVisible = true;
                                        else
                                            _player.IsPlayListVisible = true;

                                        // Only the first MyPC music info after construction forces
                                        // the stop status. The flag is then cleared for good.
                                        if (_isAppRestarted)
                                        {
                                            _player.PlayStatus = PlayStatuses.stop;
                                            _isAppRestarted = false;
                                        }
                                    }
                                    // A queue add from search consumes the one-shot flag and keeps
                                    // the search view. Otherwise the view returns to the queue and
                                    // global search ends.
                                    if (MyPcPlaylists.Instance.IsAddtoQueueFromSearch)
                                    {
                                        MyPcPlaylists.Instance.IsAddtoQueueFromSearch = false;
                                    }
                                    else
                                    {
                                        WindowState = ViewModelBase.SearchWindowState.Queue;
                                        IsGlobalSearch = false;
                                    }
                                    
                                    // Tracing restarts only for a playing player, under the lock
                                    // that OnPlayTimeResponse takes.
                                    if (Player.PlayStatus == PlayStatuses.play)
                                    {
                                        this.OnPropertyChanged("ShowEquilizer");
                                        lock (_trackPositionTracer)
                                        {
                                            _trackPositionTracer.startTracing();
                                        }
                                    }
                                });
            }
            else
            {
                // A non-ok reply stops the player and hides its playlist. It uses _player
                // directly, so a player must already exist.
                _player.PlayStatus = PlayStatuses.stop;
                _player.IsPlayListVisible = false;
            }
        }

        /// <summary>
        /// Handles only the first play-status reply, since it removes itself. The submode then
        /// decides the follow-up: dlna and usb ask for music info, and cp asks for radio info.
        /// </summary>
        private void UicPlayStatusResponse(XElement root)
        {
            _communicator.SpeakerResponseEventProvider.OnPlayStatusResponseUic -= UicPlayStatusResponse;
            var submode = XmlServiceHelper.GetElementValue(root, "submode");
            if (submode == "dlna")
            {
                SendRequest(RequestsFactoryUic.GetMusicInfo(), ActionPriority.Normal);
            }
            else if (submode == "usb")
            {
                SendRequest(RequestsFactoryUic.GetMusicInfo(), ActionPriority.Normal);
                var playstatus = XmlServiceHelper.GetElementValue(root, "playstatus");

                // USB mode swaps in a USB player when needed, and maps "play" and "pause" onto it.
                // Other status texts leave the status unchanged.
                if (this.Player.ServiceName != "USB")
                {
                    var volumeModel = GetPlayerVolumeViewModel();
                    Player = new UsbPlayerViewModel(volumeModel, "USB");
                }
                switch (playstatus)
                {
                    case "play":
                        this.Player.PlayStatus = Models.Enums.PlayStatuses.play;
                        break;
                    case "pause":
                        this.Player.PlayStatus = Models.Enums.PlayStatuses.pause;
                        break;
                    default:
                        break;
                }
            }
            else if (submode == "cp")
            {
                // Any other submode sends no follow-up, but the Player and equalizer notifications
                // below are still raised.
                SendRequest(RequestsFactoryTuneIn.GetRadioInfo(), ActionPriority.Normal);
            }

            OnPropertyChanged("Player");
            OnPropertyChanged("ShowEquilizer");
        }

        /// <summary>
        /// Builds or updates the streaming player from a radio-info reply. Input that is not an
        /// XElement is ignored.
        /// </summary>
        private void RadioInfoResponse(object param)
        {
            var parameter = param as XElement;
            if (parameter == null)
            { return; }

            var cpName = XmlServiceHelper.GetElementValue(parameter, "cpname");
            // An ok reply can still carry an errcode. Its errmessage is shown in a modal notice
            // popup between the overlay calls.
            if (XmlServiceHelper.GetElementAttrValue(parameter, "response", "result") == "ok")
            {
                var errorcode = XmlServiceHelper.GetElementValue(parameter, "errcode");
                if (!string.IsNullOrEmpty(errorcode))
                {
                    PopUpFactory.TransparentWindowOverlay();
                    PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, XmlServiceHelper.GetElementValue(parameter, "errmessage")), EPopUpActions.Cancel, null);
                    PopUpFactory.TransparentWindowClose();
                }
                // This cp name and error code stop handling after the popup, leaving the player
                // untouched.
                if (cpName == "BugsMusic" && errorcode == "70") { return; }
            }
            if (XmlServiceHelper.GetElementAttrValue(parameter, "response", "result") == "ok")
            {
                var excMessage = XmlServiceHelper.GetElementValue(parameter, "excmessage");
                // A non-empty excmessage is shown as a toast. This cp name uses a 6000 ms toast,
                // and all others use a 5000 ms popup between the overlay calls.
                if (excMessage != string.Empty)
                {
                    if (cpName == "BugsMusic")
                        PopUpFactory.ToastMessage(excMessage, 6000, 440, 160);
                    else
                    {
                        PopUpFactory.TransparentWindowOverlay();
                        PopUpFactory.CreateToastMessagePopUp(new PopUpModel(Common.Base_NOTICE, XmlServiceHelper.GetElementValue(parameter, "excmessage")), EPopUpActions.None, null, 5000);
                        PopUpFactory.TransparentWindowClose();
                    }

                }
                // This cp name always hides the current player's playlist, before any player swap.
                if (cpName == "Milk Music" && this._player != null)
                {
                    this._player.IsPlayListVisible = false;
                }

                // The player is only rebuilt when the cp name differs from the current
                // ServiceName. A cp name not listed below leaves the current player in place.
                if (_player == null || _player.ServiceName != cpName)
                {
                    _connectionSource.SetLoadedPlayerType(false);
                    var volumeModel = GetPlayerVolumeViewModel();
                    switch (cpName)
                    {
                        case "Unknown":
                            Player = new WirelessAudio.Views.UserControls.Player.UnKnownPlayer.UnKnownPlayerViewModel("Unknown");
                            break;
                        case "TuneIn":
                            Player = new TuneInPlayerViewModel(volumeModel, cpName);
                            break;
                        case "Deezer":
                            Player = new DeezerPlayerViewModel(volumeModel, cpName);
                            break;
                        case "Napster":
                            Player = new NapsterPlayerViewModel(volumeModel, cpName);
                            break;
                        case "8tracks":
                            Player = new _8tracksPlayerViewModel(volumeModel, cpName);
                            break;
                        case "7digital":
                            Player = new _7digitalPlayerViewModel(volumeModel, cpName);
                            break;
                        case "Anghami":
                            Player = new AnghamiPlayerViewModel(volumeModel, cpName);
                            break;
                        case "Rhapsody":
                            Player = new RhapsodyPlayerViewModel(volumeModel, cpName);
                            break;
                        // Two cp names share the same player type, and each keeps its own name as
                        // ServiceName.
                        case "JB HI-FI Now":
                        case "Qobuz":
                            Player = new QobuzPlayerViewModel(volumeModel, cpName);
                            break;
                        case "JUKE":
                            Player = new JukePlayerViewModel(volumeModel, cpName);
                            break;
                        case "Murfie":
                            Player = new MurfiePlayerViewModel(volumeModel, cpName);
                            break;
                        case "Milk Music":
                            Player = new MilkMusicPlayerViewModel(volumeModel, cpName);
                            break;
                        case "iHeartRadio":
                            Player = new iHeartRadioViewModel(volumeModel, cpName);
                            break;
                        case "Pandora":
                            Player = new PandoraPlayerViewModel(volumeModel, cpName);
                            break;
                        case "Amazon":
                            Player = new AmazonPlayerViewModel(volumeModel, cpName);
                            break;
                        case "BugsMusic":
                            Player = new BugsPlayerViewModel(volumeModel, cpName);
                            break;
                        case "MelOn":
                            Player = new MelonPlayerViewModel(volumeModel, cpName);
                            break;
                        case "Tidal HiFi":
                            Player = new TIDALPlayerViewModel(volumeModel, cpName);
                            break;
                        case "SiriusXM":
                            Player = new SiriusPlayerViewModel(volumeModel, cpName);
                            break;
                    }
                }
            }
            else
            {
                // A non-ok reply always shows the error message. It then replaces the player with
                // the unknown placeholder, except for the two listed error codes of the one cp
                // name below, which return and keep the current player.
                var errorcode = XmlServiceHelper.GetElementValue(parameter, "errcode");
                PopUpFactory.TransparentWindowOverlay();
                PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, XmlServiceHelper.GetElementValue(parameter, "errmessage")), EPopUpActions.Cancel, null);
                PopUpFactory.TransparentWindowClose();
                if (cpName == "Pandora")
                {
                    if (errorcode == "72" || errorcode == "58") { return; }
                }
                Player = new WirelessAudio.Views.UserControls.Player.UnKnownPlayer.UnKnownPlayerViewModel("Unknown");
            }

            // MyPC and USB players are not loaded from radio-info replies. Every other player,
            // including one just created, reads its info from this reply.
            var isMyPC = Player is MyPcPlayerViewModel;
            var isUsb = Player is UsbPlayerViewModel;
            if (!isMyPC && !isUsb)
            {
                Player.GetPlayerInfo(parameter);
            }
            if (Player.PlayStatus == PlayStatuses.play)
            {
                lock (_trackPositionTracer)
                {
                    _trackPositionTracer.startTracing();
                }
            }

            OnPropertyChanged("Player");
            OnPropertyChanged("ShowOtherSrcToolTip");
            OnPropertyChanged("ShowEquilizer");
        }

        /// <summary>
        /// Reloads the current player from a reply and restarts tracing when it plays. It does not
        /// replace the player.
        /// </summary>
        private void UpdatePlayer(XElement root)
        {
            Player.GetPlayerInfo(root);
            if (Player.PlayStatus == PlayStatuses.play)
            {
                lock (_trackPositionTracer)
                {
                    _trackPositionTracer.startTracing();
                }
            }
            OnPropertyChanged("Player");
        }


        /// <summary>
        /// The group volume model, when set, takes precedence over the speaker's own one.
        /// </summary>
        private IVolumeViewModel GetPlayerVolumeViewModel()
        {
            IVolumeViewModel volumeViewModel = _volumeViewModel;

            if (_groupVolumeViewModel != null)
            {
                volumeViewModel = _groupVolumeViewModel;
            }

            return volumeViewModel;
        }

        private void OnSpkNameResponse(XElement parameter)
        {
            SpeakerName = XmlServiceHelper.GetElementValue(parameter, "spkname");
            // Raised after SpeakerName is set, so handlers read the new name from the sender.
            this.OnSpeakerNameChangedEvent(this);
        }

        /// <summary>
        /// Stores the index and resolves it to an image path through _speakerIconProvider.
        /// </summary>
        private void OnSpkIconResponse(XElement parameter)
        {
            int iconIndex = XmlServiceHelper.GetIntValue(parameter, "icon");
            SpeakerIconIndex = iconIndex;
            SpeakerIcon = _speakerIconProvider.GetIcon(iconIndex);
        }

        /// <summary>
        /// Runs the whole update synchronously through DispatcherWrapper.STASyncInvoke, so the
        /// source objects are touched on the STA thread.
        /// </summary>
        private void OnCurrentFuncResponse(XElement parameter)
        {
            Action action = (() =>
                {
                    if (parameter == null)                    
                    {
                        return;
                    }
                    if (_connectionSource != null)
                    {
                        // Tells the connection source whether this instance is a
                        // SoundBarViewModel.
                        _connectionSource.GetSourceSpeakerInfo(parameter, this is SoundBarViewModel, false);
                    }
                    var functionMode = XmlServiceHelper.GetElementValue(parameter, "function");
                    if (_connectionSource != null)
                        _connectionSource.SetCurConnectionType(functionMode);
                    // The first reply after construction restores the speaker's last mode and
                    // clears the flag. Later replies switch to wifi mode only when the function is
                    // "wifi".
                    if (isConsCalled)
                    {
                        Sources.SetLastSpkMode(functionMode);
                        isConsCalled = false;
                    }
                    else
                    {
                        if (functionMode == "wifi")
                            Sources.SetWiFiMode();
                    }
                });

            DispatcherWrapper.STASyncInvoke(action);
        }
        

        /// <summary>
        /// Writes the field, not the property, so the reported state is not sent back as a
        /// SetAutoUpdate request.
        /// </summary>
        private void OnAutoUpdateResponse(XElement parameter)
        {
            _autoUpdateStatus = (XmlServiceHelper.GetElementValue(parameter, "autoupdate") == "on") ? true : false;
            OnPropertyChanged("AutoUpdateStatus");
        }

        /// <summary>
        /// Writes the field directly for the same reason, because the SoundFeedbackStatus setter
        /// would send SetAudioUI.
        /// </summary>
        private void OnAudioUIResponse(XElement parameter)
        {
            _soundFeedbackStatus = (XmlServiceHelper.GetElementValue(parameter, "audioui") == "on") ? true : false;
            OnPropertyChanged("SoundFeedbackStatus");
        }

        /// <summary>
        /// The buyer drives which services Sources offers. Both steps run under the lock, so the
        /// buyer and the service list change together.
        /// </summary>
        private void OnSpeakerBuyerResponse(XElement parameter)
        {
            lock (_cpLoadedLocker)
            {                    
                this.Buyer = XmlServiceHelper.GetElementValue(parameter, "buyer");
                this._sources.GetServicesRelativelyBuyer(this.Buyer);                    
            }

        }

        private void OnSpeakerWifiRegionResponse(XElement parameter)
        {
            this.WifiRegion = XmlServiceHelper.GetElementValue(parameter, "wifi");
        }

        /// <summary>
        /// Static, so across all speaker instances in the process the update dialog appears at most
        /// once.
        /// </summary>
        private static bool _isAppUpdateShown;

        // The speaker names the lowest app version it works with; an older app offers its update once.
        private void OnValidAppVersionResponse(XElement root)
        {
            Version valid;
            // Returns when the prompt was already shown or the version does not parse. It also
            // returns when the speaker's minimum is not above the app version. For example,
            // minimum 2.1.0 with app 2.0.5 shows the dialog, while 2.0.5 does not.
            if (_isAppUpdateShown || !Version.TryParse(XmlServiceHelper.GetElementValue(root.Descendants("response").FirstOrDefault(), "version"), out valid)
                || valid <= new Version(SettingsViewModel.AppVersion))
            {
                return;
            }
            // The flag is set before the dialog is queued, so replies arriving in the meantime do
            // not queue a second one.
            _isAppUpdateShown = true;
            Application.Current.Dispatcher.BeginInvoke(new Action(() => new ApplicationUpdate(Common.UpdateVersionNotice, Common.Menu_Settings_AppVersionTitle).ShowDialog()));
        }

        /// <summary>
        /// A null root is ignored. Both values come from the first response element.
        /// </summary>
        private void OnSoftwareVersionResponse(XElement root)
        {
            if (root == null) { return; }
            XElement response = root.Descendants("response").FirstOrDefault();
            SoftwareVersion = XmlServiceHelper.GetElementValue(response, "version");
            DisplayVersion = XmlServiceHelper.GetElementValue(response, "displayversion");
        }

        /// <summary>
        /// Reads only the Subversion1 value from the first response element.
        /// </summary>
        private void OnSubSoftwareVersionResponse(XElement root)
        {
            if (root == null) { return; }
            XElement response = root.Descendants("response").FirstOrDefault();
            SubSoftwareVersion = XmlServiceHelper.GetElementValue(response, "Subversion1");
        }

        private void OnPausePlaybackEventResponse(XElement objt)
        {
            //UI Culture and Culture
            var appCulture = Application.Current.Dispatcher.Thread.CurrentCulture;
            var appUICulture = Application.Current.Dispatcher.Thread.CurrentUICulture;
            // Copies the UI thread's cultures, as the music-info handler does.
            Thread.CurrentThread.CurrentCulture = appCulture;
            Thread.CurrentThread.CurrentUICulture = appUICulture;

            // Only a MyPC player whose SourceName is the MyPC title is paused. Other players keep
            // their status, although the equalizer binding is still refreshed.
            if (_player is MyPcPlayerViewModel)
            {
                if ((_player as MyPcPlayerViewModel).SourceName.Equals(Common.Title_MyPC))
                {
                    _player.PlayStatus = Models.Enums.PlayStatuses.pause;
                }
            }
            this.OnPropertyChanged("ShowEquilizer");
        }

        /// <summary>
        /// On ok, marks the player as playing at the reported playtime. The busy flag clears
        /// whatever the result.
        /// </summary>
        private void OnStartPlaybackEventResponse(XElement objt)
        {
            if (XmlServiceHelper.GetElementAttrValue(objt, "response", "result") == "ok")
            {
                _player.PlayStatus = Models.Enums.PlayStatuses.play;
                _player.TrackPosition = XmlServiceHelper.GetIntValue(objt, "playtime");
            }
            _player.IsBusy = false;
            var spkLst = SpeakerListViewModel.getInstance();
            // Only a grouped speaker is shown the equalizer here. The ShowEquilizer re-read right
            // after also updates surround speakers.
            var subSpk = spkLst.Speakers.FirstOrDefault(obj => obj.MasterSpeakerIp == this.SpeakerIp) as GroupedSpeakerViewModel;
            if (subSpk != null)
                subSpk.ShowEquilizer = Visibility.Visible;
            this.OnPropertyChanged("ShowEquilizer");
        }

        /// <summary>
        /// On ok, stops and rewinds to 0. The busy flag clears whatever the result.
        /// </summary>
        private void OnStopPlaybackEventResponse(XElement obj)
        {
            if (XmlServiceHelper.GetElementAttrValue(obj, "response", "result") == "ok")
            {
                _player.PlayStatus = Models.Enums.PlayStatuses.stop;
                _player.TrackPosition = 0;
            }
            _player.IsBusy = false;
            this.OnPropertyChanged("ShowEquilizer");
        }

        private void Cp_SignOutStatus(int isSignOut, String serviceName)
        {
            // The busy flag is cleared on every sign-out notice, before the checks below.
            _player.IsBusy = false;
            // Only an isSignOut of 0 for the current, signed-in service counts. The names match
            // case-insensitively, so "spotify" matches "Spotify". The player is then stopped and
            // replaced with the unknown placeholder.
            if (isSignOut == 0 &&
            _sources != null && _sources.CurrentService != null && _sources.CurrentService.IsSignIn && _sources.CurrentService.ServiceName.ToLower().Equals(serviceName.ToLower()))
            {
                _player.IsBusy = false;
                _player.PlayStatus = WirelessAudio.Models.Enums.PlayStatuses.stop;
                OnPropertyChanged("ShowEquilizer");
                Player = new UnKnownPlayerViewModel("Unknown");
            }

        }

        /// <summary>
        /// Attached to _connectionSource.OnSourceChangedEvent in SetConnectionSource and removed in
        /// Dispose.
        /// </summary>
        protected void OnSourceChangedEvent(XElement data, ConnectionType type)
        {
            GetPlayerForSource(data, type);
        }

        #endregion Public Methods...

        

        #endregion
        #endregion

        #region Commands

        private ICommand _editSpeakerNameCommand;

        public ICommand EditSpeakerNameCommand
        {
            get
            {
                // Only enters edit mode. The new name is sent later by RenameSpeakerCommand.
                return _editSpeakerNameCommand ?? (_editSpeakerNameCommand = new RelayCommand(o =>
                {
                    IsEditMode = true;
                }));
            }
        }

        private ICommand _renameSpeakerCommand;

        public ICommand RenameSpeakerCommand
        {
            get
            {
                return _renameSpeakerCommand ?? (_renameSpeakerCommand = new STARelayCommand(ExecuteRenameSpeakerCommand));
            }
        }

        ICommand _changeSoundFeedBackStatusCommand;

        public ICommand ChangeSoundFeedBackStatusCommand
        {
            get
            {
                return _changeSoundFeedBackStatusCommand ?? (_changeSoundFeedBackStatusCommand = new STARelayCommand(ExecuteChangeSoundFeedBackStatusCommand));
            }
        }

        ICommand _cancelSoundFeedBackStatusCommand;

        public ICommand CancelSoundFeedBackStatusCommand
        {
            get
            {
                return _cancelSoundFeedBackStatusCommand ?? (_cancelSoundFeedBackStatusCommand = new STARelayCommand(ExecuteCancelSoundFeedBackStatusCommand));
            }
        }

        private ICommand _changeSpeakerIconCommand;
        public ICommand ChangeSpeakerIconCommand
        {
            get
            {
                // The parameter must be a boxed int, because ExecuteChangeSpeakerIconCommand casts
                // it directly.
                return _changeSpeakerIconCommand ?? (_changeSpeakerIconCommand = new RelayCommand(ExecuteChangeSpeakerIconCommand));
            }
        }

        private ICommand _weakSignalCommand;

        public virtual ICommand WeakSignalCommand
        {
            get
            {
                // Shows a fixed 6000 ms toast about a weak network signal.
                return _weakSignalCommand ?? (_weakSignalCommand = new RelayCommand(p =>
                {
                    PopUpFactory.ToastMessage(Common.HTS_STD_CURRENT_NETWORK_SIGNAL_WEEK, 6000, 440, 160);
                }));
            }
        }

        private ICommand _showEqualizerCommand;

        public virtual ICommand ShowEqualizerCommand
        {
            get
            {
                // Asks the speaker for its EQ mode, then opens the equalizer modal with this
                // instance as DataContext. The command does not return until the window closes.
                return _showEqualizerCommand ?? (_showEqualizerCommand = new RelayCommand(p =>
                {
                    this._communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetEQMode(), ActionPriority.Normal);
                    EqualizerWindow win = new WirelessAudio.Views.Equalizer.EqualizerWindow();
                    win.DataContext = this;
                    win.ShowDialog();
                }));
            }
        }

        private ICommand _showSourceCommand;

        public ICommand ShowSourceCommand
        {
            get
            {
                return _showSourceCommand ?? (_showSourceCommand = new RelayCommand(ExecuteShowSourceCommand));
            }
        }

        private ICommand _objectDropCommand;
        private ICommand _parentObjectDropCommand;
        /// <summary>
        /// The getter's command always handles drops here. Assigning this property does not replace
        /// it, but stores the command that device drops are forwarded to.
        /// </summary>
        public ICommand ObjectDropCommand
        {
            get
            {
                return _objectDropCommand ?? (_objectDropCommand = new RelayCommand(e =>
                    {
                        ObjectDropExecute(e);
                    }));
            }
            set
            {
                this._parentObjectDropCommand = value;
            }
        }

        /// <summary>
        /// The type checks are independent, so an object matching more than one type takes each
        /// matching path.
        /// </summary>
        private void ObjectDropExecute(Object e)
        {
            if (e is MyPcSongListItem)
            {
                var song = e as MyPcSongListItem;
                // A MyPC song plays from the local DMS uid in the "myphone" mode, at its object id
                // and play index.
                _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryDms.SetFolderPlaybackControl(DmsHelper.DmsUid, "songs", song.ObjectID, song.PlayIndex, "myphone", ""), ActionPriority.Normal);
            }

            if (e is AudioListViewItem)
            {
                var song = e as AudioListViewItem;
                // A song from another media server uses that server's DMS id and name in the
                // "allshare" mode.
                _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryDms.SetFolderPlaybackControl(song.Model.DMS.ID, "songs", song.ObjectID, song.PlayIndex, "allshare", song.Model.DMS.Name), ActionPriority.Normal);
            }
            if (e is IDevice)
            {
                // A dropped device is forwarded as an array of this speaker and the dropped
                // device, but only when a parent command was assigned through ObjectDropCommand.
                if (this._parentObjectDropCommand != null)
                    this._parentObjectDropCommand.Execute(new IDevice[] { this, e as IDevice });
            }
        }

        private void ExecuteShowSourceCommand(object parameter)
        {
            _connectionSource.ShowSourceWindow();
        }

        /// <summary>
        /// Neither command is created here. Both stay null unless assigned from outside.
        /// </summary>
        public ICommand ShowGroupViewCommand
        {
            get; set;
        }

        public ICommand SetSurroundCommand
        {
            get; set;
        }

        #region FEEDBACK SAVING
        /// <summary>
        /// Commits the current value as the new restore point, then sends it again to the speaker.
        /// </summary>
        private void ExecuteChangeSoundFeedBackStatusCommand(object parameter)
        {
            _IntialFeedBackStatus = SoundFeedbackStatus;
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetAudioUI(SoundFeedbackStatus), ActionPriority.Normal);
        }
        /// <summary>
        /// Restores the last committed value through InitializeSoundFeedBackStatusCommand.
        /// </summary>
        private void ExecuteCancelSoundFeedBackStatusCommand(object parameter)
        {
            InitializeSoundFeedBackStatusCommand();
        }
        /// <summary>
        /// Goes through the SoundFeedbackStatus setter, which also enqueues SetAudioUI with the
        /// restored value.
        /// </summary>
        public void InitializeSoundFeedBackStatusCommand()
        {
            SoundFeedbackStatus = _IntialFeedBackStatus;
        }
        #endregion
        /// <summary>
        /// A null parameter throws on ToString. A blank or whitespace-only name is ignored. The
        /// name is sent untrimmed.
        /// </summary>
        private void ExecuteRenameSpeakerCommand(object parameter)
        {
            if (!string.IsNullOrEmpty(parameter.ToString().Trim()))
            {
                // In "avsync" group mode the rename is passed to the surround object's own
                // command. If no surround object exists, nothing is sent.
                if (_communicator != null && _communicator.MainInfoModel.GroupMode.Equals("avsync"))
                {
                    if (SpeakerListViewModel.getInstance().getSurroundObject != null)
                    {
                        SpeakerListViewModel.getInstance().getSurroundObject.RenameSpeakerCommand.Execute(parameter);
                    }
                }
                else
                {
                    if (this._communicator != null)
                        _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetSpkName(parameter.ToString()), ActionPriority.Normal);
                }
            }
        }

        /// <summary>
        /// The unboxing cast throws InvalidCastException for anything other than an int.
        /// SpeakerIcon only changes when the speaker's icon reply arrives.
        /// </summary>
        private void ExecuteChangeSpeakerIconCommand(object parameter)
        {
            var iconIndex = (int)parameter;
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetSpeakerIcon(iconIndex), ActionPriority.Normal);
        }
        #region

        public void AddSlaveSpeaker(IDevice device)
        {

        }
        #endregion

        /// <summary>
        /// Runs once, on the first play-status reply. It detaches itself, attaches the version,
        /// settings and region handlers, and only then enqueues their requests, so no reply arrives
        /// unheard. Being virtual, derived speakers can change this second batch.
        /// </summary>
        protected virtual void DelayedRequests(XElement x)
        {
            _communicator.SpeakerResponseEventProvider.OnPlayStatusResponseUic -= DelayedRequests;
            //Audio UI
            _communicator.SpeakerResponseEventProvider.OnAudioUIResponse += OnAudioUIResponse;

            //Software Version
            _communicator.SpeakerResponseEventProvider.OnSoftwareVersionResponse += OnSoftwareVersionResponse;
            _communicator.SpeakerResponseEventProvider.OnValidAppVersionResponse += OnValidAppVersionResponse;
            _communicator.SpeakerResponseEventProvider.OnSubSoftwareVersionResponse += OnSubSoftwareVersionResponse;
            _communicator.SpeakerResponseEventProvider.OnAutoUpdateResponse += OnAutoUpdateResponse;
            _communicator.SpeakerResponseEventProvider.OnSpeakerBuyerResponse += OnSpeakerBuyerResponse;
            _communicator.SpeakerResponseEventProvider.OnSpeakerWifiRegionResponse += OnSpeakerWifiRegionResponse;

            // The LED handler is attached after the first requests are queued, but before the
            // wifi-region and buyer requests.
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetAudioUI(), ActionPriority.Normal);
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetSoftwareVersion(), ActionPriority.Normal);
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetSubSoftwareVersion(), ActionPriority.Normal);
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetValidAppVersion(), ActionPriority.Normal);
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetAutoUpdate(), ActionPriority.Normal);
            _communicator.SpeakerResponseEventProvider.OnLedStatusResponse += OnLedStatusResponse;
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetSpeakerWifiRegion(), ActionPriority.Normal);
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetSpeakerBuyer(), ActionPriority.Normal);
        }

        /// <summary>
        /// Stores the test flag and passes the current buyer with it, so Sources can rebuild its
        /// service list for the test.
        /// </summary>
        public void AmazonTuneInOnlyTest(bool testFlag)
        {
            this.IsAmazonTuneInOnlyTest = testFlag;
            this._sources.AmazonTuneInOnlyTest(this._buyer, testFlag);
        }


        private bool _isAmazonTuneInOnlyTest;

        public bool IsAmazonTuneInOnlyTest
        {
            get { return _isAmazonTuneInOnlyTest; }
            set { _isAmazonTuneInOnlyTest = value;
            OnPropertyChanged("IsAmazonTuneInOnlyTest");
            }
        }

        #endregion
    }
}
