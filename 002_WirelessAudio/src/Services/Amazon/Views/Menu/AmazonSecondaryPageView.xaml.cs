/*
 * Code-behind for a second-level menu page; the constructor does nothing beyond loading the XAML
 * layout.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services.Amazon.Views.Menu {
  /// <summary>
  /// Логика взаимодействия для AmazonSecondaryPageView.xaml
  /// </summary>
  public partial class AmazonSecondaryPageView : UserControl {
    #region .ctor
    public AmazonSecondaryPageView() {
      InitializeComponent();
    }
    #endregion
  }
}
