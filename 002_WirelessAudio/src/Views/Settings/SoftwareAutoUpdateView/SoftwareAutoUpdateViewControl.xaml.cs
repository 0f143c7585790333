using System.Windows;
using System.Windows.Controls;
using DMS.Models.AutoUpdate.Response;
using DMS.Models.Enums;
using DMS.ViewModels;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Resources;
using Prm.MVSM.Utility;
using WirelessAudio.Devices;
using WirelessAudio.Logger;

using DMS.Models;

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
