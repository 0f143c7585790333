/*
 * A player view model on the shared base that adds a menu-visibility flag and a favorite flag, and
 * sets the service icon. Favorite changes queue an add or remove request for the current item. The
 * setter and the command each send the request, but the command writes the backing field directly,
 * so one toggle sends exactly one request.
 */
using System.Windows.Input;
using MVVM.Base;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.Player;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Services._PlayerViewModels
{
    internal class SiriusPlayerViewModel : BasePlayerViewModel
    {
        private bool _showMenu;
        private bool _isFavorite;
        private ICommand _favoriteCommand;

        public SiriusPlayerViewModel(IVolumeViewModel volumeViewModel, string serviceName)
            : base(volumeViewModel, serviceName)
        {
            _serviceIcon = "/Resources/Images/icon_s_service_sirius.png";
        }


        public bool ShowMenu
        {
            get { return _showMenu; }
            set
            {
                _showMenu = value;
                OnPropertyChanged("ShowMenu");
            }
        }

        public bool IsFavorite
        {
            get { return _isFavorite; }
            set
            {
                _isFavorite = value;

                // Every assignment sends a request, even when the value is unchanged. Setting the
                // flag to mirror device state would therefore also queue a request.
                SendRequest(CPMRequestFactory.Get(value
                                                      ? "AddToFavoriteCurrentPlaying"
                                                      : "RemoveFromFavoriteCurrentPlaying", "pause"));
                OnPropertyChanged("IsFavorite");
            }
        }
        
        public ICommand FavoriteCommand
        {
            get { return _favoriteCommand ?? (_favoriteCommand = new Command(ExecuteFavoriteCommand)); }
        }
        /// <summary>
        /// Flips the field directly instead of using the IsFavorite setter, so the request is
        /// queued once, then notifies the binding.
        /// </summary>
        private void ExecuteFavoriteCommand(object parameter)
        {
            _isFavorite = !_isFavorite;

            SendRequest(CPMRequestFactory.Get(_isFavorite
                                                  ? "AddToFavoriteCurrentPlaying"
                                                  : "RemoveFromFavoriteCurrentPlaying", "pause"));
            OnPropertyChanged("IsFavorite");
        }
    }
}
