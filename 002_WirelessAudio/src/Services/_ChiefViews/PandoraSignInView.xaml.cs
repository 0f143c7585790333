/*
 * Code-behind for a sign-in view: it builds its XAML content and sends hyperlink clicks to the
 * system's default handler instead of navigating inside the control.
 */
namespace WirelessAudio.Services._ChiefViews
{
  using System.Diagnostics;
  using System.Windows.Controls;
  using System.Windows.Navigation;

  /// <summary>
  /// Interaction logic for PandoraSignInView.xaml
  /// </summary>
  public partial class PandoraSignInView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PandoraSignInView" /> class.
    /// </summary>
    public PandoraSignInView()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Opens a browser
    /// window to navigate
    /// to the hyperlink clicked
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="RequestNavigateEventArgs" /> instance containing the event data.</param>
    private void onHyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
    {
      // Process.Start with a bare URI goes through the shell, which opens it in the default
      // browser.
      Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
      // Marking the event handled keeps the hyperlink from also attempting its own navigation.
      e.Handled = true;
    }
  }
}
