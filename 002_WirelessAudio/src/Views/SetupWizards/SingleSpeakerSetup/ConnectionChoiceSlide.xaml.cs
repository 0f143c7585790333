using System.Windows.Controls;
using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// Page of dialog for choosing the way to connect the speaker
    /// </summary>
    public partial class ConnectionChoiceSlide : Page, ISlideTitleInfo
    {
        /// <summary>
        /// Creates the instance of ConnectionChoiceSlide
        /// </summary>
        public ConnectionChoiceSlide()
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
