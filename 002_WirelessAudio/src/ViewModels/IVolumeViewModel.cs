/*
 * Disposable view model for a speaker's volume, mute and linked flags, exposing the communicator
 * that reaches that speaker.
 */
using System;
using WirelessAudio.Controllers.Communicators;

namespace WirelessAudio.ViewModels
{
    public interface IVolumeViewModel : IDisposable
    {
        /// <summary>Volume property.</summary>
        int Volume { get; set; }

        /// <summary>Mute property.</summary>
        bool Mute { get; set; }

        /// <summary>Linked property.</summary>
        bool Linked { get; set; }

        /// <summary>
        /// Read-only, so callers can see the maximum level but not change it.
        /// </summary>
        int MaxVolumeLevel { get; }

        /// <summary>The communicator.</summary>
        ISpeakerCommunicator Communicator { get; }
    }
}
