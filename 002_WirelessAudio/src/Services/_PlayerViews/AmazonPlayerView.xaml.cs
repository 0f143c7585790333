/*
 * Code-behind for the Amazon player bar: loads its markup; the Group and Surround labels pass
 * the current speaker to SpeakerListViewModel.
 */
using System.Windows.Controls;
using System.Windows.Input;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Services._PlayerViews
{
    /// <summary>
    /// Interaction logic for AmazonPlayerView.xaml
    /// </summary>
    public partial class AmazonPlayerView : UserControl
    {
        public AmazonPlayerView()
        {
            InitializeComponent();
        }

        private void SurroundCommand(object sender, MouseButtonEventArgs e)
        {
            SpeakerListViewModel vMmodel = SpeakerListViewModel.getInstance();
            vMmodel.ExecuteSetSurroundCommandCommand(vMmodel.CurrentSpeaker);
        }

        private void GroupCommand(object sender, MouseButtonEventArgs e)
        {
            SpeakerListViewModel vMmodel = SpeakerListViewModel.getInstance();
            vMmodel.ExecuteShowGroupViewCommand(vMmodel.CurrentSpeaker);
        }
    }
}
