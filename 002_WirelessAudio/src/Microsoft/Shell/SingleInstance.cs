/*
 * Keeps one instance of the application per user. The first instance owns a named mutex and
 * listens on a named pipe; a later instance finds the mutex taken, sends its command line over
 * the pipe and quits. The first instance hands the received arguments to the application's
 * SignalExternalCommandLineArgs on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Microsoft.Shell
{
    /// <summary>
    /// The application that receives the command line of a later instance.
    /// </summary>
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    /// <summary>
    /// Window messages named by the native helpers.
    /// </summary>
    internal enum WM
    {
        NULL = 0x0000
    }

    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private const string ChannelNameSuffix = ":SingleInstanceChannel";

        private static Mutex _singleInstanceMutex;
        private static string _channelName;

        /// <summary>
        /// True for the first instance (which then listens for later ones); false when another
        /// instance runs already: the command line has then been handed to it.
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string applicationIdentifier = uniqueName + Environment.UserName;
            _channelName = applicationIdentifier + ChannelNameSuffix;

            bool firstInstance;
            _singleInstanceMutex = new Mutex(true, applicationIdentifier, out firstInstance);

            if (firstInstance)
            {
                var listener = new Thread(Listen) { IsBackground = true, Name = "SingleInstance" };
                listener.Start();
            }
            else
            {
                SignalFirstInstance(Environment.GetCommandLineArgs());
            }

            return firstInstance;
        }

        public static void Cleanup()
        {
            if (_singleInstanceMutex != null)
            {
                _singleInstanceMutex.Close();
                _singleInstanceMutex = null;
            }
        }

        private static void SignalFirstInstance(string[] args)
        {
            try
            {
                using (var pipe = new NamedPipeClientStream(".", _channelName, PipeDirection.Out))
                {
                    pipe.Connect(3000);
                    using (var writer = new StreamWriter(pipe))
                    {
                        writer.Write(string.Join("\n", args));
                    }
                }
            }
            catch (Exception)
            {
                // The first instance is not listening (yet): nothing to hand over.
            }
        }

        private static void Listen()
        {
            while (true)
            {
                try
                {
                    using (var pipe = new NamedPipeServerStream(_channelName, PipeDirection.In))
                    {
                        pipe.WaitForConnection();
                        string text;
                        using (var reader = new StreamReader(pipe))
                        {
                            text = reader.ReadToEnd();
                        }

                        var args = new List<string>(text.Split('\n'));
                        var application = Application.Current;
                        if (application != null)
                        {
                            application.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                                ((TApplication)application).SignalExternalCommandLineArgs(args)));
                        }
                    }
                }
                catch (Exception)
                {
                    Thread.Sleep(500);
                }
            }
        }
    }
}
