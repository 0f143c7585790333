/*
 * Code-behind for the devices source view; it only loads its XAML, which holds a button and a
 * content region.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services._ChiefViews
{
    /// <summary>
    ///     Interaction logic for DevicesSourceView.xaml
    /// </summary>
    public partial class DevicesSourceView : UserControl
    {
        #region Constructors and destructor

        public DevicesSourceView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
