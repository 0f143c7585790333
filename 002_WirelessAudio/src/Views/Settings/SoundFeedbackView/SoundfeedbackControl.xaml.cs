/*
 * Loads the sound feedback settings control and gives it a cancel handler that dismisses its host
 * window.
 */
using System.Windows;
using System.Windows.Controls;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.Helpers;
using WirelessAudio.Resources;
using WirelessAudio.ViewModels;


namespace WirelessAudio.Views.Settings.SoundFeedbackView
{
    /// <summary>
    /// Interaction logic for SoundfeedbackControl.xaml
    /// </summary>
    public partial class SoundfeedbackControl : UserControl
    {
        public SoundfeedbackControl()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Closes the whole window that contains this control, not just the control itself.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            window.Close();
        }
    }
}
