/*
 * Main application window. After loading its XAML, it caps its maximum size to the desktop work
 * area. It then binds an attached ServiceName property to the current speaker's player service
 * name. The binding path is resolved against the window's DataContext, so it yields a value only
 * once that context exposes SpeakerListViewModel, and it re-evaluates when any link along the path
 * changes.
 */
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Shell;
using System.Windows.Interop;
using System.Net.NetworkInformation;
using System.Net.Sockets;


using System.Windows.Threading;
using System.Windows.Media.Effects;
using System.Xml.Linq;
using WirelessAudio.ViewModels;
using WirelessAudio.Devices;
using WirelessAudio.Services;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Views.Menu.TermConditionView;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Resources;
using WirelessAudio.Controllers;
using WirelessAudio.Models.Enums;

namespace WirelessAudio.Views
{
    /// <summary>
    /// Interaction logic for MainApplicationView.xaml
    /// </summary>
    public partial class MainApplicationView : Window
    {
        #region Private Variables

        private ThumbButtonInfo _like;
        private ThumbButtonInfo _dislike;
        private ThumbButtonInfo _favorite;
        private ThumbButtonInfo _star;

        #endregion

        /// <summary>
        /// Registered as attached so the static Get and Set accessors can read or write it on any
        /// element; here it is set on the window itself, with an empty string as the default.
        /// </summary>
        public static readonly DependencyProperty ServiceNameProperty =
            DependencyProperty.RegisterAttached("ServiceName", typeof(string), typeof(MainApplicationView),
                              new FrameworkPropertyMetadata(string.Empty,
                                                            OnServiceNamePropertyPropertyChanged));

        public MainApplicationView()
        {
            InitializeComponent();
            // Prevents the window to be maximised over the taskbar
            MaxHeight = SystemParameters.WorkArea.Height;
            // The work area's height and width become the limits; for example, a 1920x1080
            // screen with a 40-pixel taskbar at the bottom gives MaxHeight 1040 and MaxWidth 1920.
            MaxWidth = SystemParameters.WorkArea.Width;

            // If any link in the path is missing, such as no current speaker, the property falls
            // back to its default empty string.
            Binding serviceBinding = new Binding("SpeakerListViewModel.CurrentSpeaker.Player.ServiceName")
            {
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            SetBinding(ServiceNameProperty, serviceBinding);
        }

        public static string GetServiceName(DependencyObject dp)
        {
            return (string)dp.GetValue(ServiceNameProperty);
        }

        public static void SetServiceName(DependencyObject dp, string value)
        {
            dp.SetValue(ServiceNameProperty, value);
        }

        private static void OnServiceNamePropertyPropertyChanged(DependencyObject sender,
                                                                 DependencyPropertyChangedEventArgs e)
        {
        }

        #region Event Handlers
        private void SourceDetailsContainerView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void ServiceList_DropDownOpened(object sender, System.EventArgs e)
        {
            ((MainApplicationViewModel)DataContext).DropDownOpenedCommand.Execute(null);
        }

        private void ServiceList_DropDownClosed(object sender, System.EventArgs e)
        {
            ((MainApplicationViewModel)DataContext).DropDownClosedCommand.Execute(null);
        }
        #endregion


	}
}
