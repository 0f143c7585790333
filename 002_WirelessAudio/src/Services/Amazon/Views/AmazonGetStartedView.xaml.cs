/*
 * Code-behind for a plain view; the constructor only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services.Amazon.Views {
  /// <summary>
  /// Логика взаимодействия для AmazonGetStartedView.xaml
  /// </summary>
  public partial class AmazonGetStartedView : UserControl {

    public AmazonGetStartedView() {
      InitializeComponent();
    }
  }
}
