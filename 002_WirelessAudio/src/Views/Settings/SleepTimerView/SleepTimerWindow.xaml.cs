/*
 * Creates the sleep timer window from its markup and makes the application's main window its
 * owner, so the window stays above it.
 */
using System.Windows;
using WirelessAudio.Models;
using WirelessAudio.ViewModels;
using WirelessAudio.Helpers;
using WirelessAudio.Resources;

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
