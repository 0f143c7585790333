using System.Windows.Controls;

namespace WirelessAudio.Services._ChiefViews
{
    /// <summary>
    /// Interaction logic for PandoraSourceView.xaml
    /// </summary>
    public partial class PandoraSourceView : UserControl
    {
        public PandoraSourceView()
        {
            InitializeComponent();
        }
    }
}
