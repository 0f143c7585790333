/*
 * WPF user control whose constructor only builds its XAML-defined visual tree and adds no further
 * behavior.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;

namespace WirelessAudio.Services._ChiefViews
{
    public partial class AnghamiSourceView : UserControl
    {
        public AnghamiSourceView()
        {
            this.InitializeComponent();
        }
    }
}
