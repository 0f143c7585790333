/*
 * Code-behind for the page shown when Wi-Fi setup fails. It builds the page from its XAML and,
 * through ISlideTitleInfo, reports no selected circle (-1), zero progress-bar circles, no
 * secondary title, and the page Title as the section title.
 */
namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    using System.Windows.Controls;
    using WirelessAudio.Views.SetupWizards.Interfaces;

    public partial class WiFiSetupFailed : Page, ISlideTitleInfo
    {
        public WiFiSetupFailed()
        {
            // Generated from the markup; it must run first so the page's elements exist.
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
