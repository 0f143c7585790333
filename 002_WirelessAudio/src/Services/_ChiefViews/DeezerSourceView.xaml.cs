/*
 * Code-behind for the Deezer source control; it only loads its XAML, which holds one tab control.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services._ChiefViews
{
    /// <summary>
    ///     Interaction logic for DeezerSourceView.xaml
    /// </summary>
    public partial class DeezerSourceView : UserControl
    {
        #region Constructors and destructor

        public DeezerSourceView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
