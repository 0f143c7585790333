/*
 * Picks the view model that drives a speaker's UI from the model name the device reports. The
 * communicator is read only for its ModelName and is then passed unchanged to the chosen view
 * model's constructor, so the new view model talks to the same device. Unknown models raise a
 * notice popup and return null, so callers must check for null before using the result.
 */
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Devices;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;

namespace WirelessAudio.ViewModels
{
    public static class SpeakersFactory
    {
        private const int MaxVolume = 30;

        public static IDevice CreateSpeaker(ISpeakerCommunicator communicator)
        {

            // Matching is exact and case-sensitive; for example "SPK-WAM350" yields a
            // SpeakerM5ViewModel while "spk-wam350" falls through to the default branch.
            switch (communicator.ModelName)
            {

                case "SPK-WAM1500":
                    return new R1ViewModel(communicator);
                case "SPK-WAM3500":
                    return new R3ViewModel(communicator);
                case "SPK-WAM350":
                    return new SpeakerM5ViewModel(communicator);
                case "SPK-WAM5500":
                    return new R5ViewModel(communicator);
                case "SPK-WAM550":
                    return new SpeakerM5ViewModel(communicator);
                case "SPK-WAM7500":
                    return new R7ViewModel(communicator);
                case "SPK-WAM6500":
                    return new R6ViewModel(communicator);
                case "SPK-WAM750":
                    return new SpeakerM7ViewModel(communicator);
                case "SPK-WAM950":
                    return new SpeakerM7ViewModel(communicator);
                case "SPK-WAM650":
                    return new SpeakerM7ViewModel(communicator);

                // All these soundbar models share one view model; the R-suffixed variants need
                // their own labels because no partial matching is done.
                case "HW-H750":
                case "HW-K650":
                case "HW-K950":
                case "HW-K850":
                case "HW-J650":
                case "HW-J750":
                case "HW-J8500":
                case "HW-J7500":
                case "HW-J7500R":
                case "HW-J6500R":
                case "HW-J6500":
                case "HW-J8500R":
                    return new SoundBarViewModel(communicator);
                case "HW-MS650":
                    return new SpeakerTizenViewModel(communicator);
                case "HW-MS550":
                    return new SpeakerTizenViewModel(communicator);
                case "SPK-WAM270":
                    return new LinkMateViewModel(communicator);
                default:
                    // The notice names the unmatched model, and the method then returns null, so
                    // no device object exists for that speaker.
                    PopUpFactory.CreateMessagePopUp(new PopUpModel(Resources.Common.Base_NOTICE, "Speaker " + communicator.ModelName + " could not be added."), EPopUpActions.Ok);
					return null;
            }
        }     
     }
}
