/*
 * Extends the base player view model with a favorite flag and an equalizer action. Status comes in
 * through GetPlayerInfo, where the base class parses the shared fields before the like status is
 * read. User actions go out through IsFavorite, FavoriteCommand and DeezerEqualizerCommand, and
 * each of them sends one request through SendRequest at normal priority.
 */
namespace WirelessAudio.Services._PlayerViewModels
{
    using MVVM.Base;
    using WirelessAudio.Controllers.Communicators;
    using WirelessAudio.Models.Enums;
    using WirelessAudio.Services._Helpers;
    using WirelessAudio.Services._ServiceBase;
    using WirelessAudio.Services._ServiceBase.Player;
    using Resources = WirelessAudio.Resources.Common;
    using System.Windows.Input;
    using WirelessAudio.PrimitivesMVVM;
    using WirelessAudio.ViewModels;

    /// <summary>
    /// The Deezer player view model class.
    /// </summary>
    public class DeezerPlayerViewModel : BasePlayerViewModel
    {
        #region Private Fields
        private bool _showMenu;
        private bool _isFavorite;
        private ICommand _favoriteCommand;
        private ICommand _deezerEqualizerCommand;
        #endregion

        public DeezerPlayerViewModel(IVolumeViewModel volumeViewModel, string serviceName)
            : base(volumeViewModel, serviceName)
        {
            _serviceIcon = "/Resources/Images/icon_source_deezer_01.png";
        }

        public override void GetPlayerInfo(System.Xml.Linq.XElement root)
        {
            base.GetPlayerInfo(root);

            // Writes the field instead of IsFavorite, because the setter would send an add or
            // remove request back to the speaker. Only the exact text "1" counts as favorite, so
            // "0" or any other text gives false.
            _isFavorite = XmlServiceHelper.GetElementValue(root, "likestatus") == "1";
            OnPropertyChanged("LikeStatus");
            OnPropertyChanged("IsFavorite");
        }

        #region Public Properties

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

        public bool IsFavorite
        {
            get
            {
                return _isFavorite;
            }
            set
            {
                _isFavorite = value;
                // The new value picks the request: true sends "AddToFavoriteCurrentPlaying" and
                // false sends "RemoveFromFavoriteCurrentPlaying".
                SendRequest(CPMRequestFactory.Get(value ? "AddToFavoriteCurrentPlaying" : "RemoveFromFavoriteCurrentPlaying", "pause"), ActionPriority.Normal);
                OnPropertyChanged("IsFavorite");
            }
        }

        public ICommand FavoriteCommand
        {
            get
            {
                // Created on the first read and reused after that.
                return _favoriteCommand ?? (_favoriteCommand = new Command(ExecuteFavoriteCommand));
            }
        }

        public ICommand DeezerEqualizerCommand
        {
            get
            {
                return this._deezerEqualizerCommand ?? (this._deezerEqualizerCommand = new RelayCommand(e =>
                {
                    // Closes the menu before the equalizer request goes out.
                    ShowMenu = false;
                    SendRequest(CPMRequestFactory.AddEqualizer(), ActionPriority.Normal);
                }));
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Flips the stored flag and sends the matching request, the same path the IsFavorite
        /// setter takes. For example, a current false becomes true and sends
        /// "AddToFavoriteCurrentPlaying".
        /// </summary>
        private void ExecuteFavoriteCommand(object parameter)
        {
            _isFavorite = !_isFavorite;
            SendRequest(CPMRequestFactory.Get(_isFavorite ? "AddToFavoriteCurrentPlaying" : "RemoveFromFavoriteCurrentPlaying", "pause"), ActionPriority.Normal);
            OnPropertyChanged("IsFavorite");
        }
        #endregion
    }
}
