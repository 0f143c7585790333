using System.Windows;
using WirelessAudio.Models;
using WirelessAudio.ViewModels;
using WirelessAudio.ViewModels.Settings.SleepTimerViewModel;
using WirelessAudio.Helpers;
using WirelessAudio.Resources;
using DMS.ViewModels;
using HcoTrackingNamespace;
using HcoTrackingNamespace.ViewModel;

namespace WirelessAudio.Views.Settings.SleepTimerView
{
    /// <summary>
    /// Interaction logic for SleepTimerWindow.xaml
    /// </summary>
    public partial class SleepTimerWindow
    {
        public SleepTimerWindow()
        {
            this.InitializeComponent();
            this.Owner = Application.Current.MainWindow;
        }
    }
}
