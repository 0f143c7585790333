/*
 * Code-behind for a tutorial page that loads its XAML and reports constant progress-bar data: the
 * circle at index 3 of five is selected, the page Title is the section title and the secondary
 * title is shown.
 */
using System.Windows;
using System.Windows.Controls;
using WirelessAudio.ExtensionMethods;
using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// Interaction logic for WiFiTutorialSlideFour.xaml
    /// </summary>
    public partial class WiFiTutorialSlideFour : Page, ISlideTitleInfo
    {
        public WiFiTutorialSlideFour()
        {
            InitializeComponent();
        }


        #region ISlideTitleInfo Members

        public int IndexOfSelectedCircle { get { return 3; } }

        public int NumberOfCirclesInProgressbar { get { return 5; } }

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
