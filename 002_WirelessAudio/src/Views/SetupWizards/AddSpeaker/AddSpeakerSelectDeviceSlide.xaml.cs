/*
 * Page for the add-speaker device selection slide; the constructor loads its markup and nothing
 * more.
 */
using System.Windows.Controls;

namespace WirelessAudio.Views.SetupWizards.AddSpeaker
{
    /// <summary>
    /// Interaction logic for AddSpeakerSelectDeviceSlide.xaml
    /// </summary>
    public partial class AddSpeakerSelectDeviceSlide : Page
    {
        public AddSpeakerSelectDeviceSlide()
        {
            this.InitializeComponent();
        }
    }
}
