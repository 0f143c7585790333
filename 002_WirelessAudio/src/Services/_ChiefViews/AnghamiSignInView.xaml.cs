/*
 * WPF user control code-behind whose constructor only loads the layout declared in its XAML.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;

namespace WirelessAudio.Services._ChiefViews
{
	public partial class AnghamiSignInView : UserControl
	{
        public AnghamiSignInView()
		{
			this.InitializeComponent();
		}
    }
}
