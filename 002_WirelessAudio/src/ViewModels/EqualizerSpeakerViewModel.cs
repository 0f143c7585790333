/*
 * Keeps one speaker's equalizer state in step with the speaker: bass, treble, balance, the DRC
 * switch, seven band values and a list of presets. A user edit goes through a property setter,
 * which updates the field, queues an XML request through SendRequestUic to the main communicator
 * and any communicators in Sync, and raises a change notification. Replies arrive as events from
 * the communicator's SpeakerResponseEventProvider. The handlers write the backing fields directly,
 * so a reply never sends a new request back to the speaker. Preset rows are instances of the same
 * class built with the two-argument constructor, which attaches no handlers. Dispose detaches the
 * twelve handlers that the full constructor attaches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Windows.Input;
using System.Windows;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Controllers;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using MVVM.Base;
using WirelessAudio.Resources;
using WirelessAudio.Models.Enums;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Views.PopUp;

namespace WirelessAudio.ViewModels
{
    public class EqualizerSpeakerViewModel : ViewModelBase,  IDisposable
    {

        #region Fields
        /// <summary>
        /// Queues outgoing requests and raises the response events. Both constructors set it, and
        /// SendRequestUic and Dispose use it.
        /// </summary>
        private readonly ISpeakerCommunicator _communicator;
        /// <summary>
        /// Balance levels sent by the Balance setter that the speaker has not yet echoed back.
        /// ProcessVolumeResponce trims this list when a matching reply arrives.
        /// </summary>
        private List<Int32> _balanceResponces;
        /// <summary>
        /// Snapshot taken in OnEQModeResponse. CloseCommandExecute restores it to undo edits made
        /// in the dialog.
        /// </summary>
        private Int32 _balanceValueFirst;
        private List<Int32> _bassResponces;
        /// <summary>
        /// Preset rows rebuilt by SpeakerResponseEventProvider_On7BandEQListResponse. The
        /// Presetindex setter also indexes into it by position.
        /// </summary>
        private ObservableCollection<EqualizerSpeakerViewModel> _presetnameResponse;
        private Int32 _bassValueFirst;
        private Boolean _isDrcOnFirst;
        private List<Int32> _trebleResponces;
        private Int32 _trebleValueFirst;
        private List<EqualizerSpeakerViewModel> _EQList;
        /// <summary>
        /// The listcount value from the last preset list reply. SaveExecute uses it when the preset
        /// indexes have no gap.
        /// </summary>
        private Int32 TotalListCount;
        /// <summary>
        /// The presetlistcount value from the last preset list reply. Rows whose index is at or
        /// above it are marked removable, and SaveExecute subtracts it to count added presets.
        /// </summary>
        private Int32 Presetlistcount;
        /// <summary>
        /// Set by SaveExecute to the 1-based number of the custom preset about to be added, or to a
        /// value over 10 when no slot is left.
        /// </summary>
        private int _addEqCount;
        #endregion
        #region Commands
        /// <summary>
        /// Each command is created on first read of its property and then reused.
        /// </summary>
        ICommand _closeCommand;
        ICommand _okCommand;
        ICommand _resetAllCommand;
        ICommand _saveCommand;
        ICommand _deleteCommand;
        ICommand _reset7BandEQCommand;
        #endregion

        #region Properties

        /// <summary>
        /// Response handlers write these backing fields directly; only the public setters send
        /// requests.
        /// </summary>
        private Int32 _balance;
        private Int32 _bass;
        private Boolean _isDrcOn;
        private Int32 _treble;
        private String _presetname;
        /// <summary>
        /// The selected preset's index. It is 0 for the editable custom slot that the band setters
        /// write to.
        /// </summary>
        private Int32 _presetindex;
        private Int32 _eqvalue1;
        private Int32 _eqvalue2;
        private Int32 _eqvalue3;
        private Int32 _eqvalue4;
        private Int32 _eqvalue5;
        private Int32 _eqvalue6;
        private Int32 _eqvalue7;
        /// <summary>
        /// True on preset rows whose index is at or above Presetlistcount, which lets the view
        /// offer deletion.
        /// </summary>
        private Boolean _isRemovable;
        /// <summary>
        /// True while preset 0 holds band values that are not all zero. The band setters set it,
        /// and the mode and value replies recompute it.
        /// </summary>
        private Boolean _isEnable;
        /// <summary>
        /// Extra speakers that receive a copy of every request. It stays null until Sync is first
        /// read.
        /// </summary>
        private List<ISpeakerCommunicator> _sync;
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Creates the response lists and attaches all twelve response handlers. With a null
        /// communicator nothing is set, and the lists stay null.
        /// </summary>
        public EqualizerSpeakerViewModel(ISpeakerCommunicator communicator)
        {
            if (communicator != null)
            {
                _communicator = communicator;
                _bassResponces = new List<Int32>();
                _trebleResponces = new List<Int32>();
                _balanceResponces = new List<Int32>();
                _presetnameResponse = new ObservableCollection<EqualizerSpeakerViewModel>();


                _communicator.SpeakerResponseEventProvider.On7BandEQListResponse += SpeakerResponseEventProvider_On7BandEQListResponse;
                _communicator.SpeakerResponseEventProvider.OnCurrentEQModeResponse += SpeakerResponseEventProvider_OnCurrentEQModeResponse;
                _communicator.SpeakerResponseEventProvider.OnSet7bandEQModeResponse += SpeakerResponseEventProvider_OnSet7bandEQModeResponse;
                _communicator.SpeakerResponseEventProvider.OnReset7bandEQValueResponse += SpeakerResponseEventProvider_OnReset7bandEQValueResponse;
                _communicator.SpeakerResponseEventProvider.OnSet7bandEQValueResponse += SpeakerResponseEventProvider_OnSet7bandEQValueResponse;
                _communicator.SpeakerResponseEventProvider.OnAddCustomEQModeResponse += SpeakerResponseEventProvider_OnAddCustomEQModeResponse;
                _communicator.SpeakerResponseEventProvider.OnDelCustomEQModeResponse += SpeakerResponseEventProvider_OnDelCustomEQModeResponse;
                _communicator.SpeakerResponseEventProvider.OnEQModeResponse +=  OnEQModeResponse;
                _communicator.SpeakerResponseEventProvider.OnEQDrcResponse +=  OnEQDrcResponse;
                _communicator.SpeakerResponseEventProvider.OnEQBalanceResponse += OnEQBalanceResponse;
                _communicator.SpeakerResponseEventProvider.OnEQTrebleResponse += OnEQTrebleResponse;
                _communicator.SpeakerResponseEventProvider.OnEQBassResponse +=  OnEQBassResponse;
           
                
            }
        }
        /// <summary>
        /// Used for preset rows. It only stores the communicator; the Boolean is not read, and no
        /// lists or handlers are set up.
        /// </summary>
        public EqualizerSpeakerViewModel(ISpeakerCommunicator communicator, Boolean IsDeleted ) {
            _communicator = communicator;
        }
        #endregion
        #region Dispose
        /// <summary>
        /// Detaches the same twelve handlers, in a different order, that the first constructor
        /// attached.
        /// </summary>
        public void Dispose()
        {
            _communicator.SpeakerResponseEventProvider.On7BandEQListResponse -= SpeakerResponseEventProvider_On7BandEQListResponse;
            _communicator.SpeakerResponseEventProvider.OnEQModeResponse -= OnEQModeResponse;
            _communicator.SpeakerResponseEventProvider.OnCurrentEQModeResponse -= SpeakerResponseEventProvider_OnCurrentEQModeResponse;
            _communicator.SpeakerResponseEventProvider.OnSet7bandEQModeResponse -= SpeakerResponseEventProvider_OnSet7bandEQModeResponse;
            _communicator.SpeakerResponseEventProvider.OnReset7bandEQValueResponse -= SpeakerResponseEventProvider_OnReset7bandEQValueResponse;
            _communicator.SpeakerResponseEventProvider.OnSet7bandEQValueResponse -= SpeakerResponseEventProvider_OnSet7bandEQValueResponse;
            _communicator.SpeakerResponseEventProvider.OnAddCustomEQModeResponse -= SpeakerResponseEventProvider_OnAddCustomEQModeResponse;
            _communicator.SpeakerResponseEventProvider.OnDelCustomEQModeResponse -= SpeakerResponseEventProvider_OnDelCustomEQModeResponse;
            _communicator.SpeakerResponseEventProvider.OnEQDrcResponse -= OnEQDrcResponse;
            _communicator.SpeakerResponseEventProvider.OnEQBalanceResponse -= OnEQBalanceResponse;
            _communicator.SpeakerResponseEventProvider.OnEQTrebleResponse -= OnEQTrebleResponse;
            _communicator.SpeakerResponseEventProvider.OnEQBassResponse -= OnEQBassResponse;
        }
        /// <summary>
        /// When a custom preset is added, asks for the preset list again and then, on the UI
        /// dispatcher, selects the new preset index from the reply. Set7bandEQMode is sent so the
        /// speaker switches to that preset. The list request is queued first because the dispatched
        /// block runs later.
        /// </summary>
        private void SpeakerResponseEventProvider_OnAddCustomEQModeResponse(XElement root)
        {
            if (root == null)
            {
                return;
            }

            // Get the response element from the root
            XElement EqResponse = root.Element(XName.Get("response"));

            // Read response
            String result = XmlServiceHelper.GetElementAttrValue(EqResponse, "result");

            // Any other result, including a missing attribute, leaves the state unchanged.
            if (result == "ok")
            {
                SendRequestUic(RequestsFactoryUic.Get7BandEQList());

                // BeginInvoke runs the block asynchronously on the application's dispatcher, so
                // the fields and notifications are updated there.
                Application.Current.Dispatcher.BeginInvoke((Action)delegate()
                {
                    _isEnable = false;
                    _presetindex = XmlServiceHelper.GetIntValue(EqResponse, "presetindex");
                    SendRequestUic(RequestsFactoryUic.Set7bandEQMode(_presetindex));
                    OnPropertyChanged("Presetindex");
                    OnPropertyChanged("IsEnable");
                });
            }


        }
        /// <summary>
        /// After a delete, only the list is asked for again. The list handler then resets the
        /// selection to 0.
        /// </summary>
        private void SpeakerResponseEventProvider_OnDelCustomEQModeResponse(XElement root)
        {
            if (root == null)
            {
                return;
            }

            // Get the response element from the root
            XElement EqResponse = root.Element(XName.Get("response"));

            // Read response
            String result = XmlServiceHelper.GetElementAttrValue(EqResponse, "result");

            if (result == "ok")
            {
                SendRequestUic(RequestsFactoryUic.Get7BandEQList());
            }

        }
        /// <summary>
        /// Copies the current preset index and the seven band values from the reply. IsEnable is
        /// true only for preset 0 with at least one non-zero band. For example, preset 0 with bands
        /// 0,0,0,2,0,0,0 enables it, all zeros disables it, and preset 3 leaves it false.
        /// </summary>
        private void SpeakerResponseEventProvider_OnCurrentEQModeResponse(XElement root)
        {
            if (root == null)
            {
                return;
            }

            // Get the response element from the root
            XElement EqResponse = root.Element(XName.Get("response"));

        
            // Read response
            String result = XmlServiceHelper.GetElementAttrValue(EqResponse, "result");

            if (result == "ok")
            {
                // Cleared before dispatching, so it stays false for any preset other than 0.
                _isEnable = false;
                Application.Current.Dispatcher.BeginInvoke((Action)delegate() {
                    _presetindex = XmlServiceHelper.GetIntValue(EqResponse, "presetindex");
                    _eqvalue1 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue1");
                    _eqvalue2 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue2");
                    _eqvalue3 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue3");
                    _eqvalue4 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue4");
                    _eqvalue5 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue5");
                    _eqvalue6 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue6");
                    _eqvalue7 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue7");
                  

                    OnPropertyChanged("Eqvalue1");
                    OnPropertyChanged("Eqvalue2");
                    OnPropertyChanged("Eqvalue3");
                    OnPropertyChanged("Eqvalue4");
                    OnPropertyChanged("Eqvalue5");
                    OnPropertyChanged("Eqvalue6");
                    OnPropertyChanged("Eqvalue7");
                    // A reported index of -1 is shown as preset 0 before the view is notified.
                    if (_presetindex == -1)
                    {
                        _presetindex = 0;
                    }
                    OnPropertyChanged("Presetindex");
                    if (_presetindex == 0)
                    {
                        // The equality chain holds only when all seven bands equal 0.
                        if (_eqvalue1 == _eqvalue2  && _eqvalue2 == _eqvalue3 && _eqvalue3 == _eqvalue4 && _eqvalue4 == _eqvalue5 && _eqvalue5 == _eqvalue6 &&  _eqvalue6 == _eqvalue7 && _eqvalue7 == 0)
                        {
                            _isEnable = false;
                        }
                        else
                        {
                            _isEnable = true;
                        }
                    }
                    OnPropertyChanged("IsEnable");

                });
            }
        }
        /// <summary>
        /// Same update as the current-mode reply, except that -1 is not mapped to 0 and IsEnable is
        /// cleared before dispatching.
        /// </summary>
        private void SpeakerResponseEventProvider_OnSet7bandEQValueResponse(XElement root)
        {
            if (root == null)
            {
                return;
            }

            // Get the response element from the root
            XElement EqResponse = root.Element(XName.Get("response"));

            // Read response
            String result = XmlServiceHelper.GetElementAttrValue(EqResponse, "result");

            if (result == "ok")
            {
                _isEnable = false;
                Application.Current.Dispatcher.BeginInvoke((Action)delegate()
                {
                    _presetindex = XmlServiceHelper.GetIntValue(EqResponse, "presetindex");
                    _eqvalue1 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue1");
                    _eqvalue2 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue2");
                    _eqvalue3 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue3");
                    _eqvalue4 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue4");
                    _eqvalue5 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue5");
                    _eqvalue6 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue6");
                    _eqvalue7 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue7");


                    OnPropertyChanged("Eqvalue1");
                    OnPropertyChanged("Eqvalue2");
                    OnPropertyChanged("Eqvalue3");
                    OnPropertyChanged("Eqvalue4");
                    OnPropertyChanged("Eqvalue5");
                    OnPropertyChanged("Eqvalue6");
                    OnPropertyChanged("Eqvalue7");
                    OnPropertyChanged("Presetindex");
                    if (_presetindex == 0)
                    {
                        if (_eqvalue1 == _eqvalue2 && _eqvalue2 == _eqvalue3 && _eqvalue3 == _eqvalue4 && _eqvalue4 == _eqvalue5 && _eqvalue5 == _eqvalue6 && _eqvalue6 == _eqvalue7 && _eqvalue7 == 0)
                        {
                            _isEnable = false;
                        }
                        else
                        {
                            _isEnable = true;
                        }
                    }
                    OnPropertyChanged("IsEnable");

                });
            }
        }
        /// <summary>
        /// Handles a preset switch. Unlike the other replies it also reads presetname, and it
        /// clears IsEnable inside the dispatched block before recomputing it.
        /// </summary>
        private void SpeakerResponseEventProvider_OnSet7bandEQModeResponse(XElement root)
        {
            if (root == null)
            {
                return;
            }

            // Get the response element from the root
            XElement EqResponse = root.Element(XName.Get("response"));

            // Read response
            String result = XmlServiceHelper.GetElementAttrValue(EqResponse, "result");

            if (result == "ok")
            {
                Application.Current.Dispatcher.BeginInvoke((Action)delegate()
                {
                    _isEnable = false;
                    _presetindex = XmlServiceHelper.GetIntValue(EqResponse, "presetindex");
                    _presetname = XmlServiceHelper.ElementValue(EqResponse, "presetname");
                    _eqvalue1 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue1");
                    _eqvalue2 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue2");
                    _eqvalue3 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue3");
                    _eqvalue4 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue4");
                    _eqvalue5 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue5");
                    _eqvalue6 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue6");
                    _eqvalue7 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue7");


                    OnPropertyChanged("Eqvalue1");
                    OnPropertyChanged("Eqvalue2");
                    OnPropertyChanged("Eqvalue3");
                    OnPropertyChanged("Eqvalue4");
                    OnPropertyChanged("Eqvalue5");
                    OnPropertyChanged("Eqvalue6");
                    OnPropertyChanged("Eqvalue7");
                    OnPropertyChanged("Presetindex");
                    if (_presetindex == 0)
                    {
                        if (_eqvalue1 == _eqvalue2 && _eqvalue2 == _eqvalue3 && _eqvalue3 == _eqvalue4 && _eqvalue4 == _eqvalue5 && _eqvalue5 == _eqvalue6 && _eqvalue6 == _eqvalue7 && _eqvalue7 == 0)
                        {
                            _isEnable = false;
                        }
                        else
                        {
                            _isEnable = true;
                        }
                    }
                    OnPropertyChanged("IsEnable");

                });
            }
        }
        /// <summary>
        /// Updates the index and bands and notifies directly on the thread that raised the event,
        /// without the dispatcher. IsEnable is not touched here; Reset7BandEQExecute clears it
        /// itself.
        /// </summary>
        private void SpeakerResponseEventProvider_OnReset7bandEQValueResponse(XElement root)
        {
            if (root == null)
            {
                return;
            }

            // Get the response element from the root
            XElement EqResponse = root.Element(XName.Get("response"));

            // Read response
            String result = XmlServiceHelper.GetElementAttrValue(EqResponse, "result");
           
            if(result == "ok"){
                _presetindex = XmlServiceHelper.GetIntValue(EqResponse, "presetindex");
                _eqvalue1 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue1");
                _eqvalue2 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue2");
                _eqvalue3 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue3");
                _eqvalue4 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue4");
                _eqvalue5 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue5");
                _eqvalue6 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue6");
                _eqvalue7 = XmlServiceHelper.GetIntValue(EqResponse, "eqvalue7");


                OnPropertyChanged("Eqvalue1");
                OnPropertyChanged("Eqvalue2");
                OnPropertyChanged("Eqvalue3");
                OnPropertyChanged("Eqvalue4");
                OnPropertyChanged("Eqvalue5");
                OnPropertyChanged("Eqvalue6");
                OnPropertyChanged("Eqvalue7");
                OnPropertyChanged("Presetindex");
            }
        }
        /// <summary>
        /// Reads the two counts on the calling thread, then rebuilds the preset rows on the
        /// dispatcher from every preset element under root. For example, with presetlistcount 4 and
        /// presets indexed 0 to 5, rows 4 and 5 become removable.
        /// </summary>
        private void SpeakerResponseEventProvider_On7BandEQListResponse(XElement root)
        {
            //Get the response element from the root
            XElement Eqresponse = root.Element(XName.Get("response"));

            String result = XmlServiceHelper.GetElementAttrValue(Eqresponse, "result");
            
            if (result == "ok")
            {
                TotalListCount = XmlServiceHelper.GetIntValue(Eqresponse, "listcount");
                Presetlistcount = XmlServiceHelper.GetIntValue(Eqresponse, "presetlistcount");
                Application.Current.Dispatcher.BeginInvoke((Action)delegate()
                {
                    
                    _presetnameResponse.Clear();
                    IEnumerable<XElement> presetList = root.Descendants(XName.Get("preset"));
                    foreach (XElement preset in presetList)
                    {
                        EqualizerSpeakerViewModel newEQSpeakerVM = new EqualizerSpeakerViewModel(_communicator,true);

                        newEQSpeakerVM._presetname = XmlServiceHelper.GetElementValue(preset, "presetname");
                        newEQSpeakerVM._presetindex = XmlServiceHelper.GetIntValue(preset, "presetindex");
                        // Indexes at or above the preset count mark the rows that can be deleted.
                        if (newEQSpeakerVM._presetindex >= Presetlistcount)
                        {
                            newEQSpeakerVM._isRemovable = true;
                        }
                        _presetnameResponse.Add(newEQSpeakerVM);
                    }
                    // The selection is reset through the field, so no Set7bandEQMode request goes
                    // out.
                    _presetindex = 0;
                    OnPropertyChanged("Presetindex");
                    OnPropertyChanged("PresetnameResponse");
                });
            }
            
        }
        /// <summary>
        /// The DRC echo counts as on only when the element text is exactly "on"; any other text
        /// turns it off.
        /// </summary>
        private void OnEQDrcResponse(XElement root)
        {
            _isDrcOn = XmlServiceHelper.GetElementValue(root, "eqdrc") == "on";
            OnPropertyChanged("IsDrcOn");
        }
        /// <summary>
        /// ProcessVolumeResponce decides whether the reported level replaces _balance. The
        /// notification is raised either way.
        /// </summary>
        private void OnEQBalanceResponse(XElement root)
        {
            var newlevel = XmlServiceHelper.GetIntValue(root, "eqbalance");
            ProcessVolumeResponce(ref _balanceResponces, newlevel, ref _balance);
            OnPropertyChanged("Balance");
        }
        /// <summary>
        /// Same echo filtering as balance, applied to treble and its pending list.
        /// </summary>
        private void OnEQTrebleResponse(XElement root)
        {
            var newlevel = XmlServiceHelper.GetIntValue(root, "eqtreble");
            ProcessVolumeResponce(ref _trebleResponces, newlevel, ref _treble);
            OnPropertyChanged("Treble");
        }
        /// <summary>
        /// Same echo filtering as balance, applied to bass and its pending list.
        /// </summary>
        private void OnEQBassResponse(XElement root)
        {
            var newlevel = XmlServiceHelper.GetIntValue(root, "eqbass");
            ProcessVolumeResponce(ref _bassResponces, newlevel, ref _bass);
            OnPropertyChanged("Bass");
        }
        /// <summary>
        /// Loads all four settings at once. Unlike the single-level replies, it bypasses the
        /// pending-request lists. A parameter that is not an XElement is ignored.
        /// </summary>
        private void OnEQModeResponse(Object parameter)
        {
            XElement root = parameter as XElement;
            if (root == null)
            {
                return;
            }
            _bass = XmlServiceHelper.GetIntValue(root, "eqbass");
            _treble = XmlServiceHelper.GetIntValue(root, "eqtreble");
            _balance = XmlServiceHelper.GetIntValue(root, "eqbalance");
            var drcStr = XmlServiceHelper.GetElementValue(root, "eqdrc");
            // Compares with the enum member name produced by Switch.on.ToString().
            _isDrcOn = drcStr.Equals(Switch.on.ToString());
            OnPropertyChanged("Bass");
            OnPropertyChanged("Treble");
            OnPropertyChanged("Balance");
            OnPropertyChanged("IsDrcOn");

            // The snapshot is retaken on every mode reply, so Close restores the values from the
            // latest one.
            _bassValueFirst = _bass;
            _trebleValueFirst = _treble;
            _balanceValueFirst = _balance;
            _isDrcOnFirst = _isDrcOn;
        }
        #endregion


        #region Base

        /// <summary>
        /// Created on first read and then reused, like the button commands below.
        /// </summary>
        public ICommand ResetAllCommand
        {
            get
            {
                return _resetAllCommand ?? (_resetAllCommand = new Command(ResetAllExecute));
            }
        }
        public ICommand Reset7BandEQCommand
        {
            get
            {
                return _reset7BandEQCommand ?? (_reset7BandEQCommand = new Command(Reset7BandEQExecute));
            }
        }
        #endregion

        #region Buttons ICommand
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new Command(CloseCommandExecute);
                }
                return _closeCommand;
            }
        }
        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new Command(OkCommandExecute);
                }
                return _okCommand;
            }
        }
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new Command(SaveExecute);
                }
                return _saveCommand;
            }
        }
        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new Command(DeleteExecute);
                }
                return _deleteCommand;
            }
        }
        #endregion

        #region Methods for buttons
        /// <summary>
        /// The parameter is the preset row being deleted. The delete request, using that row's own
        /// index, is sent only from the Yes callback; No sends nothing.
        /// </summary>
        private void DeleteExecute(Object parameter)
        {
            var EQ = parameter as EqualizerSpeakerViewModel;
            Action eventOkBtnPressed = () =>
                        {
                            SendRequestUic(RequestsFactoryUic.DelCustomEQMode(EQ._presetindex));
                        };
            PopUpFactory.CreateQuestionDialogPopUp(new PopUpModel(Common.HTS_SID_EQUALIZER_DELETE, Common.HTS_SID_DELETE_THESE_EQUALIZER_SETTINGS), EPopUpActions.Yes | EPopUpActions.No, eventOkBtnPressed, null);
        }
        /// <summary>
        /// Finds the first gap in the row indexes, assuming the rows are ordered by index. For
        /// example, rows 0,1,2,3,4,6 with Presetlistcount 4 stop at position 5, giving new index 5
        /// and count 5-4+1 = 2. Without a gap, TotalListCount 6 gives index 6 and count 3.
        /// </summary>
        private void SaveExecute(Object parameter)
        {
            int tempPresetIndex = 0;
            _addEqCount = -1;
            foreach (var item in PresetnameResponse)
            {
                if (item._presetindex != tempPresetIndex)
                {
                    _addEqCount = tempPresetIndex - Presetlistcount + 1;
                    break;
                }
                tempPresetIndex += 1;
            }
            // -1 means the loop found no gap, so the new preset goes after the last one.
            if (_addEqCount == -1)
            {
                _addEqCount = TotalListCount - Presetlistcount + 1;
                tempPresetIndex = TotalListCount;
            }
            // Up to ten custom presets are allowed. Beyond that, only a notice is shown.
            if (_addEqCount <=10)
            {
                var popUpAddEqualizer = new AddEqualizer(tempPresetIndex, _addEqCount, Common.EqualizerSave, _communicator);
                var dialogResult = popUpAddEqualizer.ShowDialog();
                // Returns early when the dialog is cancelled or closed without a result; no
                // further step follows in either case.
                if (!dialogResult.GetValueOrDefault() || !dialogResult.HasValue)
                {
                    return;
                }
            }
            else
            {
                PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, Common.HTS_SID_CAN_SAVE_UP_10_EQUALIZER_SETTINGS), EPopUpActions.Ok);
            }
        }
        /// <summary>
        /// Sends zero for bass, treble and balance with the second argument true, unlike the
        /// setters, which pass false. The fields are not changed here; they change when the speaker
        /// replies.
        /// </summary>
        private void ResetAllExecute(Object parameter)
        {
            SendRequestUic(RequestsFactoryUic.SetEQBass(0, true));
            SendRequestUic(RequestsFactoryUic.SetEQTreble(0, true));
            SendRequestUic(RequestsFactoryUic.SetEQBalance(0, true));
            
        }
        /// <summary>
        /// Sends a reset with index 0 and seven zero bands, turns DRC off, and clears IsEnable
        /// immediately without waiting for the reply.
        /// </summary>
        private void Reset7BandEQExecute(Object parameter)
        {
            SendRequestUic(RequestsFactoryUic.Reset7bandEQValue(0,0,0,0,0,0,0,0));
            SendRequestUic(RequestsFactoryUic.SetEQDrc("off", true));
            _isEnable = false;
            OnPropertyChanged("IsEnable");
        }
        /// <summary>
        /// Restores the snapshot through the setters, so each one sends a request to revert the
        /// speaker and adds to the pending lists. It then closes the window passed as the
        /// parameter.
        /// </summary>
        private void CloseCommandExecute(Object parametr)
        {
            Bass = _bassValueFirst;
            Treble = _trebleValueFirst;
            Balance = _balanceValueFirst;
            IsDrcOn = _isDrcOnFirst;
            (parametr as Window).Close();
        }
        /// <summary>
        /// Keeps the current settings and only closes the window passed as the parameter.
        /// </summary>
        private void OkCommandExecute(Object parametr)
        {
            (parametr as Window).Close();
        }
        #endregion


        #region Properties
        /// <summary>
        /// The value is recorded in _trebleResponces before the request is sent, so its echoed
        /// reply can be recognized and skipped.
        /// </summary>
        public Int32 Treble
        {
            get { return _treble; }
            set
            {
                _treble = value;
                _trebleResponces.Add(_treble);
                SendRequestUic(RequestsFactoryUic.SetEQTreble(value, false));
                OnPropertyChanged("Treble");
            }
        }
        /// <summary>
        /// Works like Treble, with its own pending list, so balance echoes do not disturb the
        /// slider.
        /// </summary>
        public Int32 Balance
        {
            get { return _balance; }
            set
            {
                _balance = value;
                _balanceResponces.Add(_balance);
                SendRequestUic(RequestsFactoryUic.SetEQBalance(value, false));
                OnPropertyChanged("Balance");
            }
        }

        /// <summary>
        /// Replacing the collection notifies the view. The list handler, however, clears and
        /// refills the existing instance.
        /// </summary>
        public ObservableCollection<EqualizerSpeakerViewModel> PresetnameResponse
        {
            get
            {
                return _presetnameResponse;
            }
            set
            {
                _presetnameResponse = value;
                OnPropertyChanged("PresetnameResponse");
            }
        }

        /// <summary>
        /// Sends "on" or "off". DRC has no pending list, so its echo always overwrites the field.
        /// </summary>
        public Boolean IsDrcOn
        {
            get { return _isDrcOn; }
            set
            {
                _isDrcOn = value;
                var str = _isDrcOn ? "on" : "off" ;
                SendRequestUic(RequestsFactoryUic.SetEQDrc(str, false));
                OnPropertyChanged("IsDrcOn");
            }
        }

        /// <summary>
        /// Works like Treble, using _bassResponces to filter its echoes.
        /// </summary>
        public Int32 Bass
        {
            get { return _bass; }
            set
            {
                _bass = value;
                _bassResponces.Add(_bass);
                SendRequestUic(RequestsFactoryUic.SetEQBass(value, false));
                OnPropertyChanged("Bass");
            }
        }
        public ISpeakerCommunicator CommunicatorSet { get; set; }

        /// <summary>
        /// Setting the name only notifies the view; no request is sent.
        /// </summary>
        public String Presetname
        {
            get
            { 
                return _presetname; 
            }
            set
            {     
                _presetname = value;
                OnPropertyChanged("Presetname");
            }
        }
        /// <summary>
        /// The guard is false only when both the current value and the new one are -1. Values above
        /// 3 are treated as positions in _presetnameResponse and replaced by that row's index. For
        /// example, position 5 holding preset 7 sends Set7bandEQMode(7), while values 0 to 3 are
        /// sent as they are.
        /// </summary>
        public Int32 Presetindex
        {
            get
            {
                return _presetindex;
            }
            set
            {
                if (_presetindex != value || value != -1)
                {
                    _presetindex = value;
                    // Storing -1 sends nothing and raises no notification.
                    if (_presetindex == -1)
                    {
                        return;
                    }
                    if (_presetindex > 3)
                    {
                        EqualizerSpeakerViewModel preset = _presetnameResponse[_presetindex];
                        _presetindex = preset.Presetindex;
                    }
                    SendRequestUic(RequestsFactoryUic.Set7bandEQMode(_presetindex));
                    OnPropertyChanged("Presetindex");
                }
            }
        }
        /// <summary>
        /// Each band setter sends all seven current values with preset index 0, the custom slot,
        /// and enables IsEnable at once.
        /// </summary>
        public Int32 Eqvalue1
        {
            get
            {
                return _eqvalue1;
            }
            set
            {
                _eqvalue1 = value;
                _isEnable = true;
                SendRequestUic(RequestsFactoryUic.Set7bandEQValue(0,_eqvalue1,Eqvalue2,Eqvalue3,Eqvalue4,Eqvalue5,Eqvalue6,Eqvalue7));
                OnPropertyChanged("Eqvalue1");
                OnPropertyChanged("IsEnable");
            }
        }
        /// <summary>
        /// Same as Eqvalue1, with band 2 taking the new value.
        /// </summary>
        public Int32 Eqvalue2
        {
            get
            {
                return _eqvalue2;
            }
            set
            {
                _eqvalue2 = value;
                _isEnable = true;
                SendRequestUic(RequestsFactoryUic.Set7bandEQValue(0, _eqvalue1, Eqvalue2, Eqvalue3, Eqvalue4, Eqvalue5, Eqvalue6, Eqvalue7));
                OnPropertyChanged("Eqvalue2");
                OnPropertyChanged("IsEnable");
            }
        }
        /// <summary>
        /// Same as Eqvalue1, with band 3 taking the new value.
        /// </summary>
        public Int32 Eqvalue3
        {
            get
            {
                return _eqvalue3;
            }
            set
            {
                _eqvalue3 = value;
                _isEnable = true;
                SendRequestUic(RequestsFactoryUic.Set7bandEQValue(0, _eqvalue1, Eqvalue2, Eqvalue3, Eqvalue4, Eqvalue5, Eqvalue6, Eqvalue7));
                OnPropertyChanged("Eqvalue3");
                OnPropertyChanged("IsEnable");
            }
        }
        /// <summary>
        /// Same as Eqvalue1, with band 4 taking the new value.
        /// </summary>
        public Int32 Eqvalue4
        {
            get
            {
                return _eqvalue4;
            }
            set
            {
                _eqvalue4 = value;
                _isEnable = true;
                SendRequestUic(RequestsFactoryUic.Set7bandEQValue(0, _eqvalue1, Eqvalue2, Eqvalue3, Eqvalue4, Eqvalue5, Eqvalue6, Eqvalue7));
                OnPropertyChanged("Eqvalue4");
                OnPropertyChanged("IsEnable");
            }
        }
        /// <summary>
        /// Same as Eqvalue1, with band 5 taking the new value.
        /// </summary>
        public Int32 Eqvalue5
        {
            get
            {
                return _eqvalue5;
            }
            set
            {
                _eqvalue5 = value;
                _isEnable = true;
                SendRequestUic(RequestsFactoryUic.Set7bandEQValue(0, _eqvalue1, Eqvalue2, Eqvalue3, Eqvalue4, Eqvalue5, Eqvalue6, Eqvalue7));
                OnPropertyChanged("Eqvalue5");
                OnPropertyChanged("IsEnable");
            }
        }
        /// <summary>
        /// Same as Eqvalue1, with band 6 taking the new value.
        /// </summary>
        public Int32 Eqvalue6
        {
            get
            {
                return _eqvalue6;
            }
            set
            {
                _eqvalue6 = value;
                _isEnable = true;
                SendRequestUic(RequestsFactoryUic.Set7bandEQValue(0, _eqvalue1, Eqvalue2, Eqvalue3, Eqvalue4, Eqvalue5, Eqvalue6, Eqvalue7));
                OnPropertyChanged("Eqvalue6");
                OnPropertyChanged("IsEnable");
            }
        }
        /// <summary>
        /// Same as Eqvalue1, with band 7 taking the new value.
        /// </summary>
        public Int32 Eqvalue7
        {
            get
            {
                return _eqvalue7;
            }
            set
            {
                _eqvalue7 = value;
                _isEnable = true;
                SendRequestUic(RequestsFactoryUic.Set7bandEQValue(0, _eqvalue1, Eqvalue2, Eqvalue3, Eqvalue4, Eqvalue5, Eqvalue6, Eqvalue7));
                OnPropertyChanged("Eqvalue7");
                OnPropertyChanged("IsEnable");
            }
        }
        /// <summary>
        /// Normally set by the list handler through the field; setting it here only notifies the
        /// view.
        /// </summary>
        public Boolean IsRemovable 
        { 
            get 
            {
                return _isRemovable;
            }
            set
            {
                _isRemovable = value;
                OnPropertyChanged("IsRemovable");
            }
        
        }
        /// <summary>
        /// The response handlers recompute it; setting it here only notifies the view.
        /// </summary>
        public Boolean IsEnable
        {
            get
            {
                return _isEnable;
            }
            set
            {
                _isEnable = value;
                OnPropertyChanged("IsEnable");
            }
        }
        /// <summary>
        /// Reading this property creates the list. Once created, SendRequestUic copies every
        /// request to each communicator added to it.
        /// </summary>
        public List<ISpeakerCommunicator> Sync
        {
            get { return _sync ?? (_sync = new List<ISpeakerCommunicator>()); }
        }
        #endregion Properties
   
        /// <summary>
        /// Queues the request on the main communicator at Normal priority, then on each
        /// communicator in Sync. Until Sync is first read, only the main speaker receives requests.
        /// </summary>
        private void SendRequestUic(String request)
        {
            _communicator.RequestsQueueManager.EnqueueRequest(request, ActionPriority.Normal, true);

            if (_sync != null)
            {
                _sync.ForEach(c => c.RequestsQueueManager.EnqueueRequest(request, ActionPriority.Normal, true));
            }
        }
        /// <summary>
        /// A level found in the pending list is treated as the echo of a request this instance
        /// sent. That entry and all older ones are dropped, and the shown value is kept. For
        /// example, sends of 2, 3 and 4 leave [2,3,4]; a reply of 3 leaves [4] and keeps the value
        /// at 4. A reply of 7 is not in the list, so it is adopted as the new value.
        /// </summary>
        private void ProcessVolumeResponce(ref List<int> responseList, int newlevel, ref int oldLevel)
        {
            if(responseList.Contains(newlevel))
            {
                var index = responseList.IndexOf(newlevel);
                responseList.RemoveRange(0, index + 1);
            }
            else
            {
                oldLevel = newlevel;
            }
        }

    }



}
