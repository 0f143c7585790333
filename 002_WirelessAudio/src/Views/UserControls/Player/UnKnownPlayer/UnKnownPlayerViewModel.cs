/*
 * Serves as the player view model for a service without a dedicated player: it stores the service
 * name passed to the constructor and exposes playback commands and properties, most of which do
 * nothing. GetPlayerInfo discards its XML, so the auto-properties hold only what other code
 * assigns. The rewind, forward, repeat, shuffle and clear-list commands all call
 * ExecuteForwardCommand, which only resets IsBusy. IsPlayListVisible and ObjectDropCommand also
 * act on other objects: the current speaker and a dropped item's own command.
 */
using System.ComponentModel;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.ViewModels;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Models.Enums;
using System.Windows;
using WirelessAudio.Models.SourceModels.MyPc;
using WirelessAudio.Devices;


namespace WirelessAudio.Views.UserControls.Player.UnKnownPlayer
{
    public class UnKnownPlayerViewModel : ViewModelBase, ICommonPlayer
    {

        private readonly string _serviceName;

        /// <summary>
        /// Setting IsBusy through its property also raises a change notification for it.
        /// </summary>
        public UnKnownPlayerViewModel(string serviceName)
        {
            _serviceName = serviceName;
            IsBusy = false;
        }

        /// <summary>
        /// Takes player data as XML but reads none of it, so calling it changes no property.
        /// </summary>
        public void GetPlayerInfo(XElement data)
        {

        }

        #region Data

        bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set { _isBusy = value; OnPropertyChanged("IsBusy"); }
        }

        ICommand _playCommand;
        /// <summary>
        /// Each command here is created on its first get and cached in its field, so every caller
        /// gets the same instance; this one does nothing, and its second delegate returns false for
        /// any argument.
        /// </summary>
        public ICommand PlayCommand
        {
            get
            {
                return _playCommand
                    ?? (_playCommand = new RelayCommand(
                        o =>
                        {
                            return;
                        },
                        o =>
                        {
                            return false;
                        }));
            }
        }

        ICommand _objectDropCommand;
        /// <summary>
        /// Looks up a property named ItemSelectCommand on the dropped object through
        /// TypeDescriptor. If it exists, that command runs with the dropped object as its
        /// parameter; objects without the property are ignored.
        /// </summary>
        public ICommand ObjectDropCommand
        {
            get
            {
                return _objectDropCommand
                    ?? (_objectDropCommand = new RelayCommand(
                        p =>
                        {

                            var pDes = TypeDescriptor.GetProperties(p)["ItemSelectCommand"];
                            if (pDes != null)
                            {
                                var command = pDes.GetValue(p) as ICommand;
                                command.Execute(p);
                            }

                            return;
                        }));
            }
        }

        ICommand _rewindCommand;
        public ICommand RewindCommand
        {
            get
            {
                return _rewindCommand
                    ?? (_rewindCommand = new RelayCommand(
                        param => this.ExecuteForwardCommand(param),
                        e =>
                        {
                            return false;
                        }));
            }
        }

        bool _isGrouped;
        public bool IsGrouped
        {
            get
            {
                return _isGrouped;
            }
            set { _isGrouped = value; OnPropertyChanged("IsGrouped"); }
        }

        bool _isPlayListVisible;
        /// <summary>
        /// Each set also fetches the SpeakerLocator application resource and, when its
        /// CurrentSpeaker is a BaseSpeakerViewModel, has that speaker change its queue visibility;
        /// FindResource throws if no resource with that key is registered.
        /// </summary>
        public bool IsPlayListVisible
        {
            get
            {
                return _isPlayListVisible;
            }
            set
            {
                _isPlayListVisible = value;
                OnPropertyChanged("IsPlayListVisible");
                var spLocator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
                var baseSpeaker = spLocator.CurrentSpeaker as BaseSpeakerViewModel;
                if (baseSpeaker != null)
                {
                    baseSpeaker.ChangeQueueVisibility();
                }
            }
        }

        ICommand _forwardCommand;
        public ICommand ForwardCommand
        {
            get
            {
                return _forwardCommand
                    ?? (_forwardCommand = new RelayCommand(
                        param => this.ExecuteForwardCommand(param),
                        e =>
                        {
                            return false;
                        }));
            }
        }

        /// <summary>
        /// Ignores its parameter and only sets IsBusy to false, which also notifies bindings.
        /// </summary>
        private void ExecuteForwardCommand(object parameter)
        {
           
            IsBusy = false;
        }

        ICommand _setRepeatModeCommand;
        public ICommand SetRepeatModeCommand
        {
            get
            {
                return _setRepeatModeCommand
                    ?? (_setRepeatModeCommand = new STARelayCommand(param => this.ExecuteForwardCommand(param)));
            }
        }

        public string ServiceName
        {
            get { return _serviceName; }
        }

        ICommand _clearWholeList;
        public ICommand ClearWholeListCommand
        {
            get
            {
                return _clearWholeList
                    ?? (_clearWholeList = new RelayCommand(
                        param => this.ExecuteForwardCommand(param),
                        e =>
                        {
                            return false;
                        }));
            }
        }

        private int _repeatMode;
        /// <summary>
        /// Has no setter, and nothing in this class assigns _repeatMode, so it reads the int
        /// default, 0.
        /// </summary>
        public int RepeatMode
        {
            get
            {
                return _repeatMode;
            }
        }

        ICommand _setShuffleModeCommand;
        public ICommand SetShuffleModeCommand
        {
            get
            {
                return _setShuffleModeCommand
                    ?? (_setShuffleModeCommand = new STARelayCommand(param => this.ExecuteForwardCommand(param)));
            }
        }

        /// <summary>
        /// These auto-properties raise no change notification, unlike IsBusy, IsGrouped and
        /// IsPlayListVisible.
        /// </summary>
        public PlayStatuses PlayStatus { get; set; } 
        public string Title { get; set; } 
        public string Artist { get; set; } 
        public int TrackPosition { get; set; } 
        public int TrackLength { get; set; } 
        public virtual string StreamType { get; set; }
        private string Thumbnail { get; set; }
        public IVolumeViewModel VolumeViewModel { get; set; } 
        public bool ShuffleMode { get; set; } 
        public Playlist Playlist { get; set; }
        public bool IsRoot { get; set; }

        /// <summary>
        /// Always reports play, whatever PlayStatus holds.
        /// </summary>
        public PlayStatuses TargetPlayStatus { get { return PlayStatuses.play; } }
        #endregion
    }
}
