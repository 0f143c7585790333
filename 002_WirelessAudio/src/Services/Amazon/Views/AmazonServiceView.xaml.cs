/*
 * Code-behind that only loads the view's XAML layout; it adds no behavior of its own.
 */
using System.Windows.Controls;
using WirelessAudio.Services._ChiefViewModels;

namespace WirelessAudio.Services.Amazon.Views {
  /// <summary>
  /// Логика взаимодействия для AmazonServiceView.xaml
  /// </summary>
  public partial class AmazonServiceView : UserControl {
    #region .ctor
    public AmazonServiceView() {
      InitializeComponent();
    }
    #endregion
  }
}
