/*
 * Code-behind for a setup page that reports no selected circle (-1), zero progress circles and no
 * secondary title. It uses the page's Title from its XAML as the section title.
 */
using System.Windows.Controls;
using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    public partial class WiFiNewSpeaker : Page, ISlideTitleInfo
    {
        public WiFiNewSpeaker() 
        {
            this.InitializeComponent();
        }

        public int IndexOfSelectedCircle
        {
            get { return -1; }
        }

        public int NumberOfCirclesInProgressbar
        {
            get { return 0; }
        }

        public string SectionTitle 
        {
            get { return this.Title; } 
        }

        public bool ShowSecondaryTitle 
        {
            get { return false; } 
        }
    }
}
