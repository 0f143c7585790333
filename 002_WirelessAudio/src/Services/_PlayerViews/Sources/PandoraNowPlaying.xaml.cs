/*
 * Code-behind for a now-playing control that only loads its markup.
 */
#region Using Directives

using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Media.Animation;
using WirelessAudio.ViewModels;
#endregion

namespace WirelessAudio.Services._PlayerViews.Sources
{
    /// <summary>
    /// Interaction logic for PandoraNowPlaying.xaml
    /// </summary>
    public partial class PandoraNowPlaying : UserControl
    {
        public PandoraNowPlaying()
        {
            // Builds the visual tree defined in the markup, so named elements exist from here on.
            InitializeComponent();
        }
    }
}
