/*
 * Code-behind for the tutorial page shown after connecting to Wi-Fi. It loads its XAML and,
 * through ISlideTitleInfo, reports no progress circles, no secondary title, and the page Title as
 * the section title.
 */
using System.Threading.Tasks; using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WirelessAudio.Views.SetupWizards.Interfaces;


namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// Interaction logic for WiFiConnected_InitTutorial.xaml
    /// </summary>
    public partial class WiFiConnected_InitTutorial : Page, ISlideTitleInfo
    {
        public WiFiConnected_InitTutorial()
        {
            InitializeComponent();
        }
        public int IndexOfSelectedCircle => -1;
        public int NumberOfCirclesInProgressbar => 0;
        public string SectionTitle => Title;
        public bool ShowSecondaryTitle => false;
    }
}
