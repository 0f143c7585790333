/*
 * Code-behind for the initial Wi-Fi setup page. It implements ISlideTitleInfo so the wizard host
 * can read its title data: zero progress circles with index -1, the page Title as the section
 * title, and no secondary title.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// Interaction logic for WiFiAudioInitialSetup.xaml
    /// </summary>
    public partial class WiFiAudioInitialSetup : Page, ISlideTitleInfo
    {
        public WiFiAudioInitialSetup()
        {
            InitializeComponent();
        }

        public int IndexOfSelectedCircle => -1;
        public int NumberOfCirclesInProgressbar => 0;
        public string SectionTitle => Title;
        public bool ShowSecondaryTitle => false;
    }
}
