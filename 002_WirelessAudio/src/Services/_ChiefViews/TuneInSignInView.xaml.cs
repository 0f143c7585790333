/*
 * Code-behind for a sign-in view that does nothing beyond building its XAML-defined content; it
 * has no fields or handlers.
 */
namespace WirelessAudio.Services._ChiefViews
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for TuneInSignInView.xaml
  /// </summary>
  public partial class TuneInSignInView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="TuneInSignInView" /> class.
    /// </summary>
    public TuneInSignInView()
    {
      this.InitializeComponent();
    }
  }
}
