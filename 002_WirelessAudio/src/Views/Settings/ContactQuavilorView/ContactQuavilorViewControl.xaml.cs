/*
 * Code-behind for the contact support view; its constructor only loads the XAML content.
 */
using System.Windows.Controls;

namespace WirelessAudio.Views.Settings.ContactQuavilorView
{
    /// <summary>
    /// Interaction logic for ContactQuavilorViewControl.xaml
    /// </summary>
    public partial class ContactQuavilorViewControl : UserControl
    {
        public ContactQuavilorViewControl()
        {
            InitializeComponent();
        }
    }
}
