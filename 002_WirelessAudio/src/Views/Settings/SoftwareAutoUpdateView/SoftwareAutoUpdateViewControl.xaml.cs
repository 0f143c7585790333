/*
 * Code-behind for a settings user control that only loads its markup; all of its behavior comes
 * from the XAML and its bindings.
 */
using System.Windows;
using System.Windows.Controls;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Resources;
using WirelessAudio.Devices;


namespace WirelessAudio.Views.Settings.SoftwareAutoUpdateView
{
    /// <summary>
    /// Interaction logic for SoftwareAutoUpdateViewControl.xaml
    /// </summary>
    public partial class SoftwareAutoUpdateViewControl : UserControl
    {
        public SoftwareAutoUpdateViewControl()
        {
            InitializeComponent();
        }
    }
}
