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

        // The about window hides on Close, so the one instance is shown again.
        private void OnAbout(object sender, RoutedEventArgs e)
        {
            (_aboutWindow ?? (_aboutWindow = new AboutWindow.AboutWindow())).Show();
        }
    }
}
