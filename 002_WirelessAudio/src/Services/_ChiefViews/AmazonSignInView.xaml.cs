/*
 * Code-behind in the _ChiefViews namespace; its constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services._ChiefViews {
  /// <summary>
  /// Логика взаимодействия для AmazonSignInView.xaml
  /// </summary>
  public partial class AmazonSignInView : UserControl {
    #region .ctor
    public AmazonSignInView() {
      InitializeComponent();
    }
    #endregion
  }
}
