/*
 * Code-behind for a player view; it only builds the XAML-defined layout and adds no logic of its
 * own.
 */
namespace WirelessAudio.Services._PlayerViews
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for RhapsodyPlayerView.xaml
  /// </summary>
  public partial class RhapsodyPlayerView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="RhapsodyPlayerView"/> class.
    /// </summary>
    public RhapsodyPlayerView()
    {
      this.InitializeComponent();
    }
  }
}
