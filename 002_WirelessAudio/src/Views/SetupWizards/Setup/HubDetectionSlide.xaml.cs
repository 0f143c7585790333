/*
 * Page for the hub detection step, with a guide button and a next button. It gives the wizard
 * header its page Title as the section title, with no secondary title and no progress circles.
 */
namespace WirelessAudio.Views.SetupWizards.Setup {
    using System.Windows.Controls;
    using Interfaces;

    public partial class HubDetectionSlide : Page, ISlideTitleInfo {
        public HubDetectionSlide() {
            InitializeComponent();
        }

        #region ISlideProgressInfo Members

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
            get { return false; }
        }

        #endregion
    }
}
