/*
 * Code-behind for the settings page: it creates its view model, publishes it through
 * DMSSettingsViewModel.Instance, and scrolls by the raw wheel delta.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WirelessAudio.DMS.ViewModels;

namespace WirelessAudio.DMS.View
{
    public partial class DMSSettingsPage
    {
        #region ctor
        public DMSSettingsPage()
        {           
            InitializeComponent();
            var context = new DMSSettingsViewModel();
            DataContext = context;
            DMSSettingsViewModel.Instance = context;
        }
        #endregion

        private void SharedFolders_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.NavigateToSharedFolder();
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scroll = (ScrollViewer)sender;
            // Subtracting Delta scrolls down for negative deltas; marking the event handled stops
            // the default scroll.
            scroll.ScrollToVerticalOffset(scroll.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
