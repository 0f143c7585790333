using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using WirelessAudio.Models;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Views.SetupWizards.Interfaces;
using WirelessAudio.Models.Enums;
using MVVM.Base;
using IoC;
using System.Windows.Threading;

namespace WirelessAudio.Views.SetupWizards
{
    /// <summary>
    /// Page for branch "Or select from the list a device to pair it with this computer"
    /// </summary>
    public partial class AddSpeakerSlide : Page
    {
        /// <summary>
        /// Creates the instance of AddSpeakerSlide
        /// </summary>
        public AddSpeakerSlide()
        {
            InitializeComponent();
        }

        private void onExitWizard(object sender, RoutedEventArgs e)
        {
            Window containerWindow = Window.GetWindow(this);
            containerWindow.Close();
        }
    }
}
