/*
 * Settings window shell bound to the MainViewModel singleton. It registers itself as
 * MainViewModel.MainWindow, starts on the settings page, and turns a close request into a hide.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using WirelessAudio.DMS.View.Windows;
using WirelessAudio.DMS.ViewModels;
using WirelessAudio.Helpers;
using WirelessAudio.Resources;
using WirelessAudio.Logging;
using WirelessAudio.DMS.Resources;

namespace WirelessAudio.DMS.View
{
    public partial class MainWindow
    {
        #region ctor
        public MainWindow()
        {
            // The data context and page are set before InitializeComponent, so the bindings find
            // them when the XAML loads.
            DataContext = MainViewModel.Instance;
            MainViewModel.Instance.NavigateToSettings();
            MainViewModel.Instance.MainWindow = this;
            Closing += OnClosingHandler;
            InitializeComponent();
            
        } 
        #endregion

        /// <summary>
        /// Cancelling keeps the window object alive for later Show calls; Show on a closed window
        /// throws, which would break MainViewModel's reference. The main window's overlay goes with it.
        /// </summary>
        private void OnClosingHandler(object sender, CancelEventArgs e)
        {
            Hide();
            PopUpFactory.TransparentWindowClose();
            e.Cancel = true;
        }

        #region Event Handlers
        private void Title_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void ShowAboutDialog(object sender, RoutedEventArgs e)
        {
            new MessageBoxWindow(DMSResource.About_Dialog, DMSResource.SingleInstanceApplicationTitle).Show();
        }
        #endregion
    }
}
