/*
 * Window whose only content is a Frame named MainFrame; the code-behind just loads that XAML.
 */
namespace WirelessAudio.Views.SetupWizards.Setup {
    using System.Windows;

    /// <summary>
    /// Interaction logic for SetupView.xaml
    /// </summary>
    public partial class SetupView : Window {
        public SetupView() {
            InitializeComponent();
        }
    }
}
