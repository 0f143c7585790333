/*
 * Code-behind for a setup page that reports no selected circle (-1), zero progress circles and no
 * secondary title. It takes its section title from the page's Title set in XAML, the same way the
 * other wizard pages do.
 */
namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// Interaction logic for WiFiFourthTypeBSlide.xaml
    /// </summary>
    public partial class WiFiFourthTypeBSlide : System.Windows.Controls.Page, Interfaces.ISlideTitleInfo
    {
        public WiFiFourthTypeBSlide()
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
            get { return Title; }
        }

        public bool ShowSecondaryTitle
        {
            get { return false; }
        }
    }
}
