/*
 * Licence screen control whose code only loads its XAML layout; the displayed content is defined
 * in markup.
 */
using System.Windows;
using System.Windows.Controls;


namespace WirelessAudio.Views.Menu.OpenSourceLicensesView
{
    /// <summary>
    /// Interaction logic for OpenSourceLicensesViewControl.xaml
    /// </summary>
    public partial class OpenSourceLicensesViewControl : UserControl
    {
        public OpenSourceLicensesViewControl()
        {
            InitializeComponent();
        }

    }
}
