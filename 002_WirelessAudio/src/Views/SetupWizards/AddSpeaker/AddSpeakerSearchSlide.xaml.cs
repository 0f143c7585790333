/*
 * Page for the add-speaker search slide; the constructor only loads its markup, leaving behavior
 * to bindings.
 */
using System.Windows.Controls;

namespace WirelessAudio.Views.SetupWizards.AddSpeaker
{
    /// <summary>
    /// Interaction logic for AddSpeakerSearchSlide.xaml
    /// </summary>
    public partial class AddSpeakerSearchSlide : Page
    {
        public AddSpeakerSearchSlide()
        {
            this.InitializeComponent();
        }
    }
}
