/*
 * Notice window that can be dragged with the left mouse button and closes on OK. CanShow reads
 * from the user settings file whether the notice should appear. Clicking OK with the do-not-show
 * box checked writes false there, so later CanShow calls return false.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using WirelessAudio.Helpers;
using WirelessAudio.Properties;

namespace WirelessAudio.Services.Devices.Controls
{
   /// <summary>
    /// Interaction logic for DevicesNoticeWindow.xaml
    /// </summary>
    public partial class DevicesNoticeWindow : Window
   {
      #region DevicesNoticeWindow Implementation
        public DevicesNoticeWindow()
        {
            InitializeComponent();
        } 

      private void Window_MouseDown(object sender, MouseButtonEventArgs e)
      {
         if (e.LeftButton == MouseButtonState.Pressed)
            DragMove();
      } 

      public bool CanShow()
      {
         bool _canShow = true;
         // A new serializer is opened for each read or write and is disposed at the end of the
         // using block.
         using(UserSettingsSerializer _serializer = new UserSettingsSerializer(Settings.Default.UserSettingsFileName))
         {
            _canShow = _serializer.CanShowDevicsesNotice;
         }
         return _canShow;
      }

      private void OnOkButtonClicked(object sender, RoutedEventArgs e)
      {
         if(DoNotShowAgainChB.IsChecked == true)
         {
            using (UserSettingsSerializer _serializer = new UserSettingsSerializer(Settings.Default.UserSettingsFileName))
            {
               _serializer.CanShowDevicsesNotice = false;
            }
         }

         Close();
      }

      private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
      {
         // Opens the link's absolute URI through the shell and marks the event handled.
         Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
         e.Handled = true;
      }
        #endregion
   }
}
