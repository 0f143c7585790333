/*
 * Code-behind for a setup page that marks circle index 0 of a five-circle progress bar and shows
 * the secondary title. It uses the page's Title from its XAML as the section title.
 */
namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// Interaction logic for WiFiFirstSlide.xaml
    /// </summary>
    public partial class WiFiFirstSlide : System.Windows.Controls.Page, Interfaces.ISlideTitleInfo
    {
        public WiFiFirstSlide()
        {
            this.InitializeComponent();
        }

        public int IndexOfSelectedCircle
        {
            get { return 0; }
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
