/*
 * Code-behind for the Deezer sign-in control; it only loads its XAML, which holds a single
 * password box.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services._ChiefViews
{
    /// <summary>
    ///     Interaction logic for DeezerSignInView.xaml
    /// </summary>
    public partial class DeezerSignInView : UserControl
    {
        #region Constructors and destructor

        public DeezerSignInView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
