/*
 * Code-behind for the page shown after Wi-Fi setup succeeds. It only builds the page from its XAML
 * and, through ISlideTitleInfo, tells the wizard's progress bar that this page selects no circle
 * (-1), draws zero circles, has no secondary title, and uses the page's own Title as its section
 * title.
 */
namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    using System.Windows.Controls;
    using WirelessAudio.Views.SetupWizards.Interfaces;


    public partial class WiFiSetupComplete : Page, ISlideTitleInfo
    {
        public WiFiSetupComplete()
        {
            // Generated from the markup; it builds the page's visual tree and has to run before
            // any named element of the page is used.
            InitializeComponent();
        }
        #region Public Properties

        /// <summary>
        /// Index of selected circle in wizard's progress bar
        /// </summary>
        public int IndexOfSelectedCircle { get { return -1; } }

        /// <summary>
        /// Number of circles that are drawn in wizard's progress bar
        /// </summary>
        public int NumberOfCirclesInProgressbar { get { return 0; } }

        /// <summary>
        /// Text that is shpown in progress bar section 
        /// corresponding to this slide.
        /// </summary>
        public string SectionTitle { get { return Title; } }

        /// <summary>
        /// Indicates whether progress bar section corresponding to this
        /// slide should be titled with <see cref="SectionTitle"/>
        /// </summary>
        public bool ShowSecondaryTitle { get { return false; } }

        #endregion Public Properties
    }
}
