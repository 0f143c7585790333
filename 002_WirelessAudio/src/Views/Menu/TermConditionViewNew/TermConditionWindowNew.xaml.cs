/*
 * Terms-of-use dialog window that loads its XAML and takes the main window as owner only while the
 * main window is visible.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using WirelessAudio.Helpers;
using WirelessAudio.Resources;
using WirelessAudio.Views.Menu.TermConditionView;

namespace WirelessAudio.Views.Menu.TermConditionViewNew
{
    /// <summary>
    /// Interaction logic for TermConditionWindowNew.xaml
    /// </summary>
    public partial class TermConditionWindowNew : Window
    {
        public TermConditionWindowNew()
        {
            InitializeComponent();
            // WPF rejects an owner that has never been shown, so the dialog stays unowned whenever
            // the main window is not visible.
            if (Application.Current.MainWindow.Visibility == Visibility.Visible)
            {
                Owner = Application.Current.MainWindow;
            }
        }
    }
}
