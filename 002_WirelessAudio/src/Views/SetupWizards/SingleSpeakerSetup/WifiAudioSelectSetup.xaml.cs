/*
 * Code-behind for the page where the user picks a setup method. It loads its XAML and exposes
 * fixed title values: no progress circles, the page Title as the section title, and no secondary
 * title.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// Interaction logic for WifiAudioSelectSetup.xaml
    /// </summary>
    public partial class WifiAudioSelectSetup : Page
    {
        public WifiAudioSelectSetup()
        {
            InitializeComponent();
            
        }

        public int IndexOfSelectedCircle => -1;
        public int NumberOfCirclesInProgressbar => 0;
        public string SectionTitle =>  Title;
        public bool ShowSecondaryTitle => false;

        /// <summary>
        /// Has no body, so a click routed here changes nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
