/*
 * Holds the now-playing state of the TuneIn player for one service and turns user actions into
 * requests on the speaker communicator. The constructor subscribes two response handlers under the
 * service name; status responses and calls to GetPlayerInfo parse speaker XML into bound
 * properties, while the play, favorite and preset commands enqueue requests through SendRequest.
 * Play updates PlayStatus before any reply and sets IsBusy, which the next status parse clears. An
 * ok save-preset reply flips IsFavorite and IsPreset and asks for the preset list again.
 */
namespace WirelessAudio.Views.UserControls.Player.TuneInPlayer {
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using System.Xml.Linq;
    using Controllers.Communicators;
    using Devices;
    using Helpers;
    using Models;
    using Models.Enums;
    using MVVM.Base;
    using PrimitivesMVVM;
    using Resources;
    using Services._Helpers;
    using ViewModels;

    public class TuneInPlayerViewModel : ViewModelBase, ICommonPlayer {

        /// <summary>
        /// Read once from the volume view model; replacing VolumeViewModel later does not change
        /// it.
        /// </summary>
        private readonly ISpeakerCommunicator _communicator;
        private IVolumeViewModel _volumeViewModel;
        private readonly string _serviceName;
        /// <summary>
        /// Starts as "station", so while playing TargetPlayStatus reports stop until StreamType
        /// changes.
        /// </summary>
        private string _stream = "station";
        /// <summary>
        /// Filled from mediaid by GetPlayerInfo and used by the favorite command's remove request;
        /// null until player info arrives.
        /// </summary>
        private string _mediaId;
        /// <summary>
        /// Filled from presetindex and used by the preset command's remove request; 0 until player
        /// info arrives.
        /// </summary>
        private int _presetValue;
        private bool _isGrouped;
    
        private bool _isBusy;
        private PlayStatuses _playStatus;
        private bool _isPlayListVisible;

        #region INCOMING MODEL FIELDS
        private string _thumbnail;
        private string _title;
        private string _artist;
        private bool _isPreset;
        private bool      _isFavorite;
        private int _trackPosition;
     
     
        #endregion

        #region COMMANDS
        private ICommand _playCommand;
        private ICommand _favoriteCommand;
        private ICommand _presetCommand;
        private ICommand _objectDropCommand;
        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// volumeViewModel must be non-null because its Communicator is read here. With serviceName
        /// "TuneIn" the handlers are registered under "TuneInPlaybackStatus" and
        /// "TuneInSavePreset".
        /// </summary>
        public TuneInPlayerViewModel(IVolumeViewModel volumeViewModel, string serviceName){
            _volumeViewModel = volumeViewModel;
            _serviceName = serviceName;
            _communicator = _volumeViewModel.Communicator;
            _communicator.Register(_serviceName + "PlaybackStatus", new STARelayCommand(PlaybackStatus));
            _communicator.Register(_serviceName + "SavePreset", new RelayCommand(OnSavePresetResponse));
        }

        /// <summary>
        /// Defaults are Normal priority with repeated requests not filtered.
        /// </summary>
        private void SendRequest(string request, ActionPriority priority = ActionPriority.Normal, bool filterSameRequests = false) {
            _communicator.RequestsQueueManager.EnqueueRequest(request, priority, filterSameRequests);
        }

        /// <summary>
        /// A result attribute of "ok" on the response element toggles IsFavorite and IsPreset
        /// together, then requests the preset list with arguments 0 and 100.
        /// </summary>
        private void OnSavePresetResponse(object parameter) {
            XElement root = parameter as XElement;
            var ok = XmlServiceHelper.GetElementAttrValue(root, "response", "result");
            if (ok == "ok") {
                IsFavorite = !IsFavorite;
                IsPreset = !IsPreset;
                SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryTuneIn.GetPresetList(0,100));
            }
            else {
                // Otherwise the errmessage text is shown in a toast with a single Ok action.
                var error = XmlServiceHelper.GetElementValue(root, "errmessage");
                PopUpFactory.CreateToastMessagePopUp(new PopUpModel(Common.Base_NOTICE, error), Models.Enums.EPopUpActions.Ok, null);

            }


        }
        #endregion

        #region PROPERTIES

        public IVolumeViewModel VolumeViewModel {
            get { return _volumeViewModel; }
            set {
                _volumeViewModel = value;
                OnPropertyChanged("VolumeViewModel");
            }
        }

        public bool IsGrouped {
            get { return _isGrouped; }
            set {
                _isGrouped = value;
                OnPropertyChanged("IsGrouped");
            }
        }

        public string ServiceName {
            get { return _serviceName; }
        }

        public bool IsBusy {
            get { return _isBusy; }
            set {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public PlayStatuses PlayStatus {
            get { return _playStatus; }
            set {
                _playStatus = value;
                OnPropertyChanged("PlayStatus");
                // TargetPlayStatus is derived from PlayStatus, so its change is raised here too
                // for the bound play button.
                OnPropertyChanged("TargetPlayStatus");
            }
        }

        public bool IsPlayListVisible
        {
            get { return _isPlayListVisible; }
            set
            {
                _isPlayListVisible = value;
                OnPropertyChanged("IsPlayListVisible");
                // Every set, even to the same value, calls ChangeQueueVisibility on the current
                // speaker; the "SpeakerLocator" resource must exist and its CurrentSpeaker must be
                // a BaseSpeakerViewModel.
                var locator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
                var currentSpeaker = locator.CurrentSpeaker as BaseSpeakerViewModel;
                currentSpeaker.ChangeQueueVisibility();
            }
        }

        public PlayStatuses TargetPlayStatus {
            // The state a press should lead to: playing a "station" gives stop, playing any other
            // stream gives pause, and any other status gives play.
            get { return PlayStatus == PlayStatuses.play ? PlayStatus == PlayStatuses.play && StreamType == "station" ? PlayStatuses.stop : PlayStatuses.pause : PlayStatuses.play; }
        }


        public string StreamType {
            get { return _stream; }
            set {
                _stream = value;
                if (_stream.Equals("station")) {
                    // Set through the field, so no IsPlayListVisible change is raised and
                    // ChangeQueueVisibility is not called.
                    _isPlayListVisible = false;
                }
                OnPropertyChanged("StreamType");
            }
        }

        //TuneIn
        public string Thumbnail {
            get { return _thumbnail; }
            set {
                _thumbnail = value;
                OnPropertyChanged("Thumbnail");
            }
        }

        public string Title {
            get { return _title; } 
            set {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public string Artist {
            get { return _artist; }
            set {
                _artist = value;
                OnPropertyChanged("Artist");
            }
        }

        public bool IsPreset {
            get { return _isPreset; }
            set {
                _isPreset = value;
                OnPropertyChanged("IsPreset");
            }
        }


        public bool IsFavorite {
            get { return _isFavorite; }
            set {
                _isFavorite = value;
                OnPropertyChanged("IsFavorite");
            }
        }

        public int TrackPosition {
            get { return _trackPosition; }
            set {
                _trackPosition = value;
                OnPropertyChanged("TrackPosition");
            }
        }

        #endregion

        #region COMMANDS

        public ICommand PlayCommand {
            // Created on first access and reused afterwards.
            get { return _playCommand ?? (_playCommand = new Command(PlayExecuteCommand)); }
        }

        /// <summary>
        /// play sends pause and pause or stop sends play, setting PlayStatus to match before the
        /// reply. Any other status sends nothing and leaves IsBusy true until the next status
        /// parse.
        /// </summary>
        private void PlayExecuteCommand(object parameter)
        {
            IsBusy = true;
            switch (_playStatus) {
                case PlayStatuses.play:
                    SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryTuneIn.SetPlaybackControl("pause"));
                    PlayStatus = PlayStatuses.pause;
                    break;
                case PlayStatuses.stop:
                case PlayStatuses.pause:
                    SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryTuneIn.SetPlaybackControl("play"));
                    PlayStatus = PlayStatuses.play;
                    break;
            }
        }

        public ICommand FavoriteCommand {
            get { return _favoriteCommand ?? (_favoriteCommand = new Command(ExecuteFavoriteCommand)); }
        }

        /// <summary>
        /// Not yet favorite sends a save request, otherwise a remove naming the stored mediaid;
        /// IsFavorite itself is only toggled by OnSavePresetResponse.
        /// </summary>
        private void ExecuteFavoriteCommand(object parameter)
        {
            if (IsFavorite == false) {
                SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryTuneIn.SetSavePreset());
            }
            else {
                SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryTuneIn.SetRemovePreset(_mediaId));
            }

        }

        public ICommand PresetCommand {
            get { return _presetCommand ?? (_presetCommand = new Command(ExecutePresetCommand)); }
        }

        private void ExecutePresetCommand(object parameter)
        {
            if (IsPreset == false) {
                SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryTuneIn.SetSavePreset());
            }
            else {
                // Removal here names the stored preset index, not the media id.
                SendRequest(Controllers.Communicators.UicCpm.RequestsFactoryTuneIn.SetRemovePreset(_presetValue
                    ));
            }
        }

        public ICommand ObjectDropCommand {
            get {
                return _objectDropCommand ?? (_objectDropCommand = new RelayCommand(delegate(object p) {
                    // TypeDescriptor finds an ItemSelectCommand property on any dropped item type;
                    // that command runs with the item itself as its parameter. Items without the
                    // property are ignored and IsBusy is left unchanged.
                    PropertyDescriptor property = TypeDescriptor.GetProperties(p)["ItemSelectCommand"];
                    if (property != null) {
                        IsBusy = true;
                        var command = property.GetValue(p) as ICommand;
                        command.Execute(p);
                    }
                }));
            }
        }

        #endregion

        #region ROUTING REQUESTED COMMANDS
        private void PlaybackStatus(object parameter) {
            XElement root = parameter as XElement;
            // Parameters that are not an XElement are ignored.
            if (root == null) return;
            GetPlayStatus(root);
        }
        #endregion

        #region UPDATE PROPERTIES
        /// <summary>
        /// Fills every displayed field from one player-info element, parsing the play status first
        /// and clearing IsBusy last.
        /// </summary>
        public void GetPlayerInfo(XElement root)
        {
            if (root == null) return;
            GetPlayStatus(root);
            Title = XmlServiceHelper.GetElementValue(root, "title");
            Artist = XmlServiceHelper.GetElementValue(root, "description");
            Thumbnail = XmlServiceHelper.GetElementValue(root, "thumbnail");
            _mediaId =XmlServiceHelper.GetElementValue(root, "mediaid");
            _presetValue =XmlServiceHelper.GetIntValue(root, "presetindex");
            IsFavorite = IsFavoriteConverter(XmlServiceHelper.GetElementValue(root, "allowfeedback"));
            // presetindex 0 or more counts as a preset: -1 gives false, 0 or 3 give true.
            IsPreset = XmlServiceHelper.GetIntValue(root, "presetindex") < 0 ? false : true;
            IsBusy = false;
        }

        private void GetPlayStatus(XElement root) {
            PlayStatuses status;
            var str = XmlServiceHelper.GetElementValue(root, "playstatus");
            // Enum.TryParse is case-sensitive here; a value matching no PlayStatuses name or
            // number falls back to play.
            if (Enum.TryParse(str, out status)) {
                PlayStatus = status;
            }
            else {
                PlayStatus = PlayStatuses.play;
            }
            IsBusy = false;
        }

        /// <summary>
        /// Returns true only when allowfeedback parses to 0; "0" gives true, "1" gives false.
        /// </summary>
        private bool IsFavoriteConverter(string value) {
            int val = ValueParser.StringToIntParser(value);

            if (val == 0) {
                return true;
            }
            return false;
        }
        #endregion

    }
}
