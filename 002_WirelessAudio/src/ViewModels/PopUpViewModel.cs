/*
 * Backs a popup window by exposing the controller's data and popup type for binding and turning
 * each button press into a controller action. The window closes only for actions whose flag is set
 * in the controller's close flags. The controller and window are fixed in the constructor, and
 * CloseCommand closes the window without notifying the controller.
 */
using System.Windows.Input;
using WirelessAudio.Controllers.PopUp;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.Views.PopUp;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.ViewModels
{
    public class PopUpViewModel : ViewModelBase
    {
        #region Private Members

        private IPopUpController _controller;

        /// <summary>
        /// Read once in the constructor, so later changes to the controller's CloseFlags do not
        /// affect this popup.
        /// </summary>
        private EPopUpActions _closeFlags;
        private EPopUpType _popUpType;

        private PopUpView _popUpWindow;

        #endregion Private Members

        #region Commands Members

        private ICommand _closeCommand;
        private ICommand _okCommand;
        private ICommand _cancelCommand;
        private ICommand _saveCommand;
        private ICommand _yesCommand;
        private ICommand _noCommand;

        #endregion Commands Members

        #region Props

        public IPopUpModel Data { get; private set; }

        public EPopUpType PopUpType
        {
            get { return _popUpType; }
            private set
            {
                _popUpType = value;
                OnPropertyChanged("PopUpType");
            }
        }

        #endregion

        #region Commands Props

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new RelayCommand(OnCloseClick)); }
        }

        public ICommand OkCommand
        {
            get { return _okCommand ?? (_okCommand = new RelayCommand(OnOkClick)); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(OnCancelClick)); }
        }

        public ICommand SaveCommand
        {
            get { return _saveCommand ?? (_saveCommand = new RelayCommand(OnSaveClick)); }
        }

        public ICommand YesCommand
        {
            get { return _yesCommand ?? (_yesCommand = new RelayCommand(OnYesClick)); }
        }

        public ICommand NoCommand
        {
            get { return _noCommand ?? (_noCommand = new RelayCommand(OnNoClick)); }
        }

        #endregion

        #region Commands Click Handlers

        private void OnCloseClick(object arg = null)
        {
            _popUpWindow.Close();
        }
        /// <summary>
        /// Each click handler follows the same order: the controller action runs first, then the
        /// window closes if that action's flag is set. With flags Yes | No, Yes runs YesAction and
        /// closes, while Ok runs OkAction and leaves the window open.
        /// </summary>
        private void OnOkClick(object arg)
        {
            _controller.OkAction();
            if (_closeFlags.HasFlag(EPopUpActions.Ok))
                OnCloseClick();
        }
        private void OnCancelClick(object arg)
        {
            _controller.CancelAction();
            if (_closeFlags.HasFlag(EPopUpActions.Cancel))
                OnCloseClick();
        }
        private void OnSaveClick(object arg)
        {
            _controller.SaveAction();
            if (_closeFlags.HasFlag(EPopUpActions.Save))
                OnCloseClick();
        }
        private void OnYesClick(object arg)
        {
            _controller.YesAction();
            if (_closeFlags.HasFlag(EPopUpActions.Yes))
                OnCloseClick();
        }
        private void OnNoClick(object arg)
        {
            _controller.NoAction();
            if (_closeFlags.HasFlag(EPopUpActions.No))
                OnCloseClick();
        }
        #endregion

        #region C-Tor

        /// <summary>
        /// Takes Data, PopUpType and CloseFlags from the controller here, and the PopUpType setter
        /// raises its change notification during construction. Neither argument is checked, so a
        /// null controller throws on its first member access.
        /// </summary>
        public PopUpViewModel(IPopUpController controller, PopUpView popUpWindow)
        {
            Data = controller.Data;
            PopUpType = controller.PopUpType;

            _controller = controller;
            _popUpWindow = popUpWindow;

            _closeFlags = controller.CloseFlags;
        }
        #endregion
    }
}
