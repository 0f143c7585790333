/*
 * Code-behind for the page shown while the PC joins the speaker's setup network. It builds its
 * XAML and exposes the same progress-bar values as the other pages: no selected circle, zero
 * circles, no secondary title, and the page Title as the section title. Unlike them it does not
 * declare ISlideTitleInfo, so code that looks for that interface will not find these members.
 */
namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    public partial class WiFiThirdSlide : System.Windows.Controls.Page
    {
        public WiFiThirdSlide()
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
