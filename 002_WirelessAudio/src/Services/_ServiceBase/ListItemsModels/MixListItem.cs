/*
 * Turns one mix element from a music-service list into a bindable item that holds its tags, a
 * playing flag and a like flag. Each instance registers a handler with the service under the
 * "MixLikeStatus" key. Toggling the like flag changes the value at once and sends a "SetLikeMix"
 * request with "1" or "0". The reply then overwrites the local flag, shows a confirmation popup
 * and notifies the view again. The displayed like state is therefore set early and then corrected
 * by whatever the service reports back.
 */
using System.Linq;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using System.Security.Cryptography;
using System.Windows.Input;
using System.Windows;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.Services._ServiceBase.ListItemsModels
{
    public class MixListItem : RadioListItem
    {
        IServiceBase                _service;
        string                      _tags;
        bool                        _isPlaying;
        bool                        _likeStatus;
        ICommand                    _playRadioCommand;
        ICommand                    _likeStatusCommand;


        //----------------------------> Constructors <----------------------------//
        public MixListItem(IServiceBase service, XElement item, ICommand itemSelectCommand, ICommand RightClickPlayCommand = null)
            :
            base(item, itemSelectCommand, RightClickPlayCommand, null)
        {
            _service   = service;
            // Every item built registers its own handler under the same key, so the service
            // receives one registration per listed mix.
            _service.RegisterCallBack("MixLikeStatus", new STARelayCommand(LikeStatusResponce));
            _playRadioCommand = RightClickPlayCommand;
            _tags      = XmlServiceHelper.GetElementValue(item, "tags");
        }

        //----------------------------> Properties <----------------------------//
        public string Tags
        {
            get
            {
                return _tags;
            }
            set
            {
                _tags = value;
                OnPropertyChanged("Tags");
            }
        }
        public bool IsPlaying
        {
            get
            {
                return _isPlaying;
            }
            set
            {
                _isPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }

        public  bool LikeStatus
        {
            get
            {
                return _likeStatus;
            }

            set
            {
                _likeStatus = value;
                _service.RegisterCallBack("MixLikeStatus", new STARelayCommand(LikeStatusResponce));
                // The request goes out and the change notification fires before any reply arrives,
                // so the value shown can change again when LikeStatusResponce runs.
                _service.SendRequest(CPMRequestFactory.Get("SetLikeMix", (_likeStatus)? "1" : "0"), ActionPriority.Normal, false);
                OnPropertyChanged("LikeStatus");
            }
        }

        public ICommand LikeStatusCommand
        {
            get
            {
                // The command is created on first access and then reused, so bindings always get
                // the same instance.
                return _likeStatusCommand ?? (_likeStatusCommand = new RelayCommand(ExecutreLikeStatusCommand));
            }

        }

        //----------------------------> Methods <----------------------------//
        private void ExecutreLikeStatusCommand(object obj)
        {
            // Does the same as the LikeStatus setter, using the backing field: flip, send, notify.
            // For example, false becomes true and "1" is sent.
            _likeStatus = !_likeStatus;
            _service.RegisterCallBack("MixLikeStatus", new STARelayCommand(LikeStatusResponce));
            _service.SendRequest(CPMRequestFactory.Get("SetLikeMix", (_likeStatus) ? "1" : "0"), ActionPriority.Normal, false);
            OnPropertyChanged("LikeStatus");
        }

        private void LikeStatusResponce(object e)
        {
            var data = e as XElement;
            // Payloads that are null or not an XElement are ignored, so the local flag keeps its
            // value.
            if (data == null)
            {
                return;
            }

            // Any value other than "1", including a missing element, is taken as not liked and
            // shows the "Removed" popup.
            _likeStatus = XmlServiceHelper.GetElementValue(data, "mixlikestatus") == "1";
            if (_likeStatus)
            {
                PopUpFactory.CreateMessagePopUp(new PopUpModel("SUCCESS", "Added to Liked.\n\n"), EPopUpActions.Ok, null);
            }
            else
            {
                PopUpFactory.CreateMessagePopUp(new PopUpModel("SUCCESS", "Removed from Liked.\n\n"), EPopUpActions.Ok, null);
            }
            OnPropertyChanged("LikeStatus");
        }
    }
}
