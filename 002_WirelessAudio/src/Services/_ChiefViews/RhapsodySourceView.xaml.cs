/*
 * Code-behind for a view whose markup holds one TabControl, declared internal so that code in the
 * same assembly can fill its tabs.
 */
namespace WirelessAudio.Services._ChiefViews
{
    using System.Windows;
    using System.Windows.Controls;
    using WirelessAudio.Properties;
    using WirelessAudio.Services._ChiefViewModels;

    #region Rhapsody

    /// <summary>
    /// Interaction logic for RhapsodySourceView.xaml
    /// </summary>
    public partial class RhapsodySourceView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RhapsodySourceView"/> class.
        /// </summary>
        public RhapsodySourceView()
        {
            // Assigns the TabControl field, which is null until this call.
            this.InitializeComponent();
        }
    }

    #endregion
}
