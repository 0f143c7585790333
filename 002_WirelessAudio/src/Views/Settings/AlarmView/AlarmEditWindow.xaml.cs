/*
 * Code-behind for the alarm edit window; it loads its XAML and stores the caller's edit-mode flag,
 * which is true unless false is passed.
 */
using System.Windows;

namespace WirelessAudio.Views.Settings.AlarmView
{
    /// <summary>
    /// Interaction logic for AlarmEditWindow.xaml
    /// </summary>
    public partial class AlarmEditWindow : Window
    {
        public bool IsEditingMode { get; set; }

        public AlarmEditWindow(bool isEditingMode = true)
        {
            InitializeComponent();
            IsEditingMode = isEditingMode;            
        }
    }
}
