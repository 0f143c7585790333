/*
 * Contract for a speaker device. Its identity, communicator and volume view model are read-only.
 * Its group state (IsBusy, master IP and MAC, IsGrouped) and three ICommands are settable. It
 * raises PropertyChanged and is disposed by its owner.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Devices
{
    public interface IDevice : INotifyPropertyChanged, IDisposable
    {
        string SpeakerMAC { get; }
        string SpeakerIp { get; }
        string SpeakerName { get; }
        string MAC { get; }
        ISpeakerCommunicator Communicator { get; }
        IVolumeViewModel VolumeViewModel { get; }
        bool IsBusy { get; set; }
        string MasterSpeakerIp { get; set; }
        string MasterSpeakerMac { get; set; }
        bool IsGrouped { get; set; }
        ICommand ObjectDropCommand { get; set; }
        ICommand ShowGroupViewCommand { get; set; }
        ICommand SetSurroundCommand { get; set; }
    }
}
