/*
 * Title bar control holding a title text block and a window-state panel; its code only loads the
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace WirelessAudio.Views.UserControls
{
    /// <summary>
    /// Interaction logic for MainWindowTitleBar.xaml
    /// </summary>
    public partial class MainWindowTitleBar : UserControl
    {
        public MainWindowTitleBar()
        {
            InitializeComponent();
        }
    }
}
