using System.Windows;
using System.Windows.Controls;
using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// Summary description for Not_ConnectedWiFiSlide.xaml
    /// </summary>
    public partial class Not_ConnectedWiFiSlide : Page, ISlideTitleInfo
    {
        /// <summary>
        /// Creates the instance of the Not_ConnectedWiFiSlide
        /// </summary>
        public Not_ConnectedWiFiSlide()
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
                return -1;
            }
        }

        /// <summary>
        /// Gets the number of circles in the progressbar
        /// </summary>
        public int NumberOfCirclesInProgressbar
        {
            get
            {
                return 0;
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
                return false;
            }
        }
    }
}
