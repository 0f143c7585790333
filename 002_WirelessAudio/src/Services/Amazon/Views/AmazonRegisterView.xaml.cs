/*
 * Code-behind that loads the layout and opens any hyperlink's target through Process.Start, which
 * hands the address to the system's default handler.
 */
using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace WirelessAudio.Services.Amazon.Views {
  /// <summary>
  /// Логика взаимодействия для AmazonRegisterView.xaml
  /// </summary>
  public partial class AmazonRegisterView : UserControl {
    #region .ctor
    public AmazonRegisterView() {
      InitializeComponent();
    }
    #endregion

    private void OnAmazonHyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e) {
      // A link with no address is ignored rather than passed on.
      if (e.Uri != null) {
        Process.Start(e.Uri.ToString());
      }
    }
  }
}
