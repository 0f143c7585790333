/*
 * Wizard page for the add-speaker instructions slide; the constructor only loads its markup, and
 * its content comes from bindings.
 */
using System.Windows.Controls;

namespace WirelessAudio.Views.SetupWizards.AddSpeaker
{
    /// <summary>
    /// Interaction logic for AddSpeakerInstructionsSlide.xaml
    /// </summary>
    public partial class AddSpeakerInstructionsSlide : Page
    {
        public AddSpeakerInstructionsSlide()
        {
            this.InitializeComponent();
        }
    }
}
