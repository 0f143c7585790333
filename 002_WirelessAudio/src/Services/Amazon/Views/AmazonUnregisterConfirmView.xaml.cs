/*
 * Code-behind for a confirmation view; the constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services.Amazon.Views {
  /// <summary>
  /// Логика взаимодействия для AmazonUnregisterConfirmView.xaml
  /// </summary>
  public partial class AmazonUnregisterConfirmView : UserControl {

    public AmazonUnregisterConfirmView() {
      InitializeComponent();
    }
  }
}
