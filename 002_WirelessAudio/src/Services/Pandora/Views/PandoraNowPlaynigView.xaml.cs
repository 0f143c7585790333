/*
 * Code-behind for a now-playing control. Its constructor only loads the XAML layout through
 * InitializeComponent, so everything it shows comes from that markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Services.Pandora.Views
{
    /// <summary>
    /// Interaction logic for PandoraNowPlaynigView.xaml
    /// </summary>
    public partial class PandoraNowPlaynigView : UserControl
    {
        public PandoraNowPlaynigView()
        {
            this.InitializeComponent();

        }

    }
}
