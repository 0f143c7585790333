/*
 * Code-behind for the fifth wizard slide. Through ISlideTitleInfo it asks the host for five
 * progress circles with index 4 selected, and it uses the page Title as the section title.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using WirelessAudio.Views.SetupWizards.Interfaces;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    /// <summary>
    /// Interaction logic for WiFiFifthSlide.xaml
    /// </summary>
    public partial class WiFiFifthSlide : Page, ISlideTitleInfo
    {
        public WiFiFifthSlide()
        {
            InitializeComponent();
        }

        public int IndexOfSelectedCircle => 4;
        public int NumberOfCirclesInProgressbar => 5;
        public string SectionTitle => Title;
        public bool ShowSecondaryTitle => false;
    }
}
