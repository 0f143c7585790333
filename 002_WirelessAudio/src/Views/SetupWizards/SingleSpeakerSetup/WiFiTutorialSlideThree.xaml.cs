/*
 * Code-behind for a tutorial page that loads its XAML and reports constant progress-bar data: the
 * circle at index 2 of three is selected, the page Title is the section title and the secondary
 * title is shown.
 */
using System.Windows;
using System.Windows.Controls;
using WirelessAudio.ExtensionMethods;
using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// Interaction logic for WiFiTutorialSlideThree.xaml
    /// </summary>
    public partial class WiFiTutorialSlideThree : Page, ISlideTitleInfo
    {
        public WiFiTutorialSlideThree()
        {
            InitializeComponent();
        }


        #region ISlideTitleInfo Members

        public int IndexOfSelectedCircle { get { return 2; } }

        public int NumberOfCirclesInProgressbar { get { return 3; } }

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
