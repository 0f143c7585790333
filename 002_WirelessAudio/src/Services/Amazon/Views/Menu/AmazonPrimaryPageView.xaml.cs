/*
 * Code-behind for a menu page view; the constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services.Amazon.Views.Menu {
  /// <summary>
  /// Логика взаимодействия для AmazonPrimaryPageView.xaml
  /// </summary>
  public partial class AmazonPrimaryPageView : UserControl {

    public AmazonPrimaryPageView() {
      InitializeComponent();
    }
  }
}
