/*
 * Code-behind for a single menu entry view; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services.Amazon.Views.Menu {
  /// <summary>
  /// Логика взаимодействия для AmazonMenuItemView.xaml
  /// </summary>
  public partial class AmazonMenuItemView : UserControl {
    #region .ctor
    public AmazonMenuItemView() {
      InitializeComponent();
    }
    #endregion
  }
}
