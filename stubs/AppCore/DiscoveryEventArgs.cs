// Replaces the UPnP discovery library: the device a discovered/undiscovered event is about.
using System;

namespace AppCoreSpace
{
    public class DiscoveryEventArgs : EventArgs
    {
        public DiscoveryEventArgs(DeviceInfo device)
        {
            Device = device;
        }

        public DeviceInfo Device { get; private set; }
    }
}
