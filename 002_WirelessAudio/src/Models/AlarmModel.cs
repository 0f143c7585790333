/*
 * View model for one alarm stored on a speaker: it holds the time, weekday flags, volume and the
 * radio station the alarm plays, and it talks to the speaker only by putting requests on the
 * speaker communicator's queue. An existing alarm is read from a speaker XML element by LoadInfo,
 * and a new one starts from the current time. The UI changes it through the hour, minute and AM/PM
 * commands, and SaveCommand writes it back into a free alarm slot of TargetSpeaker. Replies come
 * back through events that the Speaker setter subscribes to: on/off state by alarm index, and
 * station data only after SelectRadioCommand asked for it. For a new alarm, a background thread
 * waits for the speaker's TuneIn favorites and fills in the first speaker station it finds.
 */
#region


using System;
using System.ComponentModel;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Devices;
using WirelessAudio.Helpers;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services;
using WirelessAudio.Services._ChiefViewModels;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services.TuneIn.Models;
using WirelessAudio.Services.TuneIn.ViewModels;
using WirelessAudio.Views.Settings.AlarmView;

#endregion

namespace WirelessAudio.Models
{
    public class AlarmModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Starts true, and the Hour setter sets it again whenever an hour above 12 is assigned.
        /// </summary>
        private bool _isTwentyFourHourOff = true;
        private bool _sunday;
        private bool _monday;
        private bool _tuesday;
        private bool _wednesday;
        private bool _thursday;
        private bool _friday;
        private bool _saturday;
        private bool _isActive = true;
        private bool _isSelected;
        private bool _isEnabled = true;
        private bool _isTwentyFourHour;
        private bool _ampm;
        private BaseSpeakerViewModel _speaker;
        private BaseSpeakerViewModel _targetSpeaker;
        /// <summary>
        /// Slot index of this alarm on the speaker. It stays -1 until LoadInfo or SaveCommand
        /// assigns a slot.
        /// </summary>
        private int _id = -1;
        private int _volume;
        /// <summary>
        /// Hour in 12-hour form while editing, with AmPm true meaning afternoon. SaveCommand
        /// rewrites it to 24-hour form just before sending.
        /// </summary>
        private int _hour = 1;
        private int _min;
        private string _title = "Station";
        private string _description = string.Empty;
        private string _thumbnail = string.Empty;
        private string _stationUrl = string.Empty;
        /// <summary>
        /// Last XML element given to LoadInfo, kept so CancelEditCommand can reload the stored
        /// values.
        /// </summary>
        private XElement _info;
        private bool _isSpeakerSelect;
        /// <summary>
        /// Set by SelectRadioCommand and cleared by OnStationData, so station data this alarm did
        /// not ask for is ignored.
        /// </summary>
        private bool _stationRequested;
        private ICommand _editAlarmCommand;
        private ICommand _deleteAlarmCommand;
        private ICommand _incAmPmCommand;
        private ICommand _decAmPmCommand;
        private ICommand _incHrCommand;
        private ICommand _decHrCommand;
        private ICommand _incMnCommand;
        private ICommand _decMnCommand;
        private ICommand _cancelEditCommand;
        private ICommand _saveCommand;
        private AlarmSourceWindow _sourecWindow;
        private ICommand _editRadioCommand;
        private ICommand _selectRadioCommand;
        private TuneInFavoritesViewModel TuneInFavorites;
        /// <summary>
        /// Only created for new alarms. It runs TuneinLoop in the background.
        /// </summary>
        private readonly Thread _thread;
        private ICommand _cancelSpeakerCommand;
        private ICommand _changeSpeakerCommand;
   

        #endregion

        #region Constructors

        /// <summary>
        /// Builds an empty or new alarm for a speaker. The Speaker setter runs first so the
        /// response events are wired before any request is queued.
        /// </summary>
        public AlarmModel(BaseSpeakerViewModel speaker, ICommand editAlarmCommand, bool isNew = false, ICommand deletEnableCommand = null)
        {
            Speaker = speaker;
            _editAlarmCommand = editAlarmCommand;
            _deleteAlarmCommand = deletEnableCommand;

            if (isNew)
            {
                SetCurrentTime();
                // A new alarm starts at volume 10 when the speaker's maximum level is 50,
                // otherwise at 6.
                if (Speaker.VolumeViewModel.MaxVolumeLevel == 50) Volume = 10;
                else Volume = 6;
            }

            if (Speaker != null && Speaker.Communicator != null)
            {
                // Asks the speaker for its list of alarm sounds. The request is queued at normal
                // priority, and the answer is handled outside this class.
                Speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetAlarmSoundList(),
                                                              ActionPriority.Normal);
            }

            // The thread is only started for new alarms, so TuneInFavorites stays null on alarms
            // loaded from XML.
            if (isNew)
            {
                _thread = new Thread(TuneinLoop) {IsBackground = true};
                _thread.Start();
            }
        }

        /// <summary>
        /// Polls every 100 ms, 300 times at most, because the speaker's service list may still be
        /// empty when the alarm is created. The Sleep sits in the loop's increment clause, so it
        /// runs after each pass that finds nothing. The loop returns as soon as one TuneIn service
        /// has been set up.
        /// </summary>
        private void TuneinLoop()
        {
            // Waits up to 30 s for the speaker's TuneIn service to be listed.
            for (int wait = 0; wait < 300; wait++, Thread.Sleep(100))
                if (Speaker != null)
                    if (Speaker.Sources != null)
                        if (Speaker.Sources.Services != null)
                            if (Speaker.Sources.Services.Count > 0)
                                foreach (var service in Speaker.Sources.Services)
                                    if (service.ServiceName.Equals("TuneIn"))
                                    {
                                        var s = service as TuneInSourceViewModel;
                                        if (s != null)
                                        {
                                            // The first menu item of the TuneIn source is treated
                                            // as the favorites list and activated, so that it
                                            // loads its stations.
                                            TuneInFavorites =
                                                s.SourceMenuItems[0] as TuneInFavoritesViewModel;
                                            s.ActivateCommand.Execute(null);
                                            TuneInFavorites.Activate(true);
                                            // The handler is attached on the UI dispatcher because
                                            // the favorites collection is bound to the UI, while
                                            // this loop runs on a background thread.
                                            Application.Current.Dispatcher.Invoke((Action)delegate
                                            {
                                                TuneInFavorites.RadioStations.CollectionChanged +=
                                                    RadioStationsCollectionChanged;
                                            });

                                            return;
                                        }
                                    }
        }

        /// <summary>
        /// Builds an alarm that already exists on the speaker from its XML element. TargetSpeaker
        /// is set to the same speaker, so a save with no change of speaker stays on that speaker.
        /// </summary>
        public AlarmModel(BaseSpeakerViewModel speaker, ICommand editAlarmCommand, XElement p, ICommand deletEnableCommand = null)
        {
            _editAlarmCommand = editAlarmCommand;
            _deleteAlarmCommand = deletEnableCommand;
            Speaker = speaker;
            TargetSpeaker = speaker;
            LoadInfo(p);
            // Writes the field directly instead of going through IsActive. The setter would send a
            // SetAlarmOnOff request back to the speaker for a state just read from it.
            if (p.Attribute("alarm") != null) { _isActive = p.Attribute("alarm").Value == "on"; OnPropertyChanged("IsActive"); }
        }

        #endregion

        #region Properties

        public bool Sunday
        {
            get { return _sunday; }

            set
            {
                _sunday = value;
                OnPropertyChanged("Sunday");
            }
        }

        public bool Monday
        {
            get { return _monday; }

            set
            {
                _monday = value;
                OnPropertyChanged("Monday");
            }
        }

        public bool Tuesday
        {
            get { return _tuesday; }

            set
            {
                _tuesday = value;
                OnPropertyChanged("Tuesday");
            }
        }

        public bool Wednesday
        {
            get { return _wednesday; }

            set
            {
                _wednesday = value;
                OnPropertyChanged("Wednesday");
            }
        }

        public bool Thursday
        {
            get { return _thursday; }

            set
            {
                _thursday = value;
                OnPropertyChanged("Thursday");
            }
        }

        public bool Friday
        {
            get { return _friday; }

            set
            {
                _friday = value;
                OnPropertyChanged("Friday");
            }
        }

        public bool Saturday
        {
            get { return _saturday; }

            set
            {
                _saturday = value;
                OnPropertyChanged("Saturday");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }

            set
            {
                _isSelected = value;
                // Every assignment, even one that leaves the value unchanged, runs the
                // delete-enable command, so the owner can recount selected alarms.
                if (_deleteAlarmCommand != null)
                    _deleteAlarmCommand.Execute(null);
                OnPropertyChanged("IsSelected");
            }
        }

        public bool IsTwentyFourHour
        {
            get { return _isTwentyFourHour; }

            set
            {
                _isTwentyFourHour = value;
                OnPropertyChanged("IsTwentyFourHour");
            }
        }

        public bool IsTwentyFourHourOff
        {
            get { return _isTwentyFourHourOff; }

            set
            {
                _isTwentyFourHourOff = value;
                OnPropertyChanged("IsTwentyFourHourOff");
            }
        }

        public bool AmPm
        {
            get { return _ampm; }

            set
            {
                _ampm = value;
                OnPropertyChanged("AmPm");
            }
        }

        public bool IsActive
        {
            get { return _isActive; }

            set
            {
                // Grouped speakers take no alarm changes. The value is left as it was and a
                // message pop-up is shown instead. When not grouped, the change is sent to the
                // speaker under this alarm's slot index.
                if (!_speaker.IsGrouped)
                {
                    _isActive = value;
                    Speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetAlarmOnOff(_id, _isActive), ActionPriority.Normal);
                    OnPropertyChanged("IsActive");
                }
                else PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Alarm, Common.AlarmForGroup), EPopUpActions.Ok);

            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }

            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }

        }

        public string AlarmTime
        {
            get
            {
                // Pads both parts to two digits, so hour 7 and minute 5 give "07:05". While
                // editing, the hour shown is in 12-hour form.
                return string.Format("{0:D2}:{1:D2}", _hour, _min);
            }
        }

        public BaseSpeakerViewModel Speaker
        {
            get { return _speaker; }

            set
            {
                // Before replacing the speaker, the handlers are removed from the old speaker's
                // events, so replies from it no longer reach this alarm.
                if (_speaker != null)
                {
                    _speaker.Communicator.SpeakerResponseEventProvider.OnAlarmOnOffResponse -= OnOffResponse;
                    _speaker.Communicator.SpeakerResponseEventProvider.OnStationData -= OnStationData;
                }

                _speaker = value;
                // Changing the owning speaker also resets the edit target to it.
                TargetSpeaker = _speaker;

                if (_speaker != null)
                {
                    _speaker.Communicator.SpeakerResponseEventProvider.OnAlarmOnOffResponse += OnOffResponse;
                    _speaker.Communicator.SpeakerResponseEventProvider.OnStationData += OnStationData;
                    // Each speaker assigned also gets a SetSpeakerTime request queued.
                    _speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetSpeakerTime(), ActionPriority.Normal);
                }
                OnPropertyChanged("Speaker");
            }
        }

        public BaseSpeakerViewModel TargetSpeaker
        {
            get { return _targetSpeaker; }

            // Picking a target speaker always closes the speaker selection.
            set
            {
                _targetSpeaker = value;
                IsSpeakerSelect = false;
                OnPropertyChanged("TargetSpeaker");
            }
        }

        public int Id
        {
            get { return _id; }

            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public int Volume
        {
            get { return _volume; }

            set
            {
                _volume = value;
                OnPropertyChanged("Volume");
            }
        }

        public int Hour
        {
            get { return _hour; }

            set
            {
                _hour = value;
                // Hours above 12 only occur in 24-hour form, so the 24-hour-off flag is forced on
                // for them.
                if (value > 12) IsTwentyFourHourOff = true;
                OnPropertyChanged("Hour");
                OnPropertyChanged("AlarmTime");
            }
        }

        public int Min
        {
            get { return _min; }

            set
            {
                _min = value;
                OnPropertyChanged("Min");
                OnPropertyChanged("AlarmTime");
            }
        }

        public string Title
        {
            get { return _title; }

            set
            {
                // An empty title falls back to "Station". Null is not empty and is stored as is.
                if (value != string.Empty)
                    _title = value;
                else
                    _title = "Station";

                OnPropertyChanged("Title");
            }
        }

        public string Description
        {
            get { return _description; }

            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        public string Thumbnail
        {
            get { return _thumbnail; }

            set
            {
                _thumbnail = value;
                OnPropertyChanged("Thumbnail");

            }
        }


        public string StationUrl
        {
            get { return _stationUrl; }

            set
            {
                _stationUrl = value;
                OnPropertyChanged("StationUrl");

            }
        }


        public string Week
        {
            get
            {
                var week = GetWeek();
                // "0x00" means no weekday is set. Reading Week then selects today's weekday, so
                // the getter has the side effect of changing a day flag.
                if (week.Equals("0x00"))
                {
                    var dateTime = DateTime.Today;
                    switch (dateTime.DayOfWeek)
                    {
                        case DayOfWeek.Sunday:
                            Sunday = true;
                            break;

                        case DayOfWeek.Monday:
                            Monday = true;
                            break;

                        case DayOfWeek.Tuesday:
                            Tuesday = true;
                            break;

                        case DayOfWeek.Wednesday:
                            Wednesday = true;
                            break;

                        case DayOfWeek.Thursday:
                            Thursday = true;
                            break;

                        case DayOfWeek.Friday:
                            Friday = true;
                            break;

                        case DayOfWeek.Saturday:
                            Saturday = true;
                            break;
                    }
                }

                // The mask is built again so the returned value includes the day just set.
                week = GetWeek();
                return week;
            }
        }

        public bool IsSpeakerSelect
        {
            get { return _isSpeakerSelect; }

            set
            {
                _isSpeakerSelect = value;
                OnPropertyChanged("IsSpeakerSelect");
            }
        }

        #endregion

        #region Commands

        public ICommand EditAlarmCommand
        {
            get { return _editAlarmCommand; }
        }

        public ICommand IncAmPmCommand
        {
            get
            {
                // Both AM/PM commands only toggle the flag, so up and down do the same thing.
                return _incAmPmCommand ??
                       (_incAmPmCommand = new RelayCommand(p =>
                       {
                           if (AmPm)
                               AmPm = false;
                           else
                               AmPm = true;
                       }));
            }
        }

        public ICommand DecAmPmCommand
        {
            get
            {
                return _decAmPmCommand ??
                       (_decAmPmCommand = new RelayCommand(p =>
                       {
                           if (AmPm)
                               AmPm = false;
                           else
                               AmPm = true;
                       }));
            }
        }

        public ICommand IncHrCommand
        {
            get
            {
                return _incHrCommand ??
                       (_incHrCommand = new RelayCommand(p =>
                       {
                           // In 24-hour mode, 23 wraps to 0. In 12-hour mode, 12 wraps to 1 and
                           // flips AM/PM, so 12 AM goes to 1 PM.
                           if (IsTwentyFourHour)
                           {
                               if (_hour == 23)
                                   Hour = 0;
                               else if (_hour < 23)
                                   Hour++;
                           }
                           else
                           {
                               if (_hour < 12)
                                   Hour++;
                               else
                               {
                                   Hour = 1;
                                   if (!AmPm) AmPm = true;
                                   else AmPm = false;
                               }
                           }
                       }));
            }
        }

        public ICommand DecHrCommand
        {
            get
            {
                return _decHrCommand ??
                       (_decHrCommand = new RelayCommand(p =>
                       {
                           // Hours above 1 just step down. In 24-hour mode, 1 goes to 0 and 0 goes
                           // to 23.
                           if (_hour > 1)
                               Hour--;
                           else if (IsTwentyFourHour)
                           {
                               if (_hour == 1)
                                   Hour = 0;
                               else if (_hour == 0)
                                   Hour = 23;
                           }
                           else
                           {
                               // In 12-hour mode, 1 wraps to 12 and AM/PM flips.
                               Hour = 12;
                               if (!AmPm) AmPm = true;
                               else AmPm = false;
                           }
                       }));
            }
        }

        public ICommand IncMnCommand
        {
            get
            {
                return _incMnCommand ??
                       (_incMnCommand = new RelayCommand(p =>
                       {
                           // Minutes wrap both ways: 59 plus one gives 0, and 0 minus one gives
                           // 59.
                           if (_min < 59)
                               Min++;
                           else
                               Min = 0;
                       }));
            }
        }

        public ICommand DecMnCommand
        {
            get
            {
                return _decMnCommand ??
                       (_decMnCommand = new RelayCommand(p =>
                       {
                           if (_min > 0)
                               Min--;
                           else
                               Min = 59;
                       }));
            }
        }

        public ICommand CancelEditCommand
        {
            get
            {
                return _cancelEditCommand ??
                       (_cancelEditCommand = new RelayCommand(p =>
                       {
                           // Discards edits by reloading the stored XML. For a new alarm _info is
                           // null, LoadInfo returns at once, and the edited values stay in place.
                           // The window to close comes in as the command parameter.
                           TargetSpeaker = Speaker;
                           LoadInfo(_info);
                           var window = p as Window;
                           if (window != null) window.Close();
                       }));
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand ??
                       (_saveCommand = new RelayCommand(p =>
                       {
                           // The command parameter must be the edit window. The window's
                           // IsEditingMode decides between updating this alarm and creating a new
                           // one in a free slot. The command can only run while Speaker is set.
                           var window = p as AlarmEditWindow;
                           if (window != null)
                           {
                               if (window.IsEditingMode)
                               {
                                   // Moving an alarm to another speaker first needs a free slot
                                   // there. An entry of false in a speaker's Alarms list marks a
                                   // free slot.
                                   if (Speaker != TargetSpeaker)
                                   {
                                       if (TargetSpeaker.IsGrouped)
                                       {
                                           // a grouped speaker takes no alarm: the alarm stays where it is
                                           PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Alarm, Common.AlarmForGroup), EPopUpActions.Ok);
                                           return;
                                       }
                                       var freeId = TargetSpeaker.Alarms.FindIndex(a => a == false);
                                       if (freeId < 0)
                                       {
                                           PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Alarm, Common.AlarmMoreThen3Alarms), EPopUpActions.Ok);
                                           return;
                                       }
                                       // The alarm is deleted from the old speaker and its slot
                                       // marked free. Assigning Speaker then moves the event
                                       // handlers and sets TargetSpeaker again before the new slot
                                       // index is taken.
                                       Speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.DelAlarm(Id), ActionPriority.Normal);
                                       Speaker.Alarms[Id] = false;
                                       Speaker = TargetSpeaker;
                                       Id = freeId;
                                   }
                                   // Turns the 12-hour edit value into 24-hour form in place
                                   // before the model is passed to the request factory. For
                                   // example, 7 with AmPm true becomes (7 + 12) % 24 = 19.
                                   if (!IsTwentyFourHour && AmPm)
                                       Hour = (Hour + 12) % 24;
                                   // With a station URL the alarm is saved as a radio alarm
                                   // through SetAlarmInfo. Without one it is saved as a sound
                                   // alarm through SetAlarmInfoSound.
                                   if (StationUrl != string.Empty)
                                   {
                                       if (!TargetSpeaker.IsGrouped && TargetSpeaker.Communicator.RequestsQueueManager != null)
                                           TargetSpeaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetAlarmInfo(this), ActionPriority.Normal);
                                   }
                                   else
                                   {
                                       if (TargetSpeaker.Communicator.RequestsQueueManager != null && !TargetSpeaker.IsGrouped)
                                           TargetSpeaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetAlarmInfoSound(this), ActionPriority.Normal);
                                   }
                                   // Saving switches the alarm on. This goes through the IsActive
                                   // setter, which also queues SetAlarmOnOff.
                                   IsActive = true;
                                   window.Close();

                               }
                               else
                               {
                                   // A new alarm takes the first free slot of the target speaker.
                                   // If none is free, a pop-up is shown and the window stays open.
                                   var alarmId = TargetSpeaker.Alarms.FindIndex(a => a == false);
                                   if (alarmId >= 0)
                                   {
                                       Id = alarmId;

                                       if (!IsTwentyFourHour && AmPm)
                                           Hour = (Hour + 12) % 24;

                                       if (StationUrl != string.Empty)
                                       {
                                           if (!TargetSpeaker.IsGrouped)
                                               TargetSpeaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetAlarmInfo(this), ActionPriority.Normal);
                                       }
                                       else if (!TargetSpeaker.IsGrouped)
                                       {
                                           TargetSpeaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetAlarmInfoSound(this), ActionPriority.Normal);
                                       }
                                       window.Close();
                                   }
                                   else
                                   {
                                       PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Alarm, Common.AlarmMoreThen3Alarms), EPopUpActions.Ok);

                                   }


                               }
                           }
                       }, e => Speaker != null));
            }
        }

        public ICommand EditRadioCommand
        {
            get
            {
                return _editRadioCommand ??
                       (_editRadioCommand = new RelayCommand(p =>
                       {
                           // Opens the TuneIn browser as a modal window owned by the main window.
                           // The second menu item of the TuneIn source is used as the browser.
                           // SelectRadioCommand is hooked into the browser while the dialog is
                           // open and removed again once ShowDialog returns.
                           _sourecWindow = new AlarmSourceWindow { Owner = Application.Current.MainWindow };

                           var sources = Speaker.Sources.Services.First(e => e.ServiceName == "TuneIn") as TuneInSourceViewModel;


                           var tuneIn = sources.SourceMenuItems[1] as TuneInBrowserViewModel;

                           tuneIn.SelectRadioCommand = SelectRadioCommand;

                           sources.ActivateCommand.Execute(null);

                           tuneIn.IsBusy = true;
                           tuneIn.Activate(true);
                           _sourecWindow.DataContext = tuneIn;

                           _sourecWindow.ShowDialog();
                           tuneIn.SelectRadioCommand = null;

                       }));
            }
        }

        public ICommand SelectRadioCommand
        {
            get
            {
                return _selectRadioCommand ??
                       (_selectRadioCommand = new RelayCommand(p =>
                       {
                           (_sourecWindow.DataContext as TuneInBrowserViewModel).SelectRadioCommand = null;
                           _sourecWindow.Close();

                           // The flag has to be set before the request is queued, so that
                           // OnStationData accepts the reply that fills in the station fields.
                           _stationRequested = true;
                           _speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetStationData((p as RadioStation).Id), ActionPriority.Normal);
                       }));
            }
        }

        public ICommand CancelSpeakerCommand
        {
            get
            {
                return _cancelSpeakerCommand ??
                       (_cancelSpeakerCommand = new RelayCommand(p =>
                       {
                           IsSpeakerSelect = false;
                           TargetSpeaker = Speaker;
                       }));
            }
        }

        public ICommand ChangeSpeakerCommand
        {
            get
            {
                return _changeSpeakerCommand ??
                       (_changeSpeakerCommand = new RelayCommand(p => { IsSpeakerSelect = false; }));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs on every change to the favorites list until a station of kind Speaker appears. It
        /// then removes itself, so it acts once. The station name and genre become the title and
        /// description.
        /// </summary>
        private void RadioStationsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var station = TuneInFavorites.RadioStations.FirstOrDefault(r => r.Kind == TuneInKind.Speaker);
            if (station != null)
            {
                TuneInFavorites.RadioStations.CollectionChanged -= RadioStationsCollectionChanged;
                Title = station.StationName;
                Description = station.MusicGenre;
                // A non-empty URL makes SaveCommand take the SetAlarmInfo branch.
                StationUrl = "http://";
            }
        }

        /// <summary>
        /// Handles on/off replies for all alarms. Only the reply whose index matches this alarm's
        /// slot is applied, and it writes the field so no request is sent back.
        /// </summary>
        private void OnOffResponse(XElement p)
        {
            if (_id == XmlServiceHelper.GetIntValue(p, "index"))
            {
                _isActive = XmlServiceHelper.GetElementValue(p, "alarm") == "on";
                OnPropertyChanged("IsActive");
            }
        }

        private void OnStationData(XElement p)
        {
            // The flag is cleared before the fields are filled, so the next station reply is
            // ignored unless another selection is made.
            if (!_stationRequested) return;
            _stationRequested = false;
            Title = XmlServiceHelper.GetElementValue(p, "title");
            Description = XmlServiceHelper.GetElementValue(p, "description");
            Thumbnail = XmlServiceHelper.GetElementValue(p, "thumbnail");
            StationUrl = XmlServiceHelper.GetElementValue(p, "stationurl");
            // Command state is requeried on the UI dispatcher, so the save command's enabled state
            // is checked again after the station changes.
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke((Action)delegate
                {
                    CommandManager.InvalidateRequerySuggested();
                });
            }
        }

        /// <summary>
        /// Splits the clock into 12-hour form, so 15:40 gives Hour 3, AmPm true and Min 40.
        /// </summary>
        private void SetCurrentTime()
        {
            Hour = DateTime.Now.Hour > 12 ? DateTime.Now.Hour - 12 : DateTime.Now.Hour;
            AmPm = DateTime.Now.Hour > 12;
            Min = DateTime.Now.Minute;
        }

        /// <summary>
        /// Detaches itself first, so it handles a single reply. On an "ok" result it converts the
        /// speaker's hour to 12-hour form, so 18 gives 6 with AmPm true.
        /// </summary>
        private void OnSpeakerTimeResponse(XElement p)
        {
            _speaker.Communicator.SpeakerResponseEventProvider.OnSpeakerTimeResponse -= OnSpeakerTimeResponse;
            if (XmlServiceHelper.GetElementAttrValue(p, "response", "result") == "ok")
            {
                var hr = XmlServiceHelper.GetIntValue(p, "hour");
                AmPm = hr > 12;
                Hour = hr > 12 ? hr - 12 : hr;
                Min = XmlServiceHelper.GetIntValue(p, "min");
            }
        }
        /// <summary>
        /// Null input is ignored, which lets CancelEditCommand call this for new alarms. The slot
        /// index is written straight to the field, so no property change is raised for Id.
        /// </summary>
        public void LoadInfo(XElement p)
        {
            if (p == null) return;

            _info = p;
            // The index is read from a child element first and, when that value is empty, from an
            // attribute of the same name.
            var ind = XmlServiceHelper.GetElementValue(p, "index");

            if (ind == string.Empty) ind = p.Attributes("index").First().Value;
            _id = Convert.ToInt32(ind);

            _hour = XmlServiceHelper.GetIntValue(p, "hour");
            // _hour was just set to the raw 24-hour value, so this splits it: 19 becomes Hour 7
            // with AmPm true.
            AmPm = Hour > 12;
            Hour = Hour > 12 ? Hour - 12 : Hour;
            Min = XmlServiceHelper.GetIntValue(p, "min");
            Volume = XmlServiceHelper.GetIntValue(p, "volume");
            Title = XmlServiceHelper.GetElementValue(p, "title");
            Description = XmlServiceHelper.GetElementValue(p, "description");
            Thumbnail = XmlServiceHelper.GetElementValue(p, "thumbnail");
            StationUrl = XmlServiceHelper.GetElementValue(p, "stationurl");
            // The text after "0x" is parsed as hex and written as seven binary digits, Sunday
            // first. For example, "0x22" gives 34, then "100010", padded to "0100010", which sets
            // Monday and Friday.
            var week = Convert.ToString(Convert.ToInt32(XmlServiceHelper.GetElementValue(p, "week").Substring(2), 16), 2).PadLeft(7, '0');

            Sunday = week[0] == '1';
            Monday = week[1] == '1';
            Tuesday = week[2] == '1';
            Wednesday = week[3] == '1';
            Thursday = week[4] == '1';
            Friday = week[5] == '1';
            Saturday = week[6] == '1';

        }

        /// <summary>
        /// The inverse of LoadInfo's parsing: Sunday is 0x40 down to Saturday 0x01. Monday and
        /// Friday give 0x20 + 0x02 = "0x22", and no day set gives "0x00".
        /// </summary>
        private string GetWeek()
        {
            return "0x" + ((Sunday ? 0x40 : 0x00) + (Monday ? 0x20 : 0x00) + (Tuesday ? 0x10 : 0x00) +
                     (Wednesday ? 0x08 : 0x00) + (Thursday ? 0x04 : 0x00) + (Friday ? 0x02 : 0x00) + (Saturday ? 0x01 : 0x00)).ToString("X").PadLeft(2, '0');
        }
        #endregion
    }
}
