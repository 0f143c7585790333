/*
 * Backs the settings pages for speakers and hubs, where each instance's SpeakeSettingsState picks
 * which behavior applies. The constructor stores the device list. For some states it also flags
 * speakers as valid, saves their LED and sound-feedback status, hooks the static upgrade callbacks
 * on BaseSpeakerViewModel and preselects a speaker. The filtered list properties refill reused
 * collections on each read, from either the passed speakers or the SpeakerListViewModel singleton.
 * The SelectedSpeaker setter runs per-state side effects such as toasts and equalizer requests.
 * Commands enqueue requests on each speaker's Communicator queue, and upgrade replies come back
 * through the hooked callbacks, which move the three update slides forward.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Devices;
using WirelessAudio.Devices.HTSDevice;
using WirelessAudio.Devices.HUBDevice;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using MVVM.Base;
using System;
using System.Collections.Generic;
using System.Windows;
using WirelessAudio.PrimitivesMVVM;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.Timers;

namespace WirelessAudio.ViewModels
{
    /// <summary>
    /// Change notifications pass property names as plain strings to OnPropertyChanged, so renaming
    /// a property means changing its string as well.
    /// </summary>
    public class SettingsViewModel : WirelessAudio.PrimitivesMVVM.ViewModelBase
    {
        /// <summary>
        /// The main constructor fills only one of these two, depending on the state, and leaves the
        /// other null.
        /// </summary>
        private readonly ObservableCollection<IDevice> _speakers;
        private readonly ObservableCollection<IDevice> _hubs;
        private SpeakeSettingsState _settingsState;
        /// <summary>
        /// Created only on the speaker path of the main constructor; a 3000 ms timer the AP info
        /// command uses to clear IsBusyWait, null in hub mode and for the state-only constructor.
        /// </summary>
        private System.Timers.Timer _timer;
        private bool _isBusyWait;
        private IDevice _selectedSpeaker;
        private IDevice _selectedHub;
        private ICommand _hyperlinkCommand;
        private ICommand _hyperlinkEMailCommand;
        private Visibility _firstSlideVisible;
        private int _upgradeStatusPercentage;
        private ICommand _sApInfoCommand;
        private ICommand _softwareUpdateCommand;
        private ICommand _softwareUpdateOKCommand;
        private ICommand _softwareUpdateCancelCommand;

        private int _speakerCount;
        /// <summary>
        /// Counts speakers that reported a successful upgrade start; OnUpgradeStartSuccess compares
        /// it with SpeakerCount to decide when the run is complete.
        /// </summary>
        private int _upgradeCount = 0;
        /// <summary>
        /// These list fields are created once and refilled by their getters, so a bound view keeps
        /// the same collection instance while its contents change.
        /// </summary>
        private ObservableCollection<IDevice> _ledspeakers = new ObservableCollection<IDevice>();
        private ObservableCollection<IDevice> _editNameSpeakers = new ObservableCollection<IDevice>();
        private ObservableCollection<IDevice> speakersLink = new ObservableCollection<IDevice>();
        private ObservableCollection<IDevice> speakersEQ = new ObservableCollection<IDevice>();
        private ObservableCollection<IDevice> _speakersSoundbar = new ObservableCollection<IDevice>();

        private Visibility _midSlideVisible = Visibility.Collapsed;
        private Visibility _lastSlideVisible = Visibility.Collapsed;
        /// <summary>
        /// Shown on the update slide until OnUpgradeStartedOrCompleted sees every speaker
        /// completed.
        /// </summary>
        private string _updateStatusMessage = "Updating...";
        private bool _isOKButtonVisible;

        /// <summary>
        /// The passed collection becomes Speakers in every state but HubWirelessBand, where it
        /// becomes Hubs instead. The timer, the upgrade hooks and the preselection are only set up
        /// on the speaker path, so in hub mode Speakers and the timer stay null.
        /// </summary>
        public SettingsViewModel(ObservableCollection<IDevice> speakers, SpeakeSettingsState speakerServiceState)
        {
            _settingsState = speakerServiceState;

            if (speakerServiceState != SpeakeSettingsState.HubWirelessBand)
            {
                _speakers = speakers;
                _timer = new System.Timers.Timer(3000);
                OnPropertyChanged("Speakers");
                
                if (_settingsState == SpeakeSettingsState.SoftwareAutoUpdate)
                {
                    // Static: this view takes them from the views opened before it.
                    BaseSpeakerViewModel.UpgradeStartedOrCompletedEvent = OnUpgradeStartedOrCompleted;

                    // Replies to the start request arrive here: success advances the progress
                    // slides, while an error resets them and stops the other speakers.
                    BaseSpeakerViewModel.UpgradeStartSuccessEvent = OnUpgradeStartSuccess;
                    BaseSpeakerViewModel.UpgradeStartErrorEvent = OnUpgradeStartError;
                }

                // A grouped speaker only counts as valid when it is the master of some group in
                // the singleton list, and ungrouped speakers are always valid; the SelectedSpeaker
                // setter later reads this flag to decide on the not-available toast.
                if (_settingsState == SpeakeSettingsState.SleepTimer)
                {
                    foreach (var speaker in _speakers)
                    {
                        if ((speaker as BaseSpeakerViewModel).IsGrouped == true)
                        {
                            SpeakerListViewModel speakerViewModel = SpeakerListViewModel.getInstance();
                            
                            foreach (var master in speakerViewModel.Speakers)
                            {
                                if (master is GroupedSpeakerViewModel)
                                {
                                    // The flag is rewritten for each group checked and the loop
                                    // stops at the first match, so for a non-master the last group
                                    // seen decides; if the list holds no group at all, the flag
                                    // keeps whatever value it had.
                                    if (speaker.SpeakerIp == (master as GroupedSpeakerViewModel).MasterSpeakerIp)
                                    {
                                        (speaker as BaseSpeakerViewModel).ValidSettingSpeaker = true;
                                        break;
                                    }
                                    else
                                    {
                                        (speaker as BaseSpeakerViewModel).ValidSettingSpeaker = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            (speaker as BaseSpeakerViewModel).ValidSettingSpeaker = true;
                        }
                    }
                }

                // Saved before the preselection below, so the captured status is the one from when
                // the page opened; the setter's own SaveInitialStatus call then finds the speaker
                // already in the set and changes nothing.
                if (_settingsState == SpeakeSettingsState.FrontLed || _settingsState == SpeakeSettingsState.SoundFeedback)
                {
                    foreach (var speaker in _speakers.OfType<BaseSpeakerViewModel>())
                    {
                        SaveInitialStatus(speaker);
                    }
                }

                // Preselects the speaker held by the SpeakerLocator resource through the
                // SelectedSpeaker setter, so that setter's per-state side effects (toasts, saved
                // status, equalizer requests) already run during construction.
                var value = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
                if (value != null)
                {
                    var ss = value.CurrentSpeaker;
                    var spk = ss as BaseSpeakerViewModel;
                    if (spk != null)
                    {
                        SelectedSpeaker = spk;
                    }
                }
            }
            else
            {
                // Hub mode asks each HubDeviceViewModel for its Wi-Fi band right away; other
                // device types in the list are kept but not queried.
                _hubs = speakers;
                foreach (IDevice sd in _hubs)
                {
                    if (sd is HubDeviceViewModel)
                    {
                        (sd as HubDeviceViewModel).GetWifiBand();
                    }
                }
            }
        }


        /// <summary>
        /// Only records the state; Speakers, Hubs and the timer stay null, so members that read
        /// them cannot be used on an instance built this way.
        /// </summary>
        public SettingsViewModel(SpeakeSettingsState speakerServiceState)
        {
            _settingsState = speakerServiceState;
        }

        // Cancel puts back what each speaker had when the page opened, or first showed it if it was found later (the speaker's echo of a change doesn't move it).
        internal readonly HashSet<BaseSpeakerViewModel> _initialStatusSaved = new HashSet<BaseSpeakerViewModel>();

        /// <summary>
        /// HashSet.Add returns false for a speaker already recorded, so only the first call per
        /// speaker copies LedStatus and SoundFeedbackStatus into the speaker's initial-status
        /// fields; a null speaker is ignored.
        /// </summary>
        private void SaveInitialStatus(BaseSpeakerViewModel speaker)
        {
            if (speaker != null && _initialStatusSaved.Add(speaker))
            {
                speaker._initialLedStatus = speaker.LedStatus;
                speaker._IntialFeedBackStatus = speaker.SoundFeedbackStatus;
            }
        }

        public ObservableCollection<IDevice> Speakers
        {
            get { return _speakers; }
        }
        /// <summary>
        /// Rebuilt on every read. Speakers whose model name matches none of the listed models are
        /// marked valid, with the selected one moved to the front. Listed models are marked invalid
        /// and appended at the end. Devices that are not BaseSpeakerViewModel are left out.
        /// </summary>
        public ObservableCollection<IDevice> LEDSpeakers
        {
            get
            {
                _ledspeakers.Clear();
                foreach (var sd in _speakers)
                {
                    if (sd is BaseSpeakerViewModel)
                    {
                        // Matching is by substring, so a name containing HW-J6500R also matches
                        // HW-J6500 and HW-J650.
                        if (!((sd as BaseSpeakerViewModel).ModelName.Contains("SPK-WAM3500") || (sd as BaseSpeakerViewModel).ModelName.Contains("SPK-WAM5500") || (sd as BaseSpeakerViewModel).ModelName.Contains("HW-J8500") || (sd as BaseSpeakerViewModel).ModelName.Contains("HW-J7500") || (sd as BaseSpeakerViewModel).ModelName.Contains("HW-H750") ||
                          (sd as BaseSpeakerViewModel).ModelName.Contains("HW-J650") || (sd as BaseSpeakerViewModel).ModelName.Contains("HW-J6500") || (sd as BaseSpeakerViewModel).ModelName.Contains("HW-J6500R") ||
                          (sd as BaseSpeakerViewModel).ModelName.Contains("HW-J7500R") || (sd as BaseSpeakerViewModel).ModelName.Contains("HW-J8500R") || (sd as BaseSpeakerViewModel).ModelName.Contains("HW-K650") || (sd as BaseSpeakerViewModel).ModelName.Contains("HW-K950") || (sd as BaseSpeakerViewModel).ModelName.Contains("HW-K850")))
                        {
                            if (SelectedSpeaker == sd)
                            {
                                _ledspeakers.Insert(0, sd);
                            }
                            else
                            {
                                _ledspeakers.Add(sd);
                            }

                            (sd as BaseSpeakerViewModel).ValidSettingSpeaker = true;
                        }
                        else
                        {
                            (sd as BaseSpeakerViewModel).ValidSettingSpeaker = false;

                            _ledspeakers.Add(sd);
                        }
                    }

                }
                return _ledspeakers;
            }
        }
        /// <summary>
        /// Unlike the other lists this one is never cleared: each read only adds singleton
        /// AllSpeakers entries not yet present, skipping groups and surround sets, so a removed
        /// speaker stays listed for the life of this instance.
        /// </summary>
        public ObservableCollection<IDevice> EditNameSpeakers
        {
            get
            {
                foreach (var speaker in SpeakerListViewModel.getInstance().AllSpeakers)
                {
                    if (!(speaker is GroupedSpeakerViewModel) && !(speaker is SurroundViewModel) && !_editNameSpeakers.Contains(speaker))
                    {
                        _editNameSpeakers.Add(speaker);
                    }
                }
                return _editNameSpeakers;
            }
        }
        public ObservableCollection<IDevice> Hubs
        {
            get
            {
                return _hubs;
            }
        }
        /// <summary>
        /// Keeps only LinkMateViewModel entries from the page's own speakers; returns an empty list
        /// when Speakers is null, as in hub mode.
        /// </summary>
        public ObservableCollection<IDevice> SpeakersLinkMate
        {
            get
            {
                if (speakersLink.Count > 0)
                {
                    speakersLink.Clear();
                }
                
                if (_speakers != null)
                {
                    foreach (var sd in _speakers)
                    {
                        if (sd is LinkMateViewModel)
                        {
                            speakersLink.Add(sd);
                        }
                    }
                }
                
                return speakersLink;
            }
        }

        /// <summary>
        /// Draws on the singleton's top-level Speakers rather than this page's list. Groups are
        /// flattened into their members, surround sets are skipped, and HTS and LinkMate devices
        /// are left out at both levels. The selected speaker goes to index 0.
        /// </summary>
        public ObservableCollection<IDevice> SpeakersEQ
        {
            get
            {
                if (speakersEQ.Count > 0)
                {
                    speakersEQ.Clear();
                }
                foreach (var speaker in SpeakerListViewModel.getInstance().Speakers)
                {
                    if (!(speaker is SurroundViewModel))
                    {
                        if (speaker is GroupedSpeakerViewModel)
                        {
                            foreach (var groupedspeaker in (speaker as GroupedSpeakerViewModel).Speakers)
                            {
                                if (!(groupedspeaker is HtsDevice) && !(groupedspeaker is LinkMateViewModel))
                                {
                                    if (SelectedSpeaker == groupedspeaker)
                                    {
                                        speakersEQ.Insert(0, groupedspeaker);
                                    }
                                    else
                                    {
                                        speakersEQ.Add(groupedspeaker);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (!(speaker is LinkMateViewModel) && !(speaker is HtsDevice))
                            {
                                if (SelectedSpeaker == speaker)
                                {
                                    speakersEQ.Insert(0, speaker);
                                }
                                else
                                {
                                    speakersEQ.Add(speaker);
                                }
                            }
                        }
                    }
                }
                return speakersEQ;
            }
        }

        /// <summary>
        /// Keeps only SoundBarViewModel entries from the page's speakers, rebuilt on each read.
        /// </summary>
        public ObservableCollection<IDevice> SpeakersSoundbar
        {
            get
            {
                if (_speakersSoundbar.Count > 0)
                {
                    _speakersSoundbar.Clear();
                }
                foreach (var sd in _speakers)
                {
                    if (sd is SoundBarViewModel)
                    {
                        _speakersSoundbar.Add(sd);
                    }
                }
                return _speakersSoundbar;
            }
        }
        public bool IsBusyWait
        {
            get
            {
                return this._isBusyWait;
            }

            set
            {
                this._isBusyWait = value;
                this.OnPropertyChanged("IsBusyWait");
            }
        }

        /// <summary>
        /// In EditSpeakerName state a group or surround selection is swapped for a plain speaker.
        /// Example: a group at index 0 of the singleton list with SpeakerCount 3 returns the page's
        /// element 1, while a group at any other index, or with one speaker, returns element 0. A
        /// null selection comes back as null, since null matches neither type.
        /// </summary>
        public IDevice SelectedSpeaker
        {
            get 
            {
                if (_settingsState == SpeakeSettingsState.EditSpeakerName)
                {
                    
                    if (!(_selectedSpeaker is GroupedSpeakerViewModel) && !(_selectedSpeaker is SurroundViewModel ))
                    {
                        return _selectedSpeaker;
                    }
                    if (SpeakerCount > 0)
                    {
                        if ((SpeakerListViewModel.getInstance().Speakers.IndexOf(_selectedSpeaker)) == 0 && SpeakerCount > 1)
                        {
                            return _speakers.ElementAt(SpeakerListViewModel.getInstance().Speakers.IndexOf(_selectedSpeaker) + 1);
                        }
                        else
                        {
                            return _speakers.ElementAt(0);
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                    return _selectedSpeaker;    
            }
            // Stores the value first, then runs the side effects for the current state, and raises
            // the change last, so bound views see the new value only after the saved status and
            // requests are in place.
            set 
            {
                _selectedSpeaker = value;
                if (_settingsState == SpeakeSettingsState.SleepTimer && _selectedSpeaker != null)
                {
                    if ((_selectedSpeaker as BaseSpeakerViewModel).IsGrouped == true)
                    {
                        // ValidSettingSpeaker comes from the constructor's SleepTimer pass; a
                        // grouped speaker that is not a group master gets this toast but stays
                        // selected.
                        if ((_selectedSpeaker as BaseSpeakerViewModel).ValidSettingSpeaker == false)
                        {
                            PopUpFactory.ToastMessage(Resources.Common.HTS_SID_SLEEP_TIMER_NOT_CURRENTLY_AVAILABLE_SPEAKER_CHECK, 6000, 440, 160);   
                        } 
                    }
                }
                // A speaker first selected after the page opened gets its status saved here; later
                // selections of it keep the first saved values.
                if (_settingsState == SpeakeSettingsState.FrontLed || _settingsState == SpeakeSettingsState.SoundFeedback)
                {
                    SaveInitialStatus(_selectedSpeaker as BaseSpeakerViewModel);
                }
                if (_settingsState == SpeakeSettingsState.FrontLed && _selectedSpeaker != null)
                {
                    if (_selectedSpeaker is BaseSpeakerViewModel)
                    {
                        // Soundbar models get a no-LED toast and the two WAM models a
                        // not-supported toast; in both cases the selection is kept.
                        if ((_selectedSpeaker as BaseSpeakerViewModel).ModelName.Contains("HW-J8500") || (_selectedSpeaker as BaseSpeakerViewModel).ModelName.Contains("HW-J7500") || (_selectedSpeaker as BaseSpeakerViewModel).ModelName.Contains("HW-H750") ||
                          (_selectedSpeaker as BaseSpeakerViewModel).ModelName.Contains("HW-J650") || (_selectedSpeaker as BaseSpeakerViewModel).ModelName.Contains("HW-J6500") || (_selectedSpeaker as BaseSpeakerViewModel).ModelName.Contains("HW-J6500R") ||
                          (_selectedSpeaker as BaseSpeakerViewModel).ModelName.Contains("HW-J7500R") || (_selectedSpeaker as BaseSpeakerViewModel).ModelName.Contains("HW-J8500R") || (_selectedSpeaker as BaseSpeakerViewModel).ModelName.Contains("HW-K650") || (_selectedSpeaker as BaseSpeakerViewModel).ModelName.Contains("HW-K950"))
                        {
                            Rect rect = SystemParameters.WorkArea;
                            // Places the toast relative to the work area's midpoint: a work area
                            // ending at 1920 gives 960 - 120 = 840.
                            int xPos = (int)(rect.Right / 2) - Convert.ToInt32(120);
                            PopUpFactory.ToastMessage("This device doesn't have a front LED light.", 2000, xPos, 260);
                        }
                        else if ((_selectedSpeaker as BaseSpeakerViewModel).ModelName.Contains("SPK-WAM3500") || (_selectedSpeaker as BaseSpeakerViewModel).ModelName.Contains("SPK-WAM5500"))
                        {
                            Rect rect = SystemParameters.WorkArea;
                            int xPos = (int)(rect.Right / 2) - Convert.ToInt32(120);
                            PopUpFactory.ToastMessage("This device is not supported.", 2000, xPos, 260);
                        }
                    }
                }
                if (_settingsState == SpeakeSettingsState.Equalizer)
                {
                    if (_selectedSpeaker != null)
                    {
                        // When the device has no communicator, no equalizer requests are sent and
                        // the page gets no fresh values.
                        if (_selectedSpeaker.Communicator != null)
                        {
                            // The page's equalizer listens before the replies come: GetEQMode's gives the bass/treble/balance/DRC that Close puts back.
                            var equalizer = (_selectedSpeaker as BaseSpeakerViewModel)?.Equalizer;
                            _selectedSpeaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetEQMode(), ActionPriority.Normal, false);
                            _selectedSpeaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.Get7BandEQList(), ActionPriority.Normal, false);
                            _selectedSpeaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetCurrentEQMode(), ActionPriority.Normal, false);
                        }
                    }
                }
                this.OnPropertyChanged("SelectedSpeaker"); 
            }
        }
        public IDevice SelectedHub
        {
            get
            {
                return _selectedHub;
            }
            set
            {
                _selectedHub = value;
                this.OnPropertyChanged("SelectedHub");
            }
        }
        public SpeakeSettingsState SettingsState
        {
            get
            {
                return _settingsState;
            }
            set 
            {
                _settingsState = value;
                this.OnPropertyChanged("SettingsState");
            }
        }

        /// <summary>
        /// Reads the AssemblyFileVersion attribute of the executing assembly, so the shown version
        /// follows the file version, not the assembly version.
        /// </summary>
        public static string AppVersion
        {
            get
            {
                var versionAttribute=(AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyFileVersionAttribute), false);

                var version = versionAttribute.Version;
                
                return version;
            }
        }

        /// <summary>
        /// Starts whatever string the view passes as the command parameter through Process.Start; a
        /// null or non-string parameter does nothing.
        /// </summary>
        private void OnHyperlink(object parametr)
        {
            var uri = parametr as string;

            if (uri == null) return;

            Process.Start(new ProcessStartInfo(uri));
        }

        /// <summary>
        /// Ignores its parameter and starts the link held in the OpenSourceLicenses_1_2 resource
        /// string.
        /// </summary>
        private void OnHyperlinEMail(object parametr)
        {
            string uri = Resources.Common.OpenSourceLicenses_1_2;

            Process.Start(new ProcessStartInfo(uri));
        }

        public ICommand HyperlinkCommand
        {
            // Each command is created on first read and then reused.
            get { return _hyperlinkCommand ?? (_hyperlinkCommand = new Command(OnHyperlink)); }
        }

        public ICommand HyperlinkEMailCommand
        {
            get { return _hyperlinkEMailCommand ?? (_hyperlinkEMailCommand = new Command(OnHyperlinEMail)); }
        }

        public Visibility FirstSlideVisible
        {
            get
            {
                return _firstSlideVisible;
            }
            // Every set, including the Collapsed set when an update starts, queues software and
            // sub-software version requests to each speaker before notifying, so Speakers must not
            // be null when this is set.
            set
            {
                _firstSlideVisible = value;

                RefreshSoftwareVersionAndSubVersion();
                this.OnPropertyChanged("FirstSlideVisible");
            }
        }

        public Visibility MidSlideVisible
        {
            get
            {
                return _midSlideVisible;
            }
            set
            {
                _midSlideVisible = value;
                this.OnPropertyChanged("MidSlideVisible");
            }
        }

        public Visibility LastSlideVisible
        {
            get
            {
                return _lastSlideVisible;
            }
            set
            {
                _lastSlideVisible = value;
                this.OnPropertyChanged("LastSlideVisible");
            }
        }


        public int UpgradeStatusPercentage
        {
            get
            {
                return _upgradeStatusPercentage;
            }
            set
            {
                _upgradeStatusPercentage = value;
                this.OnPropertyChanged("UpgradeStatusPercentage");
            }
        }

        public ICommand SApInfoCommand
        {
            get { return _sApInfoCommand ?? (_sApInfoCommand = new STARelayCommand(ExecuteGetApInfoCommand)); }
        }

        /// <summary>
        /// Sets IsBusyWait, starts the 3 s timer and asks each speaker for its AP info. The busy
        /// flag clears when the timer fires, not when replies arrive. With no speakers nothing
        /// happens.
        /// </summary>
        private void ExecuteGetApInfoCommand(object parameter)
        {
            if (Speakers.Count > 0)
            {
                    this.IsBusyWait = true;
                    
                    // Removing the handler before adding it keeps a single subscription however
                    // often the command runs, so TimerElapsed fires once per press.
                    _timer.Elapsed -= TimerElapsed;
                    _timer.Elapsed += new System.Timers.ElapsedEventHandler(TimerElapsed);

                    _timer.Start();

                    foreach (var speaker in Speakers)
                    {
                        speaker.Communicator.RequestsQueueManager.EnqueueRequest(
                             RequestsFactoryUic.GetApInfo(), ActionPriority.Normal, false);
                    }
            }

        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread when no synchronizing object
        /// is set; this handler clears the busy flag, stops the timer and detaches itself.
        /// </summary>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            this.IsBusyWait = false;
            _timer.Stop();
            _timer.Enabled = false;

            _timer.Elapsed -= new System.Timers.ElapsedEventHandler(TimerElapsed);
        }

        public ICommand SoftwareUpdateCommand
        {
            get { return _softwareUpdateCommand ?? (_softwareUpdateCommand = new STARelayCommand(ExecuteSoftwareUpdateCommand)); }
        }

        /// <summary>
        /// Resets the counters through their fields, so no change notification is raised for them.
        /// It then moves to the middle slide and sends the manual-upgrade start to each speaker.
        /// Progress comes back only through the callbacks the constructor hooks in
        /// SoftwareAutoUpdate state.
        /// </summary>
        private void ExecuteSoftwareUpdateCommand(object parameter)
        {
            if (Speakers.Count > 0)
            {
                this._upgradeCount = 0;
                this._upgradeStatusPercentage = 0;

                //Enable Update Ui
                FirstSlideVisible = Visibility.Collapsed;
                MidSlideVisible = Visibility.Visible;


                foreach (var speaker in Speakers)
                {
                    speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetManualSpeakerUpgradeStart(), ActionPriority.Normal, false);
                }

            }
        }

        public ICommand SoftwareUpdateOKCommand
        {
            get { return _softwareUpdateOKCommand ?? (_softwareUpdateOKCommand = new STARelayCommand(ExecuteSoftwareUpdateOkCommand)); }
        }

        /// <summary>
        /// Returns to the first slide and hides the OK button; setting FirstSlideVisible also
        /// queues fresh version requests.
        /// </summary>
        private void ExecuteSoftwareUpdateOkCommand(object parameter)
        {
            FirstSlideVisible = Visibility.Visible;
            MidSlideVisible = Visibility.Collapsed;
            LastSlideVisible = Visibility.Collapsed;
            IsOkButtonVisible = false;
        }

        public ICommand SoftwareUpdateCancelCommand
        {
            get { return _softwareUpdateCancelCommand ?? (_softwareUpdateCancelCommand = new STARelayCommand(ExecuteSoftwareUpdateCancelCommand)); }
        }

        /// <summary>
        /// Sends the manual-upgrade stop to every speaker at once, then shows the stopped notice;
        /// the slides go back to the first one only when that notice's OK action runs.
        /// </summary>
        private void ExecuteSoftwareUpdateCancelCommand(object parameter)
        {
            foreach (var speaker in Speakers)
            {
                speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetManualSpeakerUpgradeStop(), ActionPriority.Normal, false);
            }

            var popUp = new PopUpModel(Resources.Common.COM_UPDATE_NOW, Resources.Common.COM_UPDATE_STOPPED);

            PopUpFactory.CreateMessagePopUp(popUp, EPopUpActions.Ok,OnSoftwareUpdateCancleCommand);
        }

        private void OnSoftwareUpdateCancleCommand()
        {
            FirstSlideVisible = Visibility.Visible;
            MidSlideVisible = Visibility.Collapsed;
            LastSlideVisible = Visibility.Collapsed;
        }


        /// <summary>
        /// Only queues the two version requests per speaker and reads no reply here.
        /// </summary>
        private void RefreshSoftwareVersionAndSubVersion()
        {
            foreach (var speaker in Speakers)
            {
                speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetSoftwareVersion(), ActionPriority.Normal, false);
                speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetSubSoftwareVersion(), ActionPriority.Normal, false);
            }
        }

        /// <summary>
        /// Feeds the progress math in OnUpgradeStartSuccess and the fallback choice in the
        /// EditSpeakerName getter.
        /// </summary>
        public int SpeakerCount
        {
            get
            {
                return this.Speakers.Count;
            }
        }

        public int UpgradeCount
        {
            get
            {
                return this._upgradeCount;
            }

            set
            {
                this._upgradeCount = value;
                OnPropertyChanged("UpgradeCount");
            }
        }

        /// <summary>
        /// Each success adds 100 / SpeakerCount in integer math, so three speakers give 33, 66 and
        /// 99, and the last one sets 100 outright. After the final speaker the thread sleeps 500 ms
        /// so the full bar shows before the last slide appears.
        /// </summary>
        private void OnUpgradeStartSuccess()
        {
            UpgradeCount += 1;
            UpgradeStatusPercentage += 100 / SpeakerCount;

            if (UpgradeCount == SpeakerCount)
            {
                UpgradeStatusPercentage = 100;

                Thread.Sleep(500);

                FirstSlideVisible = Visibility.Collapsed;
                MidSlideVisible = Visibility.Collapsed;
                LastSlideVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// One failure aborts the whole run: after the failure notice every other speaker is told
        /// to stop, the counters reset and the first slide returns. The lookup by IP uses First,
        /// which throws when no speaker has that IP.
        /// </summary>
        private void OnUpgradeStartError(string speakerIP, int errorCode)
        {
            IDevice appViewModel = Speakers.First(x => x.SpeakerIp.Equals(speakerIP));

            PopUpModel popUp = new PopUpModel(Resources.Common.Base_NOTICE, Resources.Common.COM_UPDATE_FAILED);

            PopUpFactory.CreateMessagePopUp(popUp, EPopUpActions.Ok);

            foreach (var speaker in Speakers)
            {
                if (!speaker.SpeakerIp.Equals(speakerIP))
                {
                    speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetManualSpeakerUpgradeStop(), ActionPriority.Normal, false);
                }
            }

            UpgradeCount = 0;
            UpgradeStatusPercentage = 0;

            FirstSlideVisible = Visibility.Visible;
            MidSlideVisible = Visibility.Collapsed;
            LastSlideVisible = Visibility.Collapsed;
        }

        public string UpdateStatusMessage
        {
            get
            {
                return _updateStatusMessage;
            }
            set
            {
                _updateStatusMessage = value;

                this.OnPropertyChanged("UpdateStatusMessage");
            }
        }

        public bool IsOkButtonVisible
        {
            get
            {
                return _isOKButtonVisible;
            }

            set
            {
                _isOKButtonVisible = value;
                this.OnPropertyChanged("IsOkButtonVisible");
            }
        }

        /// <summary>
        /// Called through the static hook; it shows the completed message and the OK button only
        /// when every speaker reports IsUpgradeCompleted, and otherwise falls back to Updating...
        /// with the button hidden.
        /// </summary>
        private void OnUpgradeStartedOrCompleted()
        {
            // Each speaker is cast to BaseSpeakerViewModel, so in this state the list must hold
            // only that type.
            IEnumerable<IDevice> devices = Speakers.Where(speaker => ((BaseSpeakerViewModel)speaker).IsUpgradeCompleted);
            if (devices.Count() == Speakers.Count)
            {
                UpdateStatusMessage = Resources.Common.COM_LFD_MAGICPRESENTER_UPDATE_COMPLETE;
                IsOkButtonVisible = true;
            }
            else
            {
                UpdateStatusMessage = "Updating...";
                IsOkButtonVisible = false;
            }
        }
    }
}
