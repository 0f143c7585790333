/*
 * Code-behind for a user control that exposes one bindable image property. The property defaults
 * to a loading icon taken from the application resources, so markup can show a placeholder picture
 * until it binds a real one.
 */
namespace WirelessAudio.Services._ServiceBase.Controls
{
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;

  /// <summary>
  /// Interaction logic for LoadableControl.xaml
  /// </summary>
  public partial class LoadableControl : UserControl
  {
    /// <summary>
    /// The image source dependency property
    /// </summary>
    public static readonly DependencyProperty ImageSourceProperty =
      DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(LoadableControl),
                                  new PropertyMetadata(Application.Current.FindResource("icon_player_loading_01")));

    /// <summary>
    /// Initializes a new instance of the <see cref="LoadableControl" /> class.
    /// </summary>
    public LoadableControl()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Gets or sets the image source.
    /// </summary>
    /// <value>The image source.</value>
    public ImageSource ImageSource
    {
      get
      {
        return (ImageSource)this.GetValue(ImageSourceProperty);
      }

      set
      {
        this.SetValue(ImageSourceProperty, value);
      }
    }
  }
}
