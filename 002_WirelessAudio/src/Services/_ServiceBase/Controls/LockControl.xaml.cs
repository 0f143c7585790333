using System.Windows.Controls;

namespace WirelessAudio.Services._ServiceBase.Controls
{
    /// <summary>
    /// Interaction logic for LockControl.xaml
    /// </summary>
    public partial class LockControl : UserControl
    {
        public LockControl()
        {
            InitializeComponent();
        }
    }
}
