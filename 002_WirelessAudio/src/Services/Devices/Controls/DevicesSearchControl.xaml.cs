using System.Windows;

namespace WirelessAudio.Services.Devices.Controls
{
    /// <summary>
    /// Interaction logic for DevicesSearchControl.xaml
    /// </summary>
    public partial class DevicesSearchControl
    {
        public DevicesSearchControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Binding value is changed slowish, because of wildcards in content.
        /// (DelayBinding doesn't allowe CLR properties, dependency only)
        /// This code is a workaround to set focus after IsEnabled changed to true
        /// </summary>
        void FixCarret(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && textBox.Text.Length > 0)
            {
                textBox.Focus();
            }
        }
    }
}
