/*
 * Song picker window whose row checkboxes set the shared static MyPcBaseMenuItem.CheckClick flag
 * to true on a click; nothing here resets it to false.
 */
using System.Windows;
using WirelessAudio.Services.MyPC.ViewModels;

namespace WirelessAudio.Views.PlayListWindow
{
    /// <summary>
    /// Interaction logic for AddSongsWindow.xaml
    /// </summary>
    public partial class AddSongsWindow : Window
    {
        public AddSongsWindow()
        {
            InitializeComponent();
        }
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (MyPcBaseMenuItem.CheckClick == false)
            {
                MyPcBaseMenuItem.CheckClick = true;
            }
        }
    }
}
