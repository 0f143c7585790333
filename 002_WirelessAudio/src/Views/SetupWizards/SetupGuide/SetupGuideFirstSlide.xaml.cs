/*
 * WPF page for the first setup-guide slide. Through ISlideTitleInfo it reports a three-circle
 * progress bar with index 0 selected, uses the Page's Title as the section title, and hides the
 * secondary title.
 */
using System.Windows;
using System.Windows.Controls;
using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.SetupGuide
{
    /// <summary>
    /// Interaction logic for SetupGuideFirstSlide.xaml
    /// </summary>
    public partial class SetupGuideFirstSlide : Page, ISlideTitleInfo
    {
        public SetupGuideFirstSlide()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The values here are fixed constants, so adding or reordering guide slides means updating
        /// this index and the circle count by hand.
        /// </summary>
        public int IndexOfSelectedCircle
        {
            get { return 0; }
        }

        public int NumberOfCirclesInProgressbar
        {
            get { return 3; }
        }

        public string SectionTitle
        {
            get { return Title; }
        }
        public bool ShowSecondaryTitle
        {
            get { return false; }
        }
    }
}
