/*
 * Page for the automatic search step, holding a progress bar named pbStatus. It gives the wizard
 * header its page Title as the section title and asks for the secondary title to be shown.
 */
namespace WirelessAudio.Views.SetupWizards.Setup {
    using System.Windows.Controls;
    using Interfaces;

    /// <summary>
    /// Interaction logic for AutoSearchTypeASlide.xaml
    /// </summary>
    public partial class AutoSearchTypeASlide : Page, ISlideTitleInfo
    {
        public AutoSearchTypeASlide() {
            InitializeComponent();
        }

        #region ISlideProgressInfo Members

        /// <summary>
        /// SetupViewModel reads -1 and 0 from here, so it collapses the circle row and builds an
        /// empty list of circles.
        /// </summary>
        public int IndexOfSelectedCircle {
            get { return -1; }
        }

        public int NumberOfCirclesInProgressbar {
            get { return 0; }
        }

        #endregion

        #region ISlideTitleInfo Members

        public string SectionTitle {
            get { return Title; }
        }

        public bool ShowSecondaryTitle {
            get { return true; }
        }

        #endregion
    }
}
