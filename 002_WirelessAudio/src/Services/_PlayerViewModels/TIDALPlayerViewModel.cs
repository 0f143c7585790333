/*
 * A Rhapsody-based player view model that sets its own icon and adds a menu flag, a favorite flag
 * and a track-radio command. Favorite changes queue an add or remove request for the current item,
 * from either the setter or the command. The command flips the backing field directly so each
 * toggle queues one request. The track-radio command queues a create-new-station request.
 */
using System.Windows.Input;
using MVVM.Base;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.ViewModels;
// ReSharper disable once CheckNamespace
namespace WirelessAudio.Services._PlayerViewModels
{
    internal class TIDALPlayerViewModel : RhapsodyPlayerViewModel
    {
        #region Fileds

        private bool _showMenu;
        private bool _isFavorite;
        private ICommand _favoriteCommand;
        private ICommand trackRadioCommand;

        #endregion

        #region Construcotor

        public TIDALPlayerViewModel(IVolumeViewModel volumeViewModel, string serviceName)
            : base(volumeViewModel, serviceName)
        {
            _serviceIcon = "/Resources/Images/icon_s_service_tidal.png";
        }

        #endregion

        #region Properties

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

                // Queues a request on every assignment, whether or not the value changed.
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
        private void ExecuteFavoriteCommand(object parameter)
        {
            // Bypasses the setter so the add or remove request is queued exactly once per toggle.
            _isFavorite = !_isFavorite;

            SendRequest(CPMRequestFactory.Get(_isFavorite
                                                  ? "AddToFavoriteCurrentPlaying"
                                                  : "RemoveFromFavoriteCurrentPlaying", "pause"));
            OnPropertyChanged("IsFavorite");
        }

        public ICommand TrackRadioCommand
        {
            get { return trackRadioCommand ?? (trackRadioCommand = new Command(ExecuteTrackCommand)); }
        }

        private void ExecuteTrackCommand(object parameter)
        {
            // Sends no parameter. The station request is built entirely by the factory.
            SendRequest(RequestsFactoryPandora.SetCreateNewStation());
        }
        #endregion
    }
}
