using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;
using AppCoreSpace;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using Xunit;

namespace WirelessAudio.Tests.Communication
{
    /// <summary>A SpeakerCommunicator on a speaker stand-in, and ways to wait for what it hands on.</summary>
    internal sealed class SpeakerSession : IDisposable
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        public readonly SpeakerCommunicator Communicator;

        /// <summary>Connects as discovery would and waits for the speaker's main info and name.</summary>
        public SpeakerSession(string ip, string mac = null, string model = null)
        {
            Communicator = new SpeakerCommunicator(new DeviceInfo { IP = ip, MAC = mac, ModelName = model });
            Assert.True(Communicator._mainInfoLoadedHandle.Wait(Timeout), "no MainInfo from " + ip);
            Assert.True(Communicator._spkNameLoadedHandle.Wait(Timeout), "no SpkName from " + ip);
        }

        public ISpeakerResponseEventProvider Events => Communicator.SpeakerResponseEventProvider;

        public void Send(string request) => Communicator.RequestsQueueManager.EnqueueRequest(request);

        /// <summary>The next reply raised on the event that subscribe attaches to (that passes when, if given).</summary>
        public static Task<XElement> Next(Action<Action<XElement>> subscribe, Func<XElement, bool> when = null)
        {
            var reply = new TaskCompletionSource<XElement>(TaskCreationOptions.RunContinuationsAsynchronously);
            subscribe(root => { if (when == null || when(root)) reply.TrySetResult(root); });
            return reply.Task.WaitAsync(Timeout);
        }

        /// <summary>The next reply that reaches the command registered under key.</summary>
        public Task<XElement> Registered(string key)
        {
            var reply = new TaskCompletionSource<XElement>(TaskCreationOptions.RunContinuationsAsynchronously);
            Communicator.Register(key, new Command(p => reply.TrySetResult((XElement)p)));
            return reply.Task.WaitAsync(Timeout);
        }

        public static string Value(XElement root, string name) => root.Element("response")?.Element(name)?.Value ?? Find(root, name);

        public static string Result(XElement root) => root.Element("response")?.Attribute("result")?.Value;

        private static string Find(XElement root, string name)
        {
            foreach (var e in root.Descendants(name))
                return e.Value;
            return null;
        }

        public void Dispose()
        {
            try
            {
                Communicator.Dispose();
            }
            catch (PlatformNotSupportedException)
            {
                // RequestsQueueManager ends its thread with Thread.Abort, which only .NET Framework has;
                // the thread has already been told to stop.
            }
        }

        internal sealed class Command : ICommand
        {
            private readonly Action<object> _execute;
            public Command(Action<object> execute) { _execute = execute; }
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) => true;
            public void Execute(object parameter) => _execute(parameter);
        }
    }
}
