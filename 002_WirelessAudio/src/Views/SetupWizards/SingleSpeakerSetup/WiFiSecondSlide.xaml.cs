/*
 * Code-behind for a setup page that marks circle index 1, the second of five, in the progress bar
 * and shows the secondary title. It uses the page's Title from its XAML as the section title.
 */
using System.Windows.Controls;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// Interaction logic for WiFiSecondSlide.xaml
    /// </summary>
    public partial class WiFiSecondSlide : Page, Interfaces.ISlideTitleInfo
    {
        public WiFiSecondSlide()
        {
            this.InitializeComponent();
        }

        public int IndexOfSelectedCircle
        {
            get { return 1; }
        }

        public int NumberOfCirclesInProgressbar
        {
            get { return 5; }
        }

        public string SectionTitle
        {
            get { return this.Title; }
        }

        public bool ShowSecondaryTitle
        {
            get { return true; }
        }
    }
}
