/*
 * Code-behind for a sign-in view that only builds its XAML content; it holds no fields, handlers
 * or other logic.
 */
namespace WirelessAudio.Services._ChiefViews
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for RhapsodySignInView.xaml
  /// </summary>
  public partial class RhapsodySignInView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="RhapsodySignInView"/> class.
    /// </summary>
    public RhapsodySignInView()
    {
      this.InitializeComponent();
    }
  }
}
