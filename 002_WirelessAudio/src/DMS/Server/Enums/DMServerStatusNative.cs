/*
 * Two states: NStopped is 0 and NRunning is 1. The default is NStopped.
 */
namespace WirelessAudio.DMS.Server.Enums
{
    public enum DMServerStatusNative
    {
        NStopped, 
        NRunning
    }
}
