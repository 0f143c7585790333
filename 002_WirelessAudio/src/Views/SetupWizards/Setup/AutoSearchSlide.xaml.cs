/*
 * Code-behind for a setup-wizard slide; it loads its XAML layout on construction and reports fixed
 * title data through ISlideTitleInfo.
 */
using System.Windows;
using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.Setup
{
    /// <summary>
    /// Interaction logic for AutoSearchSlide.xaml
    /// </summary>
    public partial class AutoSearchSlide : ISlideTitleInfo
    {
        public AutoSearchSlide()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns -1, which matches no position, since the progress bar reported below has zero
        /// circles.
        /// </summary>
        public int IndexOfSelectedCircle
        {
            get
            {
                return -1;
            }
        }

        public int NumberOfCirclesInProgressbar
        {
            get { return 0; }
        }

        /// <summary>
        /// Passes through the slide's own Title, so the section heading follows that value.
        /// </summary>
        public string SectionTitle
        {
            get
            {
                return Title;
            }
        }

        public bool ShowSecondaryTitle
        {
            get
            {
                return false;
            }
        }
    }
}
