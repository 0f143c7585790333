/*
 * Code-behind for the wired-instructions page that loads its XAML and reports progress-bar data
 * with zero circles, the page Title as section title and the secondary title shown.
 */
using WirelessAudio.ExtensionMethods;
using WirelessAudio.Views.SetupWizards.Interfaces;
using WirelessAudio.Resources;
using System.Windows;
using System.Windows.Controls;
using WirelessAudio.DMS;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// Interaction logic for WiredInstrucrionsSlide.xaml
    /// </summary>
    public partial class WiredInstructionsSlide : Page, ISlideTitleInfo
    {
        public WiredInstructionsSlide()
        {
            InitializeComponent();
        }

      
        #region ISlideTitleInfo Members

        /// <summary>
        /// With zero circles there is no valid index, and -1 stays outside any range that starts at
        /// 0.
        /// </summary>
        public int IndexOfSelectedCircle { get { return -1; } }

        public int NumberOfCirclesInProgressbar { get { return 0; } }

        /// <summary>
        /// Returns the Page.Title property, whatever the markup or code has assigned to it.
        /// </summary>
        public string SectionTitle { get { return Title; } }

        public bool ShowSecondaryTitle
        {
            get { return true; }
        }

        #endregion
    }
}
