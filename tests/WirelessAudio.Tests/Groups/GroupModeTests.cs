using System.Collections.Generic;
using System.Threading;
using SpeakerStandIn;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Devices;
using WirelessAudio.Tests.Communication;
using Xunit;

namespace WirelessAudio.Tests.Groups
{
    /// <summary>A rename goes by the communicator's group mode (avsync: the set's SetGroupName, else
    /// SetSpkName), so the mode must follow a surround set made or ungrouped after the speakers were found.</summary>
    [Collection("Speakers")]
    public class GroupModeTests
    {
        [Fact]
        public void ASurroundSetMadeThenUngrouped_IsTheGroupModeTheRenameReads()
        {
            using SpeakerDevice a = new SpeakerDevice("127.0.0.71"), b = new SpeakerDevice("127.0.0.72");
            a.Start();
            b.Start();
            using var master = new SpeakerSession(a.Ip);
            using var sub = new SpeakerSession(b.Ip);
            bool Mode(string mode) => SpinWait.SpinUntil(() => master.Communicator.MainInfoModel.GroupMode == mode && sub.Communicator.MainInfoModel.GroupMode == mode, SpeakerSession.Timeout);

            sub.Send(RequestsFactoryUic.SetMultichGroupSub(2, a.Ip, a.Mac, "Cinema", "rl", 0));
            master.Send(RequestsFactoryUic.SetMultichGroup(2, a.Mac, "Cinema", "front", 0, new List<ISurroundChannelInfo>(), null));
            Assert.True(Mode("avsync"), "set made");

            master.Send(RequestsFactoryUic.SetUngroup());
            sub.Send(RequestsFactoryUic.SetUngroup());
            Assert.True(Mode("none"), "set ungrouped");
        }
    }
}
