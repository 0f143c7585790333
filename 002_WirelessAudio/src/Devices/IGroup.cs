/*
 * A group extends IDevice, so it can stand wherever a single device is accepted. It adds Master,
 * SpeakersCount, RemoveSpeaker and OnMasterDiscover.
 */
using System;
using System.ComponentModel;

namespace WirelessAudio.Devices
{
    public interface IGroup : IDevice, INotifyPropertyChanged, IDisposable
    {
        void RemoveSpeaker(IDevice speaker);
        event Action OnMasterDiscover;
        IDevice Master { get; set; }
        int SpeakersCount { get; set; }
    }
}
