using System;
using System.Windows.Input;
using AppCoreSpace;
using WirelessAudio.Controllers.Communicators.UicCpm;

namespace WirelessAudio.Controllers.Communicators
{
    /// <summary>
    /// Talks to one speaker: commands go out through RequestsQueueManager, replies come back as the
    /// events of SpeakerResponseEventProvider and to the commands registered by reply name.
    /// </summary>
    public interface ISpeakerCommunicator : IDisposable
    {
        IRequestsQueueManager RequestsQueueManager { get; }

        ISpeakerResponseEventProvider SpeakerResponseEventProvider { get; }

        /// <summary>Runs command with the reply's root element for every reply whose key is cpname + method, or method.</summary>
        void Register(string key, ICommand command);

        void UnRegister(string key);

        /// <summary>The MAC the discovery reported: the speaker's identity.</summary>
        string Key { get; }

        string Ip { get; }

        string Mac { get; }

        string ModelName { get; }

        string SpeakerName { get; }

        DeviceInfo DeviceInfo { get; }

        MainInfoModel MainInfoModel { get; }

        TizenSpeakerFeatureModel TizenSpeakerFeatureModel { get; }

        int ChannelVolume { get; }

        /// <summary>The name of the streaming service the speaker now plays.</summary>
        event Action<string> ServiceChanged;

        event Action<int> ServiceShuffle;

        /// <summary>Sign-out status and service name of a SignOutStatus reply.</summary>
        event Action<int, string> SignOutStatus;
    }
}
