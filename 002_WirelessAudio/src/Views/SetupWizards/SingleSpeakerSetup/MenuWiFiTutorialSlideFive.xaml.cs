using System.Windows.Controls;
using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// Page of dialog for making to pair the speaker connected to router with PC
    /// </summary>
    public partial class MenuWiFiTutorialSlideFive : Page, ISlideTitleInfo
    {
        /// <summary>
        /// Creates the instance of MenuWiFiTutorialSlideFive
        /// </summary>
        public MenuWiFiTutorialSlideFive()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets the index of selected circle in the progressbar
        /// </summary>
        public int IndexOfSelectedCircle
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// Gets the number of circles in the progressbar
        /// </summary>
        public int NumberOfCirclesInProgressbar
        {
            get
            {
                return 3;
            }
        }

        /// <summary>
        /// Gets a section title
        /// </summary>
        public string SectionTitle
        {
            get
            {
                return Title;
            }
        }

        /// <summary>
        /// Gets a flag indicating that secondary section title need to show
        /// </summary>
        public bool ShowSecondaryTitle
        {
            get
            {
                return true;
            }
        }
    }
}
