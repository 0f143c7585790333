/*
 * Code-behind for the rename window; the constructor loads the XAML and sets the main window as
 * owner.
 */
using System.Windows;

namespace WirelessAudio.Views.Settings.EditNameView
{
    /// <summary>
    /// Interaction logic for EditNameWindow.xaml
    /// </summary>
    public partial class EditNameWindow : Window
    {
        public EditNameWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }
    }
}
