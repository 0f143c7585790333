/*
 * Six server states valued 0 to 5, in declared order. The default value is Stopped.
 */
namespace WirelessAudio.DMS.Server.Enums
{
	public enum DMSServerStatus
	{
		Stopped, 
		Running, 
		Starting, 
		Stopping, 
		Refreshing,
		Closing
	}
}
