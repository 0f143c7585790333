/*
 * Player view model for the Bugs service that adds a favourite toggle and an equalizer entry to
 * the shared player. The favourite state is read from the likestatus value in each player-info
 * reply. It is sent back to the speaker as an add-to-favourite or remove-from-favourite request,
 * either through the IsFavorite setter or through FavoriteCommand.
 */
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.ViewModels;
using MVVM.Base;
using System.Windows.Input;
using WirelessAudio.Services._ServiceBase.Player;
using WirelessAudio.Services._ServiceBase;
using System.Xml.Linq;
using System;
using WirelessAudio.Services._Helpers;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Services._PlayerViewModels
{
    public class BugsPlayerViewModel : BasePlayerViewModel
    {
        public BugsPlayerViewModel(IVolumeViewModel volumeViewModel, String serviceName) : base(volumeViewModel, serviceName)
        {
            _serviceIcon = "/Resources/Images/icon_source_deezer_01.png";
        }

        public override void GetPlayerInfo(XElement root)
        {
            base.GetPlayerInfo(root);

            // Only "1" means favourite, and any other value gives false. The field is set directly
            // so that a status the speaker reports is not sent back as a new request, which the
            // IsFavorite setter would do.
            _isFavorite = (XmlServiceHelper.GetElementValue(root, "likestatus")== "1") ? true : false;
            OnPropertyChanged("IsFavorite");
        }

        private bool _showMenu;
        public bool ShowMenu
        {
            get
            {
                return _showMenu;
            }
            set
            {
                _showMenu = value;
                OnPropertyChanged("ShowMenu");
            }
        }
        
        private bool _isFavorite;
        public bool IsFavorite
        {
            get
            {
                return _isFavorite;
            }
            set
            {
                _isFavorite = value;
                // Every set sends a request, including one coming from data binding, even when the
                // value did not change.
                SendRequest(CPMRequestFactory.Get(value ? "AddToFavoriteCurrentPlaying" : "RemoveFromFavoriteCurrentPlaying", "pause"), ActionPriority.Normal);
                OnPropertyChanged("IsFavorite");
            }
        }

        private ICommand _favoriteCommand;
        public ICommand FavoriteCommand
        {
            get
            {
                return _favoriteCommand ?? (_favoriteCommand = new Command(ExecuteFavoriteCommand));
            }
        }

        private void ExecuteFavoriteCommand(object parameter)
        {
            // Sends the same request as the setter; the field is flipped directly and the change
            // is raised afterwards.
            _isFavorite = !_isFavorite;
            SendRequest(CPMRequestFactory.Get(_isFavorite ? "AddToFavoriteCurrentPlaying" : "RemoveFromFavoriteCurrentPlaying", "pause"), ActionPriority.Normal);
            OnPropertyChanged("IsFavorite");
        }

        private ICommand _bugEqualizerCommand;
        public ICommand BugEqualizerCommand
        {
            get
            {
                return _bugEqualizerCommand ?? (_bugEqualizerCommand = new RelayCommand(arg=>
                {
                    // Closes the menu before sending the equalizer request.
                    ShowMenu = false;
                    SendRequest(CPMRequestFactory.AddEqualizer(), ActionPriority.Normal);
                }));
            }
        }
    }
}
