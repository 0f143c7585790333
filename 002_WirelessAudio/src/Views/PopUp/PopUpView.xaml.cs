/*
 * Builds the popup from a controller and throws on a null controller. The window takes the main
 * window as owner only if it is already loaded. It keeps the controller's model for the read-only
 * Data property, then sets a view model built from the controller and this window before loading
 * the markup.
 */
namespace WirelessAudio.Views.PopUp
{
    #region using directives

    using System;
    using Controllers.PopUp;
    using Models;
    using ViewModels;
    using System.Windows;

    #endregion

    public partial class PopUpView
    {
        #region Properties

        private IPopUpModel _data;

        public IPopUpModel Data
        {
            get
            {
                return _data;
            }
        }

        #endregion Properties

        #region Constructor

        public PopUpView(IPopUpController controller)
        {
            if (controller == null)
            {
                throw new ArgumentNullException("Controller");
            }
            if (Application.Current.MainWindow.IsLoaded)
            {
                // Without an owner, both ShowDialog overloads return without showing the window.
                Owner = Application.Current.MainWindow;
            }
            _data = controller.Data;
            DataContext = new PopUpViewModel(controller, this);
            InitializeComponent();
        }

        #endregion
    }
}
