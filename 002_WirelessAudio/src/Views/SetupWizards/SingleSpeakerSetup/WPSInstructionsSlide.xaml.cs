/*
 * Code-behind for a single-speaker WPS instruction page that reports its own progress-bar and
 * title values to the wizard through ISlideTitleInfo.
 */
using System.Windows;
using System.Windows.Controls;
using WirelessAudio.Views.SetupWizards.Interfaces;


namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// Interaction logic for WPSInstructionsSlide.xaml
    /// </summary>
    public partial class WPSInstructionsSlide : Page, ISlideTitleInfo
    {
        #region Public Constructors

        public WPSInstructionsSlide()
        {
            InitializeComponent();
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// These values are constant: the bar has 5 circles with selected index -1, and the section
        /// title is the page's XAML Title.
        /// </summary>
        public int IndexOfSelectedCircle
        {
            get { return -1; }
        }

        public int NumberOfCirclesInProgressbar
        {
            get { return 5; }
        }

        public string SectionTitle
        {
            get { return Title; }
        }

        public bool ShowSecondaryTitle
        {
            get { return true; }
        }

        #endregion Public Properties
    }
}
