/*
 * Stop result codes: Success is 0, and the failures are -1, -8 and -9.
 */
namespace WirelessAudio.DMS.Server.Enums
{
    public enum ServerStopResult
    {
		Success		   = 0,
		Error		   = -1,
		ErrorServerStatus= -8,
        Exception      = -9,
    }
}
