/*
 * Code-behind for a player control that exposes MaxVolumeLevel, an int dependency property
 * defaulting to 30, so XAML can bind or style the volume ceiling.
 */
namespace WirelessAudio.Views.UserControls.Player {
    using System.Windows;
    using System.Windows.Controls;


    public partial class PlayerView : UserControl{
        public static readonly DependencyProperty MaxVolumeLevelProperty = DependencyProperty.Register(
            "MaxVolumeLevel", typeof(int), typeof(PlayerView), new PropertyMetadata(30));

        public PlayerView() {
            InitializeComponent();
        }

        /// <summary>
        /// Bindings bypass this wrapper, so it should only call GetValue and SetValue.
        /// </summary>
        public int MaxVolumeLevel {
            get { return (int)GetValue(MaxVolumeLevelProperty); }
            set { SetValue(MaxVolumeLevelProperty, value); }
        }    
    }
}
