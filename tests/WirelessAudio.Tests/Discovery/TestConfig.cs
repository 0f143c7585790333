using System;
using System.Runtime.CompilerServices;

namespace WirelessAudio.Tests.Discovery
{
    /// <summary>
    /// The test host is not the program whose .config ConfigurationManager reads: point it at this
    /// assembly's own (App.config: the stand-ins' hosts and a short poll interval) before any read.
    /// </summary>
    internal static class TestConfig
    {
        [ModuleInitializer]
        internal static void UseTestAssemblyConfig()
        {
            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", typeof(TestConfig).Assembly.Location + ".config");
        }
    }
}
