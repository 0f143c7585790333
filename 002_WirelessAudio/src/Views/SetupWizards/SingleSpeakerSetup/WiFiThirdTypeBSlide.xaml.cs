/*
 * Code-behind for the Type B Wi-Fi page. Its markup names a password text block, a show-password
 * check box, an access-point name grid and a busy image, but this code does not touch them.
 * Through ISlideTitleInfo it reports no selected circle (-1), zero progress-bar circles, no
 * secondary title, and the page Title as the section title.
 */
namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    using System;
    using System.Windows.Controls;
    using WirelessAudio.Views.SetupWizards.Interfaces;

    public partial class WiFiThirdTypeBSlide : Page,ISlideTitleInfo
    {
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

        public WiFiThirdTypeBSlide()
        {
            // Generated from the markup; it creates the named elements, so they are null until
            // this has run.
            InitializeComponent();
        }
    }
}
