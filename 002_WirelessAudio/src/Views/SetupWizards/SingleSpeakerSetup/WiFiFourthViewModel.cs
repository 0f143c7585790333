/*
 * Backs the access-point list step. On creation it asks the speaker for its AP list, and the view
 * binds to the speaker's collection, the selected entry and the busy flag. Choosing an entry
 * updates the displayed AP name. Connect is allowed once an entry is chosen and it either has a
 * password or is unlocked; it then sends the entry's index and password and moves to the
 * completion slide. Dispose removes the two event subscriptions taken in the constructor.
 */
using MVVM.Base;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Input;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Views.SetupWizards.SingleSpeakerSetup
{
    public class WiFiFourthViewModel : BaseSlideViewModel, IDisposable
    {
        private IWizardSocketCommands wizardCommands;

        public WiFiFourthViewModel(ViewModelBase connectionModel, INavigationService navigation, ISocketService socketService)
            : base( connectionModel, navigation )
        {
            wizardCommands = socketService.GetWizardSocketCommands(ConnectionModel.IP);
            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);

            if (wizardCommands != null)
            {
                wizardCommands.IsBusyChanged += new EventHandler(wizardCommands_IsBusyChanged);
                wizardCommands.RequestApList();
                // Values from the earlier slide's static fields go straight into the backing
                // fields, so the whitespace checks and change notifications in the setters below
                // do not run for them.
                _wifiConnectedSpeakerName = WiFiThirdTypeBSlideViewModel.SpName;
                _wifiApName = WiFiThirdTypeBSlideViewModel.WiFiApNameCopy;
            }
        }
                
        private string _wifiConnectedSpeakerName = "<<Speaker Name>>";
        public string WifiConnectedSpeakerName
        {
            get { return _wifiConnectedSpeakerName; }
            set
            {
                // Blank or whitespace input is ignored and the previous name is kept.
                if (!String.IsNullOrWhiteSpace(value))
                {
                    _wifiConnectedSpeakerName = value;
                    OnPropertyChanged("WifiConnectedSpeakerName");
                }
            }
        }

        private string _wifiApName = "<<AP Name>>";
        public string WiFiApName
        {
            get { return _wifiApName; }
            set
            {
                if (!String.IsNullOrWhiteSpace(value))
                {
                    _wifiApName = value;
                    OnPropertyChanged("WiFiApName");
                }
            }
        }

        private void wizardCommands_IsBusyChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("IsBusy");
        }

        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            bool isAvailable = e.IsAvailable;
        }
        
        public ObservableCollection<IAccessPointModel> AccessPoinsFromSpeakerHUB
        {
            get
            {
                // Null when no command channel was obtained.
                return wizardCommands != null
                    ? wizardCommands.CurrentAPList
                    : null;
            }
        }

        private IAccessPointModel _selectedAP;
        public IAccessPointModel SelectedAP
        {
            set
            {
                if (AccessPoinsFromSpeakerHUB != null)
                {
                    // While the list has entries, a null value is ignored and the previous
                    // selection stays; null is accepted only when the list is empty. Example: with
                    // three APs listed, setting null keeps the old AP and its name.
                    if (value != null || AccessPoinsFromSpeakerHUB.Count == 0)
                    {
                        _selectedAP = value;
                        if (_selectedAP != null)
                        {
                            // Writes the field directly, bypassing the whitespace check in
                            // WiFiApName.
                            _wifiApName = _selectedAP.ApName;
                        }
                    }
                }
                OnPropertyChanged("WiFiApName");
            }
        }

        public bool IsBusy
        {
            get { return wizardCommands != null && wizardCommands.IsBusy; }
        }

        public ICommand CommandRefresh
        {
            get
            {
                return wizardCommands != null
                    ? wizardCommands.CommandRequestApList
                    : null;
            }
        }

        private ICommand _commandConnect;
        public ICommand CommandConnect { get { return _commandConnect ?? (_commandConnect = new Command(OnExecuteCommandConnect, CanExecuteCommandConnect)); } }
        private void OnExecuteCommandConnect(object obj)
        {
            wizardCommands.ConnectSecuredAP(_selectedAP.Index, _selectedAP.GetPassword());
            CommandNavigate.Execute(SlideTypes.WiFiSetupCompleted);
        }
        private bool CanExecuteCommandConnect(object obj)
        {
            if (_selectedAP == null) return false;
            // Example: a locked AP with an empty password gives false, and an unlocked AP gives
            // true with no password.
            return (_selectedAP.GetPassword().Length > 0 || !_selectedAP.IsLocked);
        }

        public void Dispose()
        {
            // Removing a newly created delegate works because delegates compare equal when they
            // point to the same method on the same instance.
            NetworkChange.NetworkAvailabilityChanged -= new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);
            if (wizardCommands != null)
                wizardCommands.IsBusyChanged -= new EventHandler(wizardCommands_IsBusyChanged);
        }
    }
}
