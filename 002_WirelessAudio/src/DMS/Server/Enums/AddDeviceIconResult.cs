/*
 * Success is 0 and Error is -1, so the default value is Success.
 */
namespace WirelessAudio.DMS.Server.Enums
{
	public enum AddDeviceIconResult
	{
		Success = 0,
		Error = -1
	}
}
