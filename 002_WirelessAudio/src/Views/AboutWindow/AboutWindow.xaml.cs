/*
 * About dialog owned by the main window that shows the running assembly's version and can be
 * dragged while the left mouse button is held.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace WirelessAudio.Views.AboutWindow
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            this.versionField.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        private void Close_Window(object sender, RoutedEventArgs e)
        {
            // Hiding rather than closing keeps this window object reusable; the main window is
            // re-activated only when it is not minimized.
            this.Hide();
            if (Application.Current.MainWindow.WindowState != WindowState.Minimized)
            {
                Application.Current.MainWindow.Activate();
            }
        }
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws in WPF unless the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();

        }
    }
}
