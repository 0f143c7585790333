/*
 * Holds a speaker's sleep timer for a popup. SleeptimeValue and SleeptimerStatus mirror what the
 * speaker reports, while the New* pair holds the minutes and on/off switch being edited. Opening
 * the popup copies the reported state into the edit pair, and increase and decrease step the
 * edited minutes only while the switch is on and the timer is not running. Every non-empty
 * assignment to SleepOptionStatus immediately queues a set-timer request, so a state change and a
 * speaker command happen together. Speaker responses write the status fields directly and then
 * raise notifications, so they send nothing back.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Devices;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.ViewModels
{
    public class SleepTimerViewModel : ViewModelBase
    {
        /// <summary>
        /// These bounds are enforced only by the increase and decrease commands; requests convert
        /// minutes to seconds by multiplying by 60.
        /// </summary>
        private const int MAX_SLEEP_TIMER_VALUE = 90;
        private const int MIN_SLEEP_TIMER_VALUE = 1;
        /// <summary>
        /// Used whenever no usable value exists: the timer is off, the edited minutes are still 0,
        /// or a zero time is reported.
        /// </summary>
        private const int DEFAULT_SLEEP_TIMER_VALUE = 5;
        #region Fields

        /// <summary>
        /// Stays null when constructed with null; it is checked before each use.
        /// </summary>
        private readonly ISpeakerCommunicator _communicator;

        /// <summary>
        /// Starts at 0 until the popup opens or a response arrives, which is why SleepOptionStatus
        /// falls back to the default.
        /// </summary>
        private int _newSleeptimeValue;
        private bool _newSleeptimerStatus;
        private string _newStringSleeptimeValue;
        /// <summary>
        /// Compared against "start", "pause" and "off"; drives IsPauseOn, the button text and the
        /// request payload.
        /// </summary>
        private string _sleepOptionStatus;
        private int _sleeptimeValue;
        private bool _sleeptimerStatus;
        private string _stringSleeptimeValue;

        private ICommand _decreaseSleepTimeCommand;
        private ICommand _getSleepTimerPopupCommand;
        private ICommand _increaseSleepTimeCommand;
        private ICommand _startPauseSleepTimeCommand;

        #endregion

        #region Events

        /// <summary>
        /// Starts as an empty lambda, so it can be raised without a null check.
        /// </summary>
        public event OnPopupClosedEventHandler OnPopupClosedEvent = () => { };

        #endregion

        #region Constructors

        /// <summary>
        /// Subscribes to both kinds of sleep-time response and queues an initial query, so the
        /// state comes from the speaker rather than from defaults; with a null communicator,
        /// nothing is subscribed and all values stay zero.
        /// </summary>
        public SleepTimerViewModel(ISpeakerCommunicator communicator)
        {
            if (communicator != null)
            {
                _communicator = communicator;
                _communicator.SpeakerResponseEventProvider.OnSleepTimeResponse += OnSleepTimeResponse;
                _communicator.SpeakerResponseEventProvider.OnSleepTimeEventResponse += OnSleepTimeEventResponse;
                _communicator.RequestsQueueManager.EnqueueRequest(Controllers.Communicators.UicCpm.RequestsFactoryUic.GetSleepTimer());
            }
        }

        #endregion

        #region Properties
        public int NewSleeptimeValue
        {
            get
            {
                return _newSleeptimeValue;
            }
            set
            {
                // Zero and negative values are ignored, so once set the edited minutes never
                // return to 0.
                if (value > 0)
                {
                    _newSleeptimeValue = value;
                    NewStringSleeptimeValue = _newSleeptimeValue.ToString();
                    OnPropertyChanged("NewSleeptimeValue");
                }
            }
        }

        public string NewStringSleeptimeValue
        {
            get
            {
                // The text is rebuilt from the int on every read with two-digit padding, e.g. 5
                // gives "05" and 90 gives "90"; whatever the setter stored is overwritten.
                _newStringSleeptimeValue = string.Format("{0:D2}", _newSleeptimeValue);
                return _newStringSleeptimeValue;
            }
            set
            {
                _newStringSleeptimeValue = value;
                OnPropertyChanged("NewStringSleeptimeValue");
            }
        }

        public int SleeptimeValue
        {
            get
            {
                return _sleeptimeValue;
            }
            set
            {
                _sleeptimeValue = value;
                StringSleeptimeValue = _sleeptimeValue.ToString();
                OnPropertyChanged("SleeptimeValue");
            }
        }

        public string StringSleeptimeValue
        {
            get
            {
                // The same two-digit formatting, taken from the confirmed minutes.
                _stringSleeptimeValue = string.Format("{0:D2}", _sleeptimeValue);
                return _stringSleeptimeValue;
            }
            set
            {
                _stringSleeptimeValue = value;
                OnPropertyChanged("StringSleeptimeValue");
            }
        }

        public string StartPauseButtonContent
        {
            get
            {
                // Shows OK whenever the status is anything but "start", including null; shows
                // Cancel only while the timer runs.
                if (SleepOptionStatus == "off" || IsPauseOn)
                    return Common.Base_OK;
                else
                    return Common.Cancel;
            }
        }

        public bool SleeptimerStatus
        {
            get
            {
                return _sleeptimerStatus;
            }
            // Turning this on resets the confirmed minutes to the default; turning it off goes
            // through SleepOptionStatus, which sends an "off" request and raises this property's
            // notification there.
            set
            {
                _sleeptimerStatus = value;
                if (_sleeptimerStatus)
                {
                    SleeptimeValue = DEFAULT_SLEEP_TIMER_VALUE;
                    OnPropertyChanged("SleeptimerStatus");
                }
                else
                    SleepOptionStatus = "off";
            }
        }

        public bool NewSleeptimerStatus
        {
            get
            {
                return _newSleeptimerStatus;
            }
            set
            {
                // Switching on only notifies and sends nothing; switching off resets both minute
                // values and then messages the speaker.
                _newSleeptimerStatus = value;
                if (_newSleeptimerStatus)
                    OnPropertyChanged("NewSleeptimerStatus");
                else
                {
                    SleeptimeValue = DEFAULT_SLEEP_TIMER_VALUE;
                    // This must come before the status assignment, so the "off" request carries 5
                    // × 60 = 300 seconds rather than the old edited value.
                    NewSleeptimeValue = DEFAULT_SLEEP_TIMER_VALUE;
                    SleepOptionStatus = "off";
                }
            }
        }

        public bool IsPauseOn
        {
            get
            {
                // True for "pause", "off" and a null status, that is, whenever the timer is not
                // running.
                return SleepOptionStatus != "start";
            }
            set
            {
                SleepOptionStatus = value ? "start" : "pause";
            }
        }

        public string SleepOptionStatus
        {
            get
            {
                return this._sleepOptionStatus;
            }

            set
            {
                // An empty string is dropped without sending a request or raising notifications.
                if (value != String.Empty)
                {
                    this._sleepOptionStatus = value;
                    // Falls back to the default when the popup was never opened: 0 edited minutes
                    // sends 300 seconds, while 12 minutes sends 720.
                    if ( this.NewSleeptimeValue == 0 )
                    {
                       SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryUic.SetSleepTimer(this._sleepOptionStatus, DEFAULT_SLEEP_TIMER_VALUE * 60));
                    }
                    else
                    {
                       SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryUic.SetSleepTimer(this._sleepOptionStatus, NewSleeptimeValue * 60));
                    }
                    // Every property derived from the status is re-notified, because their getters
                    // compute from it on each read.
                    OnPropertyChanged("StringSleeptimeValue");
                    OnPropertyChanged("SleepOptionStatus");
                    OnPropertyChanged("SleeptimerStatus");
                    OnPropertyChanged("IsPauseOn");
                    OnPropertyChanged("StartPauseButtonContent");
                }
            }
        }

        public ICommand GetSleepTimerPopupCommand
        {
            get
            {
                // Each command is created once on first access and cached.
                return _getSleepTimerPopupCommand ?? (_getSleepTimerPopupCommand = new RelayCommand(
                                                          ExecuteGetSleepTimerPopupCommand,
                                                          e => { return true; }));
            }
        }

        public ICommand IncreaseSleepTimeCommand
        {
            get
            {
                // Enabled only while the edit switch is on and the timer is not running, per the
                // CanExecute methods below.
                return this._increaseSleepTimeCommand ?? (this._increaseSleepTimeCommand = new STARelayCommand(
                                                          this.ExecuteIncreaseSleepTimeCommand,
                                                          this.CanExecuteIncreaseSleepTimeCommand));
            }
        }

        public ICommand DecreaseSleepTimeCommand
        {
            get
            {
                return this._decreaseSleepTimeCommand ?? (this._decreaseSleepTimeCommand = new STARelayCommand(
                                                          this.ExecuteDecreaseSleepTimeCommand,
                                                          this.CanExecuteDecreaseSleepTimeCommand));
            }
        }

        public ICommand StartPauseSleepTimeCommand
        {
            get
            {
                return this._startPauseSleepTimeCommand ?? (this._startPauseSleepTimeCommand = new RelayCommand(
                                                          this.ExecuteStartPauseSleepTimeCommand));
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// When the timer is not running, this sends "start" with the edited minutes and then
        /// copies the edit switch into SleeptimerStatus. If the switch is on, the confirmed minutes
        /// reset to the default. If it is off, an "off" request follows the "start" one. While the
        /// timer is running, it sends "pause" instead.
        /// </summary>
        private void ExecuteStartPauseSleepTimeCommand(object parameter)
        {
            if (IsPauseOn)
            {
                SleepOptionStatus = "start";
                SleeptimerStatus = NewSleeptimerStatus;

                if (this._communicator != null)
                {
                    // Finds the listed device that shares this communicator; if it is a
                    // SoundBarViewModel, it shows a toast saying the sleep timer is unavailable
                    // when off.
                    foreach (IDevice device in SpeakerListViewModel.getInstance().Speakers)
                    {
                        if (device != null && device.Communicator != null && device.Communicator.Equals(this._communicator) && device is SoundBarViewModel)
                        {
                            Rect workingArea       = System.Windows.SystemParameters.WorkArea;
                            // The left edge is half the work area's right edge minus 120, e.g.
                            // 1920 gives 840; the top is fixed at 260.
                            int   popUpLeftPostion = (int)(workingArea.Right / 2.0) - 120;
                            
                            PopUpFactory.ToastMessage(Common.HTS_SID_SLEEP_TIMER_NOT_AVAIL_WHEN_OFF, 3000, popUpLeftPostion, 260);
                        }
                    }
                }

                // Only the start path closes the popup; pausing leaves it open.
                this.OnPopupClosedEvent();
            }
            else
                SleepOptionStatus = "pause";

            // Notifies again because the SleeptimerStatus assignment above may have changed the
            // confirmed minutes.
            OnPropertyChanged("StringSleeptimeValue");
            OnPropertyChanged("StartPauseButtonContent");
        }

        private bool CanExecuteIncreaseSleepTimeCommand(object obj)
        {
            if (NewSleeptimerStatus && IsPauseOn)
                return true;
            else
                return false;
        }

        private void ExecuteIncreaseSleepTimeCommand(object parameter)
        {
            // Stops at 90, where a click does nothing; each step refreshes the padded text through
            // the setter.
            if (NewSleeptimeValue < MAX_SLEEP_TIMER_VALUE)
                NewSleeptimeValue = NewSleeptimeValue + 1;
        }

        private bool CanExecuteDecreaseSleepTimeCommand(object obj)
        {
            if (NewSleeptimerStatus && IsPauseOn)
                return true;
            else
                return false;
        }

        private void ExecuteDecreaseSleepTimeCommand(object parameter)
        {
            // Stops at 1, so these commands keep the edited minutes within 1 to 90.
            if (NewSleeptimeValue > MIN_SLEEP_TIMER_VALUE)
                NewSleeptimeValue = NewSleeptimeValue - 1;
        }

        /// <summary>
        /// Seeds the edited minutes from the confirmed value, substituting the default 5 when that
        /// value is 0, then copies the confirmed on/off state into the edit switch.
        /// </summary>
        private void ExecuteGetSleepTimerPopupCommand(object parametr)
        {
            if ( this.SleeptimeValue != 0 )
            {
                NewSleeptimeValue = SleeptimeValue;
            }
            else
            {
                SleeptimeValue = DEFAULT_SLEEP_TIMER_VALUE;
                NewSleeptimeValue = SleeptimeValue;
            }
       
            // This goes through the setter, so opening the popup on a stopped timer resets the
            // values and sends an "off" request to the speaker.
            NewSleeptimerStatus = SleeptimerStatus;
            OnPropertyChanged("SleeptimerStatus");
            OnPropertyChanged("IsPauseOn");
        }

        /// <summary>
        /// Queues the request rather than sending it, and passes priority and duplicate filtering
        /// straight through; it does nothing without a communicator.
        /// </summary>
        public void SendRequest(string request, ActionPriority priority = ActionPriority.Normal, bool filterSameRequests = false)
        {
            if (_communicator != null)
                _communicator.RequestsQueueManager.EnqueueRequest(request, priority, filterSameRequests);
        }

        private void OnSleepTimeResponse(XElement parameter)
        {
            // The backing fields are written directly, so this reply does not trigger a set
            // request back to the speaker.
            this._sleepOptionStatus  = XmlServiceHelper.GetElementValue(parameter, "sleepoption");
            _sleeptimerStatus       = (_sleepOptionStatus != "off");
            _newSleeptimerStatus    = _sleeptimerStatus;

            int    sleepTime   = XmlServiceHelper.GetIntValue(parameter, "sleeptime");
            // Rounds seconds up to whole minutes: 61 gives 2, 3600 gives 60 and 0 gives 0.
            double tempVar     = Math.Ceiling(sleepTime / 60.0);

            // When the timer is off, the reported time is ignored and both values show the
            // default.
            if (_sleepOptionStatus == "off")
            {
                SleeptimeValue      = DEFAULT_SLEEP_TIMER_VALUE;
                NewSleeptimeValue   = SleeptimeValue;
            }
            else
            {
                SleeptimeValue      = Convert.ToInt32(tempVar);
                NewSleeptimeValue   = SleeptimeValue;
            }

            OnPropertyChanged("SleepOptionStatus");
            OnPropertyChanged("SleeptimerStatus");
            OnPropertyChanged("NewSleeptimerStatus");
            OnPropertyChanged("IsPauseOn");
            OnPropertyChanged("StartPauseButtonContent");
        }

        /// <summary>
        /// Reads only the remaining time from the event; the option changes only when that time
        /// reaches zero.
        /// </summary>
        private void OnSleepTimeEventResponse(XElement parameter)
        {
            int    sleepTime   = XmlServiceHelper.GetIntValue(parameter, "sleeptime");
            double tempVar     = Math.Ceiling(sleepTime / 60.0);

            SleeptimeValue    = Convert.ToInt32(tempVar);
            NewSleeptimeValue = SleeptimeValue;

            // Zero minutes forces "off", while any non-zero time keeps the previous option, so
            // "start" or "pause" carries over between events.
            if ( this.SleeptimeValue == 0)
            {
                _sleepOptionStatus = "off";
            }
            _sleeptimerStatus = (_sleepOptionStatus != "off");
            _newSleeptimerStatus = _sleeptimerStatus;

            // For non-negative seconds this matches the zero-minute case; SleeptimeValue stays 0
            // while the edited minutes return to the default.
            if ( sleepTime == 0 )
            {
                NewSleeptimeValue = DEFAULT_SLEEP_TIMER_VALUE;
            }

            OnPropertyChanged("SleepOptionStatus");
            OnPropertyChanged("SleeptimerStatus");
            OnPropertyChanged("NewSleeptimerStatus");
            OnPropertyChanged("IsPauseOn");
            OnPropertyChanged("StartPauseButtonContent");
         }

        #endregion

        #region Delegates

        /// <summary>
        /// Parameterless callback, raised when the start path closes the popup.
        /// </summary>
        public delegate void OnPopupClosedEventHandler();

        #endregion Delegates
    }
}
