/*
 * Base class for wizard slide view models: it holds the shared connection model and navigation
 * service, offers navigation helpers and commands, and tracks network availability in IsEnable.
 * Several values are static and so shared by every slide: the connected access point name, the
 * auto-failure flag and the added speaker key.
 */
using System;
using System.Linq;
using System.Windows.Input;
using MVVM.Base;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using System.Windows;
using WirelessAudio.Helpers;
using System.Net.NetworkInformation;
using WirelessAudio.Models;
using System.Windows.Controls;
using WirelessAudio.Views.SetupWizards.Setup;

namespace WirelessAudio.Views.SetupWizards
{
    public class BaseSlideViewModel : ViewModelBase
    {
        ConnectionModel _connectionModel;
        protected INavigationService _navigationService;

        public BaseSlideViewModel(ViewModelBase model, INavigationService navigationService)
        {
            // The exact type comparison rejects subclasses of ConnectionModel as well, and a null
            // model throws when GetType is called.
            if (model.GetType() != typeof(ConnectionModel))
            {
                throw new NotSupportedException();
            }
            _connectionModel = model as ConnectionModel;
            _navigationService = navigationService;

    
            // The null source subscribes to the static NetworkChange event; the weak event manager
            // keeps that static event from holding the slide alive.
            WeakEventManager<NetworkChange, NetworkAvailabilityEventArgs>.AddHandler(null, "NetworkAvailabilityChanged", OnNetworkAvailabilityChanged);
        }



        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
           
            if (e.IsAvailable)
            {
                IsEnable = true;
            }
            else
            {
                IsEnable = false;
            }
        }

        public ConnectionModel ConnectionModel
        {
            get
            {
                return _connectionModel;
            }
        }

        public ICommand CommandNavigate
        {
            get
            {
                return _navigationService.CommandNavigate;
            }
        }

        /// <summary>
        /// Passes the target slide and the optional argument on to the navigation service
        /// unchanged.
        /// </summary>
        protected void Navigate(SlideTypes uri, object args = null)
        {
            _navigationService.Navigate(uri, args);
        }

        /// <summary>
        /// Static, so every slide and instance reads the same name; it stays empty until
        /// SetApNameConnected is called.
        /// </summary>
        private static string current_ap_name = "";
        protected static void SetApNameConnected(string ap_name)
        {
            current_ap_name = ap_name;
        }
        protected static string GetApNameConnected()
        {
            return current_ap_name;
        }

        /// <summary>
        /// Static, so the flag keeps its value across slide instances for the life of the process.
        /// </summary>
        private static bool _autoFailed = false;
        public static bool IsAutoFailed
        {
            get
            {
                return _autoFailed;
            }
            set
            {
                _autoFailed = value;
            }
        }


        private ICommand _commandNextNavigate;
        public ICommand CommandNextNavigate
        {
            get
            {
                return _commandNextNavigate ?? (_commandNextNavigate = new Command(OnExecuteCommandNextNavigate));
            }
        }

        private void OnExecuteCommandNextNavigate(object obj)
        {
            // Always goes to the Wi-Fi init tutorial slide.
            Navigate(SlideTypes.SingleSpeaker_WiFiInitTutorial);
        }

        /// <summary>
        /// Starts false and changes only when an availability event arrives, not from the network
        /// state at construction.
        /// </summary>
        private bool _isEnable;
        public bool IsEnable
        {
            get
            {
                return _isEnable;
            }
            set
            {
                _isEnable = value;
                OnPropertyChanged("IsEnable");
            }
        }

        private void OnExecuteWiFiEnable(object obj)
        {
            Navigate(SlideTypes.SingleSpeaker_WiFiInitTutorial);
        }

        private static string _addedSpkKey;
        /// <summary>
        /// Static; the search view model treats a device whose MAC equals this key as the added
        /// speaker.
        /// </summary>
        public static string AddedSpeakerKey
        {
            get { return _addedSpkKey; }
            set { _addedSpkKey = value; }
        }


        protected void setWindowTopProp(bool val)
        {
            // Sets Topmost on every open SetupView; it reads Application.Current.Windows, which
            // has to be done on the UI thread.
            var setupwindows = Application.Current.Windows.OfType<SetupView>();
            foreach (SetupView setupwind in setupwindows)
            {
                if (setupwind != null) setupwind.Topmost = val;
            }
        }
    }
}
