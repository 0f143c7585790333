using System.Windows;
using System.Windows.Controls;
using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// Page of dialog to connect the end of cable LAN to speaker port, insert to the modem/router and connect speaker and PC to network
    /// </summary>
    public partial class MenuWiFiTutorialSlide : Page, ISlideTitleInfo
    {
        /// <summary>
        /// Creates the instance of MenuWiFiTutorialSlide
        /// </summary>
        public MenuWiFiTutorialSlide()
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
                return 0;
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
