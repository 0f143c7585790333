/*
 * Menu control whose code only loads the markup for its application menu.
 */
using System.Windows;
using System.Windows.Controls;

namespace WirelessAudio.Views.UserControls
{
    /// <summary>
    /// MAppMenuView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MAppMenuView : UserControl
    {
        public MAppMenuView()
        {
            InitializeComponent();
        }

        private AboutWindow.AboutWindow _aboutWindow;

        // The about window hides on its Close button, so the one instance is shown again; one closed from its title bar is made anew.
        private void OnAbout(object sender, RoutedEventArgs e)
        {
            if (_aboutWindow == null)
            {
                _aboutWindow = new AboutWindow.AboutWindow();
                _aboutWindow.Closed += (s, a) => _aboutWindow = null;
            }
            _aboutWindow.Show();
        }
    }
}
