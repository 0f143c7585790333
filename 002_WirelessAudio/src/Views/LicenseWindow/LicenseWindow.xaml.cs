using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;

namespace WirelessAudio.Views.LicenseWindow
{
    /// <summary>
    /// Interaction logic for LicenseWIndow.xaml.
    /// </summary>
    public partial class LicenseWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseWindow" /> class.
        /// </summary>
        public LicenseWindow()
        {
            InitializeComponent();
            
            this.Owner = Application.Current.MainWindow;
        }

        /// <summary>
        /// Click handler, that hide window and activate main window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close_Window(object sender, RoutedEventArgs e)
        {
            Hide();
            if (Application.Current.MainWindow.WindowState != WindowState.Minimized)
            {
                Application.Current.MainWindow.Activate();
            }
        }

        /// <summary>
        /// Move handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        // Launch default browser
        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            var hl = (Hyperlink) sender;
            var navigateUri = hl.NavigateUri.ToString();
            Process.Start(new ProcessStartInfo(navigateUri));
            e.Handled = true;
        }
    }
}
