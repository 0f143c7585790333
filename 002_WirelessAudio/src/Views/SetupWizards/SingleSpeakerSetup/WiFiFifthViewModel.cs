/*
 * View model for the fifth slide that keeps the next button's enabled state in step with network
 * availability. The constructor subscribes to the static NetworkChange.NetworkAvailabilityChanged
 * event, and Dispose removes that handler. Dispose must be called when the slide is finished;
 * otherwise the static event keeps this instance alive and still updating.
 */
using MVVM.Base;
using WirelessAudio.PrimitivesMVVM;
using System;
using System.Net.NetworkInformation;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    public class WiFiFifthViewModel : BaseSlideViewModel, IDisposable
    {

        public WiFiFifthViewModel(ViewModelBase connectionModel, INavigationService navigationService): base(connectionModel, navigationService)
        {
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
            _isNextButtonEnabled = NetworkInterface.GetIsNetworkAvailable();
        }
    
        /// <summary>
        /// Starts from the current network availability, then follows each availability change.
        /// </summary>
        private bool _isNextButtonEnabled;
        public bool IsNextButtonEnabled
        {
            get
            {
                return _isNextButtonEnabled;
            }
            set
            {
                _isNextButtonEnabled = value;
                // Raised on every set, including when the value is unchanged.
                OnPropertyChanged("IsNextButtonEnabled");
            }
        }

        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // Mirrors the reported state directly: losing the network disables next, and regaining
            // it enables next.
            IsNextButtonEnabled = e.IsAvailable;
        }

        public void Dispose()
        {
            NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
        }
    }
}
