/*
 * Code-behind for the top menu view; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services.Amazon.Views.Menu {
  /// <summary>
  /// Логика взаимодействия для AmazonTopMenuView.xaml
  /// </summary>
  public partial class AmazonTopMenuView : UserControl {
    #region .ctor
    public AmazonTopMenuView() {
      InitializeComponent();
    }
    #endregion
  }
}
