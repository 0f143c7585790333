using System.Windows.Controls;
using MVVM.ViewModel.Services;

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
