/*
 * Terms-of-use dialog window that loads its XAML and is owned by the main window only while that
 * window is visible.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using WirelessAudio.Helpers;
using WirelessAudio.Resources;

namespace WirelessAudio.Views.Menu.TermConditionView
{
    /// <summary>
    /// Interaction logic for TermConditionWindow.xaml
    /// </summary>
    public partial class TermConditionWindow : Window
    {
        public TermConditionWindow()
        {
            InitializeComponent();
            // An owner that was never shown is refused by WPF, so the dialog is left unowned while
            // the main window is not visible.
            if (Application.Current.MainWindow.Visibility == Visibility.Visible)
            {
                Owner = Application.Current.MainWindow;
            }
        }
    }
}
