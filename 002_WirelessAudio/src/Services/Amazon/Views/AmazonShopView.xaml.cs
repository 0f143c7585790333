/*
 * Hands Amazon web addresses to Process.Start so the shell opens them outside the application: the
 * button always opens one fixed address, and the hyperlink opens whatever target it carries.
 */
namespace WirelessAudio.Services.Amazon.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics;
    using System.Windows.Navigation;
    using WirelessAudio.Services.Amazon.Controls;

    /// <summary>
    /// Interaction logic for AmazonShopView.xaml
    /// </summary>
    public partial class AmazonShopView : UserControl
    {
        public AmazonShopView()
        {
            InitializeComponent();
            amazonButton.Click += OnAmazonButtonClick;
            amazonHyperlink.RequestNavigate += OnAmazonHyperlinkRequestNavigate;
        }

        private void OnAmazonButtonClick(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.amazon.com/cloudplayer/");
        }

        private void OnAmazonHyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Skips hyperlinks that carry no target, since calling ToString on a null Uri would
            // throw.
            if (e.Uri != null)
            {
                Process.Start(e.Uri.ToString());
            }
        }
    }
}
