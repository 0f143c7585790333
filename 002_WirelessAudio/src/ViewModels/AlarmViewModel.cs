/*
 * Keeps one list of alarms read from a set of speakers and runs the dialogs that add, edit and
 * delete them. AddSpeaker subscribes to a speaker's alarm response events and queues an alarm-info
 * request. The XML replies are run on the UI thread through DispatcherWrapper.STASyncInvoke before
 * they change the collections. Each speaker's Alarms list works as a slot table: a true entry
 * marks an index in use, and the first false entry gives the id for a new alarm. Deleting queues
 * one request per selected alarm, and an alarm leaves the list only when the speaker's delete
 * response names its index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Devices;
using WirelessAudio.Helpers;
using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Views.Settings.AlarmView;

namespace WirelessAudio.ViewModels
{
    public class AlarmViewModel : ViewModelBase
    {
        #region Vars

        /// <summary>
        /// Speakers whose response events this view model is subscribed to; callbacks ignore any
        /// reply whose speakerip matches none of them.
        /// </summary>
        private ObservableCollection<BaseSpeakerViewModel> _speakers = new ObservableCollection<BaseSpeakerViewModel>();
        /// <summary>
        /// Alarms from every registered speaker in one list; each AlarmModel keeps its Speaker,
        /// which is how callbacks and removals filter by IP.
        /// </summary>
        private ObservableCollection<AlarmModel> _alarms = new ObservableCollection<AlarmModel>();

        private ICommand _editAlarmCommand;
        /// <summary>
        /// The alarm the editor window binds to; the edit command sets it, and the add and close
        /// commands replace it with a new alarm.
        /// </summary>
        private AlarmModel _currentAlarm;
        private ICommand _addAlarmCommand;

        private ICommand _deleteButtonEnableCommand;
        private bool _deleteEnable;

        private ICommand _deleteAlarmCommand;
        private ICommand _closeCommand;

        #endregion

        #region Ctor

        public AlarmViewModel()
        {
            // The editor gets this view model as DataContext, so it reaches the clicked alarm
            // through CurrentAlarm; ShowDialog blocks until the window closes.
            _editAlarmCommand = new RelayCommand(p =>
            {
                CurrentAlarm = p as AlarmModel;
                new AlarmEditWindow(true)
                {
                    DataContext = this,
                    Title = Common.EditAlarmWindow,
                    Owner = Application.Current.MainWindow
                }.ShowDialog();
            });
        }

        #endregion

        #region Properties

        public ObservableCollection<BaseSpeakerViewModel> Speakers
        {
            get { return _speakers; }
        }

        public ObservableCollection<AlarmModel> Alarms
        {
            get { return _alarms; }
        }

        public AlarmModel CurrentAlarm
        {
            get { return _currentAlarm; }
            set
            {
                _currentAlarm = value;
                OnPropertyChanged("CurrentAlarm");
            }
        }

        #endregion

        #region Methods

        public void AddSpeaker(BaseSpeakerViewModel speaker)
        {
            // The Contains check stops the same instance from being subscribed twice, which would
            // make every response add each alarm twice.
            if (!_speakers.Contains(speaker))
            {
                _speakers.Add(speaker);

                speaker.Communicator.SpeakerResponseEventProvider.OnAllAlarmInfoResponse +=
                    OnAllAlarmInfoResponse;
                speaker.Communicator.SpeakerResponseEventProvider.OnAlarmInfoResponse +=
                    AlarmInfoResponse;
                speaker.Communicator.SpeakerResponseEventProvider.OnDelAlarmResponse +=
                    DeleteAlarmResponse;
                // The alarm list for this speaker fills in later, when the reply raises one of the
                // events subscribed just above.
                speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetAlarmInfo(),
                    ActionPriority.Normal, false);
            }
        }

        /// <summary>
        /// Finds the first speaker with the given IP, unsubscribes its handlers and drops its
        /// alarms; an unknown IP does nothing.
        /// </summary>
        public void RemoveSpeaker(string ip)
        {
            var spk = _speakers.FirstOrDefault(s => s.SpeakerIp == ip);
            if (spk != null)
            {
                spk.Communicator.SpeakerResponseEventProvider.OnAllAlarmInfoResponse -=
                    OnAllAlarmInfoResponse;
                spk.Communicator.SpeakerResponseEventProvider.OnAlarmInfoResponse -=
                    AlarmInfoResponse;
                spk.Communicator.SpeakerResponseEventProvider.OnDelAlarmResponse -=
                    DeleteAlarmResponse;
                // ToList takes a snapshot first, because removing from an ObservableCollection
                // while enumerating it would throw; the object cast makes this a reference
                // comparison.
                _alarms.Where(a => (object) a.Speaker == spk).ToList().ForEach(a => _alarms.Remove(a));
                _speakers.Remove(spk);
            }
        }

        public void DeleteAllSpeakers()
        {
            // Speakers are not removed inside this loop, since that would break the enumeration;
            // the single Clear afterwards empties the list.
            foreach (var spk in _speakers)
            {
                spk.Communicator.SpeakerResponseEventProvider.OnAllAlarmInfoResponse -= OnAllAlarmInfoResponse;
                spk.Communicator.SpeakerResponseEventProvider.OnAlarmInfoResponse -= AlarmInfoResponse;
                spk.Communicator.SpeakerResponseEventProvider.OnDelAlarmResponse -= DeleteAlarmResponse;
                _alarms.Where(a => (object) a.Speaker == spk).ToList().ForEach(a => _alarms.Remove(a));
            }

            _speakers.Clear();
        }

        #endregion

        #region CallBacks

        /// <summary>
        /// The handler unsubscribes itself on the first reply that matches a registered speaker, so
        /// later full replies for that speaker are ignored. Replies from unknown IPs leave it
        /// subscribed.
        /// </summary>
        private void OnAllAlarmInfoResponse(XElement p)
        {
            Action c = () =>
            {
                var ip = XmlServiceHelper.GetElementValue(p, "speakerip");
                var spk = _speakers.FirstOrDefault(s => s.SpeakerIp == ip);
                if (spk != null)
                {
                    spk.Communicator.SpeakerResponseEventProvider.OnAllAlarmInfoResponse -= OnAllAlarmInfoResponse;
                    var elements = p.Descendants(XName.Get("alarm")).Select(el => el);
                    foreach (var xElement in elements)
                    {
                        // Alarms built here get DeleteButtonEnableCommand, so their selection can
                        // refresh DeleteEnable.
                        var alarm = new AlarmModel(spk, _editAlarmCommand, xElement, DeleteButtonEnableCommand);
                        _alarms.Add(alarm);
                        // Marks the slot as used; the Id must already lie inside the speaker's
                        // Alarms list, because a list indexer does not grow the list.
                        spk.Alarms[alarm.Id] = true;
                    }
                }
            };
            DispatcherWrapper.STASyncInvoke(c);
        }

        /// <summary>
        /// Handles a single-alarm reply and upserts it: it updates the alarm matching the speaker
        /// IP and index, or creates one if the speaker is registered but the alarm is new.
        /// </summary>
        private void AlarmInfoResponse(XElement p)
        {
            Action c = () =>
            {
                if (XmlServiceHelper.GetElementAttrValue(p, "response", "result") == "ok")
                {
                    var ip = XmlServiceHelper.GetElementValue(p, "speakerip");
                    var id = XmlServiceHelper.GetIntValue(p, "index");
                    var alarm = _alarms.FirstOrDefault(a => a.Speaker.SpeakerIp == ip && a.Id == id);
                    if (alarm == null)
                    {
                        var spk = _speakers.FirstOrDefault(s => s.SpeakerIp == ip);
                        if (spk != null)
                        {
                            alarm = new AlarmModel(spk, _editAlarmCommand, false, DeleteButtonEnableCommand) { Id = id };
                            _alarms.Add(alarm);
                        }
                    }
                    // alarm is still null here only when the IP belongs to no registered speaker,
                    // and then the reply is dropped.
                    if (alarm != null) alarm.Speaker.Alarms[id] = true;
                    alarm?.LoadInfo(p);
                }
                else
                {
                    // Any result other than "ok" shows a generic message and changes nothing.
                    MessageBox.Show("Error");
                }
            };
            DispatcherWrapper.STASyncInvoke(c);
        }



        /// <summary>
        /// A delete reply may list several indexes. For example, indexes "1" and "3" from one IP
        /// remove that speaker's alarms 1 and 3 and mark both slots free again.
        /// </summary>
        private void DeleteAlarmResponse(XElement p)
        {
            Action c = () =>
           {
               var ip = XmlServiceHelper.GetElementValue(p, "speakerip");

               var indexes = p.Descendants(XName.Get("index")).Select(el => el.Value);

               // Ids are compared as strings because the index values are read as element text.
               var alarms = _alarms.Where(a => a.Speaker.SpeakerIp == ip && indexes.Contains(a.Id.ToString())).ToList();

               alarms.ForEach(a =>
               {
                   a.Speaker.Alarms[a.Id] = false;
                   _alarms.Remove(a);
                   // Raised once for each removed alarm.
                   OnPropertyChanged("Alarms");
               });
           };
            DispatcherWrapper.STASyncInvoke(c);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Creates a blank alarm for the first registered speaker only, and does nothing when there
        /// are no speakers. A transparent overlay covers the main window while the modal editor is
        /// open and is closed after ShowDialog returns.
        /// </summary>
        public ICommand AddAlarmCommand
        {
            get
            {
                return _addAlarmCommand ?? (_addAlarmCommand = new RelayCommand(p =>
                {
                    var spk = _speakers.FirstOrDefault();
                    if(spk != null)
                    {
                        _currentAlarm = new AlarmModel(spk, _editAlarmCommand, true, null);
                        if (_currentAlarm != null)
                        {
                            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);

                            // FindIndex picks the first free slot; for [true, true, false] it
                            // returns 2. When every slot is true it returns -1, so the Id is left
                            // as constructed and the editor opens in its other mode with the edit
                            // title.
                            var index =
                                _currentAlarm.Speaker.Alarms.FindIndex(a => !a);
                            AlarmEditWindow w;
                            if (index >= 0)
                            {
                                _currentAlarm.Id = index;
                                w = new AlarmEditWindow(true)
                                {
                                    Title = Common.Menu_Settings_Clock_AddAlarm
                                };
                            }
                            else
                            {
                                w = new AlarmEditWindow(false)
                                {
                                    Title = Common.EditAlarmWindow
                                };
                            }
                            w.DataContext = this;
                            w.Owner = Application.Current.MainWindow;
                            w.ShowDialog();

                            PopUpFactory.TransparentWindowClose();
                        }
                        
                    }
                }));
            }
        }
        
        /// <summary>
        /// Running this command recomputes DeleteEnable from the IsSelected flags of all alarms.
        /// </summary>
        public ICommand DeleteButtonEnableCommand
        {
            get
            {
                return _deleteButtonEnableCommand ?? (_deleteButtonEnableCommand = new RelayCommand(e =>
                {
                    DeleteEnablefunc();
                }));
            }
        }

        private void DeleteEnablefunc()
        {
            // True as soon as at least one alarm in the list is selected.
            if (_alarms.Any(a => a.IsSelected))
            {
                DeleteEnable = true;
            }
            else
            {
                DeleteEnable = false;
            }
        }

        public bool DeleteEnable
        {
            get { return _deleteEnable; }
            set
            {
                _deleteEnable = value;
                OnPropertyChanged("DeleteEnable");
            }
        }

        public ICommand DeleteAlarmCommand
        {
            get
            {
                // The question dialog's callback closes the overlay and queues a DelAlarm on each
                // selected alarm's own speaker. The alarms stay in the list until
                // DeleteAlarmResponse confirms the indexes, but DeleteEnable is cleared right
                // away.
                return _deleteAlarmCommand ?? (_deleteAlarmCommand = new RelayCommand(e =>
                {
                    PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
                    PopUpFactory.CreateQuestionDialogPopUp(new PopUpModel(Common.Base_DELETE, Common.Delete_Alarm),
                        EPopUpActions.Yes | EPopUpActions.No, () =>
                        {
                            PopUpFactory.TransparentWindowClose();
                            _alarms.Where(a => a.IsSelected).ToList().ForEach(a =>
                            {
                                a.Speaker.Communicator.RequestsQueueManager.EnqueueRequest(
                                    RequestsFactoryUic.DelAlarm(a.Id), ActionPriority.Normal, false);

                            });
                            DeleteEnable = false;
                        }, null);
                }));
            }
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new RelayCommand(CloseHandler)); }
        }

        /// <summary>
        /// Builds a new alarm for the first speaker whose IsGrouped is false and opens the editor
        /// with the same free-slot choice as AddAlarmCommand, but without the overlay.
        /// </summary>
        private void CloseHandler(object arg = null)
        {
            _currentAlarm = new AlarmModel(_speakers.FirstOrDefault(s => s.IsGrouped == false), _editAlarmCommand, true, null);
            // Skips the dialog when the new alarm has no speaker, for example when every speaker
            // is grouped, or when that speaker has no slot list.
            if (_currentAlarm.Speaker != null && _currentAlarm.Speaker.Alarms != null)
            {
                var index = _currentAlarm.Speaker.Alarms.FindIndex(a => !a);
                AlarmEditWindow w;
                if (index >= 0)
                {
                    _currentAlarm.Id = index;
                    w = new AlarmEditWindow(true)
                    {
                        Title = Common.Menu_Settings_Clock_AddAlarm
                    };
                }
                else
                {
                    w = new AlarmEditWindow(false)
                    {
                        Title = Common.EditAlarmWindow
                    };
                }
                w.DataContext = this;
                w.Owner = Application.Current.MainWindow;
                w.ShowDialog();
            }
        }
        #endregion
    }
}
