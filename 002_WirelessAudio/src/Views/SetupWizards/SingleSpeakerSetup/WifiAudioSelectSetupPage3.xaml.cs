/*
 * Code-behind for a wizard page that loads its XAML and exposes fixed slide-title values: no
 * progress circles, no secondary title, and the page's own Title as the section title.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// Interaction logic for WifiAudioSelectSetupPage3.xaml
    /// </summary>
    public partial class WifiAudioSelectSetupPage3 : Page
    {
        public WifiAudioSelectSetupPage3()
        {
            InitializeComponent();
            
        }

        public int IndexOfSelectedCircle => -1;
        public int NumberOfCirclesInProgressbar => 0;
        public string SectionTitle =>  Title;
        public bool ShowSecondaryTitle => false;
    }
}
