/*
 * Code-behind for a user control whose markup declares no content; the constructor only loads that
 * markup.
 */
namespace WirelessAudio.Services._ChiefViews
{
    using MVVM.Base;
    using System.Windows;
    using System.Windows.Controls;
    using WirelessAudio.Properties;
    using WirelessAudio.PrimitivesMVVM;
    using WirelessAudio.Services._ChiefViewModels;

    /// <summary>
    /// Interaction logic for AmazonSourceView.xaml
    /// </summary>
    public partial class AmazonSourceView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AmazonSourceView"/> class.
        /// </summary>
        public AmazonSourceView()
        {
            // Must run first, because it builds the control from its XAML.
            this.InitializeComponent();
        }
    }
}
