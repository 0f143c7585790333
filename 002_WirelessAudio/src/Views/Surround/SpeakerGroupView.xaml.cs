using System.Windows;

namespace WirelessAudio.Views.Surround
{
    /// <summary>
    /// Window in which the speakers to group with the current one are ticked (DataContext: SpeakersGroupingViewModel).
    /// </summary>
    public partial class SpeakerGroupView : Window
    {
        public SpeakerGroupView()
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
        }
    }
}
