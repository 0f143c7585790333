/*
 * Code-behind for the alarm source window; the constructor loads the XAML and sets the main window
 * as owner.
 */
using System.Windows;

namespace WirelessAudio.Views.Settings.AlarmView
{
    /// <summary>
    /// Interaction logic for AlarmSourceWindow.xaml
    /// </summary>
    public partial class AlarmSourceWindow : Window
    {
        public AlarmSourceWindow()
        {
            InitializeComponent();
            // An owned window stays above its owner and is minimized and closed along with it.
            Owner = Application.Current.MainWindow;
        }

        private void LockControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
