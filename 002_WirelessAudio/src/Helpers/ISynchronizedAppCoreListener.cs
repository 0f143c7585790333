/*
 * Discovery callbacks. Discovered and HubDiscovered take a CancellationToken that the work they
 * start can observe. UnDiscovered and RemoveAllDevices take no token.
 */
using System.Threading;
using AppCoreSpace;

namespace WirelessAudio.Helpers
{
    public interface ISynchronizedAppCoreListener
    {
        void Discovered(DeviceInfo coreDevice, CancellationToken cancelToken);
        void UnDiscovered(DeviceInfo coreDevice);
        void HubDiscovered(DeviceInfo coreDevice, CancellationToken cancelToken);
        void RemoveAllDevices();
    }
}
