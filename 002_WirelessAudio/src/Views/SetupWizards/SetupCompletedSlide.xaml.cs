/*
 * WPF page for the setup-completed slide. Through ISlideTitleInfo it reports a progress bar with
 * zero circles and a selected index of -1, shows the page's Title as the section title, and hides
 * the secondary title.
 */
using System.Windows;
using System.Windows.Controls;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards
{
    /// <summary>
    /// Interaction logic for SetupCompletedSlide.xaml
    /// </summary>
    public partial class SetupCompletedSlide : Page, ISlideTitleInfo
    {
        public SetupCompletedSlide()
        {
            InitializeComponent();
        }

        public int IndexOfSelectedCircle
        {
            get { return -1; }
        }

        public int NumberOfCirclesInProgressbar
        {
            get { return 0; }
        }

        /// <summary>
        /// Returns the Page's own Title property, so whatever title the page is given is what
        /// appears here.
        /// </summary>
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
