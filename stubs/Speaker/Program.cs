// Speaker stand-in: command line of the speaker device stand-in (see README, "Stand-ins in stubs/").
using System;
using System.Threading;

namespace SpeakerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args[0].StartsWith("-"))
            {
                Console.Error.WriteLine("usage: Speaker <ip> [--model NAME] [--mac MAC] [--data FILE] [--hts IP,MAC,NAME] [--buyer CODE]");
                return 2;
            }
            string model = SpeakerDevice.DefaultModel, mac = null, data = null, hts = null, buyer = null;
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--model") model = args[i + 1];
                else if (args[i] == "--mac") mac = args[i + 1];
                else if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--hts") hts = args[i + 1];
                else if (args[i] == "--buyer") buyer = args[i + 1];
            }
            using (var speaker = new SpeakerDevice(args[0], model, mac, data, hts, buyer))
            {
                var quit = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
                speaker.Start();
                Console.WriteLine($"speaker {speaker.Model} {speaker.Mac} listening on {speaker.Ip}:{SpeakerDevice.Port}; Ctrl+C stops");
                quit.Wait();
            }
            return 0;
        }
    }
}
