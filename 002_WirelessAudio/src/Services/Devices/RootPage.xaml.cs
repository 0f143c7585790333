/*
 * Code-behind for a user control that loads its XAML markup when constructed.
 */
namespace WirelessAudio.Services.Devices
{
    using System.Windows.Controls;

    public partial class RootPage : UserControl
    {
        public RootPage()
        {
            this.InitializeComponent();
        }
    }
}
