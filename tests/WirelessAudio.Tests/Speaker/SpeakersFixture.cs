// Test fixture: two speaker stand-ins (stubs/Speaker) on 127.0.0.1 and 127.0.0.2, port 55001, with the sample services data.
using System;
using System.IO;
using SpeakerStandIn;
using Xunit;

namespace WirelessAudio.Tests.Speaker
{
    [CollectionDefinition("Speakers")]
    public class SpeakersCollection : ICollectionFixture<SpeakersFixture> { }

    public class SpeakersFixture : IDisposable
    {
        public const string FirstIp = "127.0.0.1", SecondIp = "127.0.0.2";
        public static readonly string DataFile = Path.Combine(AppContext.BaseDirectory, "services.xml");

        public SpeakerDevice First { get; } = new SpeakerDevice(FirstIp, dataFile: DataFile);
        public SpeakerDevice Second { get; } = new SpeakerDevice(SecondIp, dataFile: DataFile);

        public SpeakersFixture()
        {
            First.Start();
            Second.Start();
        }

        /// <summary>A stand-in of its own on ip, started with the services data given.</summary>
        public static SpeakerDevice Start(string ip, string data)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, data);
            var speaker = new SpeakerDevice(ip, dataFile: file);
            File.Delete(file);
            speaker.Start();
            return speaker;
        }

        public void Dispose()
        {
            First.Dispose();
            Second.Dispose();
        }
    }
}
