/*
 * Loads the markup for another user control of the software auto-update settings view; nothing
 * else happens in code.
 */
using System.Windows;
using System.Windows.Controls;

namespace WirelessAudio.Views.Settings.SoftwareAutoUpdateView
{
    /// <summary>
    /// Interaction logic for SoftwareAutoUpdateViewControlNext.xaml
    /// </summary>
    public partial class SoftwareAutoUpdateViewControlNext : UserControl
    {
        public SoftwareAutoUpdateViewControlNext()
        {
            InitializeComponent();
        }
    }
}
