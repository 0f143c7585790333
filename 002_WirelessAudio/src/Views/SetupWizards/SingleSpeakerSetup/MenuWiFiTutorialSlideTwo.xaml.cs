using System.Windows;
using System.Windows.Controls;
using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// Page of dialog to set up system name of speaker
    /// </summary>
    public partial class MenuWiFiTutorialSlideTwo : Page, ISlideTitleInfo
    {
        /// <summary>
        /// Creates the instance of MenuWiFiTutorialSlideTwo
        /// </summary>
        public MenuWiFiTutorialSlideTwo()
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
                return 1;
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
