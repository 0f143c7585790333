/*
 * Source-speaker view model whose info lookup always passes true as the link-mate flag to its base
 * class, ignoring whatever value the caller supplied.
 */
using WirelessAudio.Controllers.Communicators;

using System.Xml.Linq;


namespace WirelessAudio.ViewModels
{
    public class SourceLinkMateViewModel: SourceSpeakerViewModel
    {
        public SourceLinkMateViewModel(ISpeakerCommunicator communicator): base(communicator)
        {

        }

        public override void GetSourceSpeakerInfo(XElement parameter, bool soundbar, bool isLinckMate = false)
        {
            base.GetSourceSpeakerInfo(parameter, soundbar, true);                        
        }

    }
}
