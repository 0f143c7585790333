/*
 * Volume control of the speaker set chosen in the speaker list. There is one in the main window;
 * the speaker list reaches it through getInstance and gives it the current group as DataContext,
 * so that its slider and mute toggle act on the group's volume.
 */
using System.Windows.Controls;

namespace WirelessAudio.Views.UserControls.VolumeControl
{
    public partial class VolumeControl : UserControl
    {
        private static VolumeControl _instance;

        public VolumeControl()
        {
            InitializeComponent();
            _instance = this;
        }

        public static VolumeControl getInstance()
        {
            return _instance;
        }
    }
}
