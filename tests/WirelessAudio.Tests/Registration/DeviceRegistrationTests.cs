using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Services.Amazon;
using WirelessAudio.Tests.Communication;
using WirelessAudio.Tests.Speaker;
using Xunit;
using static WirelessAudio.Tests.Communication.SpeakerSession;

namespace WirelessAudio.Tests.Registration
{
    /// <summary>A signed-out service registers the speaker with an activation code.</summary>
    [Collection("Speakers")]
    public class DeviceRegistrationTests
    {
        /// <summary>
        /// Both services start signed out (signinstatus 0) with user name listener, which the
        /// Pandora status reply hands back.
        /// </summary>
        private const string Ip = "127.0.0.61", Data = @"<services>
  <service cpname=""Pandora"" cpid=""1"" signinstatus=""0"" username=""listener"" />
  <service cpname=""Amazon"" cpid=""24"" signinstatus=""0"" username=""listener"" />
</services>";

        /// <summary>PandoraSourceViewModel: RegisterViewExecute's code reaches RegisterDeviceResponse, Continue's reply
        /// RegisterStatusResponse, which takes the user name and selects Pandora again (Activate), now signed in.</summary>
        [Fact]
        public async Task Signed_out_Pandora_gets_an_activation_code_and_Continue_signs_it_in()
        {
            using var speaker = SpeakersFixture.Start(Ip, Data);
            using var s = new SpeakerSession(Ip);
            var opened = s.Registered("PandoraSelectCpService");
            s.Send(RequestsFactoryServices.SetCpService(1));
            Assert.Equal("0", Value(await opened, "signinstatus"));

            var code = s.Registered("PandoraDeviceInfo");
            s.Send(RequestsFactoryPandora.RegisterDevice());
            // The "?? \"\"" makes a missing code fail the six-digit match instead of passing null.
            Assert.Matches("^[0-9]{6}$", Value(await code, "registrationcode") ?? "");
            var status = s.Registered("PandoraRegisterStatus");
            s.Send(RequestsFactoryPandora.CheckRegistrationComplete());
            Assert.Equal("listener", Value(await status, "username"));

            // Selecting Pandora again after registration must report signinstatus 1.
            opened = s.Registered("PandoraSelectCpService");
            s.Send(RequestsFactoryServices.SetCpService(1));
            Assert.Equal("1", Value(await opened, "signinstatus"));
        }

        /// <summary>AmazonSignInViewModel: a signed-out selection shows Get started (OnSignInEvent reads errcode 4000); its code and
        /// Get a new code's reach OnDeviceInfoEvent before the sign-in (which closes the window), as does Unregister's unregister.</summary>
        [Fact]
        public async Task Amazon_get_started_brings_a_code_and_the_sign_in_and_unregister_signs_out()
        {
            using var speaker = SpeakersFixture.Start(Ip, Data);
            using var s = new SpeakerSession(Ip);
            var selected = s.Registered("AmazonAmazonCpSelected");
            s.Send(RequestsFactoryAmazon.SetSelectAmazonCp());
            Assert.Equal("4000", Value(await selected, "errcode"));

            // A BlockingCollection, because several DeviceInfo replies come under one name;
            // TryTake with a timeout takes them in arrival order.
            var infos = new BlockingCollection<XElement>();
            s.Communicator.Register("AmazonDeviceInfo", new Command(p => infos.Add((XElement)p)));
            // Two RegisterDevice requests, Get started and Get a new code, each expected to bring
            // its own six-digit code.
            s.Send(RequestsFactoryAmazon.RegisterDevice());
            s.Send(RequestsFactoryAmazon.RegisterDevice());
            for (int i = 0; i < 2; i++)
            {
                Assert.True(infos.TryTake(out var code, Timeout));
                Assert.Matches("^[0-9]{6}$", Value(code, "registrationcode") ?? "");
            }
            // A third DeviceInfo, given twice the usual timeout, reports the sign-in after the two
            // codes.
            Assert.True(infos.TryTake(out var info, Timeout * 2));
            Assert.Equal("1", Value(info, "signinstatus"));
            // Unregister answers on the same DeviceInfo name, with unregister set to 1.
            s.Send(RequestsFactoryAmazon.UnregisterDevice());
            Assert.True(infos.TryTake(out info, Timeout));
            Assert.Equal("1", Value(info, "unregister"));
        }
    }
}
