/*
 * Code-behind for a setup page that reports no selected circle (-1), a progress bar of zero
 * circles and no secondary title. It uses the page's Title from its XAML as the section title.
 */
using System.Windows.Controls;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup {
    /// <summary>
    /// Interaction logic for WiFiFourthSlide.xaml
    /// </summary>
    public partial class WiFiFourthSlide : Page, Interfaces.ISlideTitleInfo {
        public WiFiFourthSlide() {
            this.InitializeComponent();
        }

        public int IndexOfSelectedCircle {
            get { return -1; }
        }

        public int NumberOfCirclesInProgressbar {
            get { return 0; }
        }

        public string SectionTitle {
            get { return this.Title; }
        }

        public bool ShowSecondaryTitle {
            get { return false; }
        }
    }
}
