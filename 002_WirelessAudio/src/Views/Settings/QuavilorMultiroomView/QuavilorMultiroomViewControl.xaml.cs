/*
 * Hosts the multiroom settings view; the constructor only loads the control's XAML-defined layout.
 */
using System.Windows.Controls;

namespace WirelessAudio.Views.Settings.QuavilorMultiroomView {
    public partial class QuavilorMultiroomViewControl : UserControl {
        public QuavilorMultiroomViewControl() {
            InitializeComponent();
        }
    }
}
