/*
 * Speaks raw HTTP/1.1 over one TCP connection to the speaker at SecondIp, checking that a value
 * set is read back by a get and that an unknown command gets result ng.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;
using SpeakerStandIn;
using Xunit;

namespace WirelessAudio.Tests.Speaker
{
    [Collection("Speakers")]
    public class SpeakerStandInTests
    {
        [Fact]
        public void SetThenGet_RoundTrips_UnknownCommandGetsNg()
        {
            using var client = new TcpClient(SpeakersFixture.SecondIp, SpeakerDevice.Port);
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.UTF8);

            XElement Ask(string action)
            {
                // All three requests share one connection, so each reply body must be read to its
                // exact length before the next request is written.
                stream.Write(Encoding.UTF8.GetBytes($"GET /{action} HTTP/1.1\r\nHost: {SpeakersFixture.SecondIp}\r\n\r\n"));
                Assert.Equal("HTTP/1.1 200 OK", reader.ReadLine());
                int length = 0;
                for (string h; (h = reader.ReadLine()) != "";)
                    if (h.StartsWith("Content-Length:")) length = int.Parse(h.Substring(15));
                var body = new char[length];
                reader.ReadBlock(body, 0, length);
                return XElement.Parse(new string(body));
            }

            // Only the set command is escaped, since its quotes, spaces and CDATA brackets cannot
            // go raw into the request line.
            var set = Ask("UIC?cmd=" + Uri.EscapeDataString("<name>SetSpkName</name><p type=\"cdata\" name=\"spkname\" val=\"empty\"><![CDATA[Den]]></p>"));
            var get = Ask("UIC?cmd=<name>GetSpkName</name>");
            var unknown = Ask("UIC?cmd=<name>NoSuchCommand</name>");

            // Replies name the method without its Set or Get prefix.
            Assert.Equal(("SpkName", "ok", "Den"), ((string)set.Element("method"), (string)set.Element("response").Attribute("result"), (string)set.Element("response").Element("spkname")));
            Assert.Equal(("SpkName", SpeakersFixture.SecondIp, "Den"), ((string)get.Element("method"), (string)get.Element("speakerip"), (string)get.Element("response").Element("spkname")));
            Assert.Equal(("NoSuchCommand", "ng"), ((string)unknown.Element("method"), (string)unknown.Element("response").Attribute("result")));
        }
    }
}
