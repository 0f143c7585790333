/*
 * Loads the markup for a further user control of the software auto-update settings view, with no
 * code behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace WirelessAudio.Views.Settings.SoftwareAutoUpdateView
{
    /// <summary>
    /// Interaction logic for SoftwareAutoUpdateViewControlMid.xaml
    /// </summary>
    public partial class SoftwareAutoUpdateViewControlMid : UserControl
    {
        public SoftwareAutoUpdateViewControlMid()
        {
            InitializeComponent();
        }
    }
}
