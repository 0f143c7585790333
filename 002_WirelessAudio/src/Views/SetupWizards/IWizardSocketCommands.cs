using System;
using System.Collections.ObjectModel;
using WirelessAudio.PrimitivesMVVM;
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Views.SetupWizards;


namespace WirelessAudio.Views.SetupWizards
{
    public interface IWizardSocketCommands : IDisposable
    {
        ICommand CommandRequestApList { get; }
        /// <summary>
        /// Conecta el Access Point al speaker que tiene este socket.
        /// </summary>
        /// <param name="apIndex"></param>
        /// <param name="password"></param>
        void ConnectSecuredAP(string apIndex, string password);

        /// <summary>
        /// Conecta el Access Point al speaker que tiene este socket.
        /// </summary>
        /// <param name="apIndex"></param>
        void ConnectUnSecuredAP(string apIndex);

        void ConnectAPManualy(string apssid, string password, string security);


        ObservableCollection<IAccessPointModel> CurrentAPList { get;  }

        ISpeakerCommunicator GetCommunicator();

        bool IsBusy { get;  }

        void RequestApList();

        event EventHandler IsBusyChanged;

    }
}
