/*
 * Start result codes. Success is 0 and every failure is negative, grouped into ranges: -1 and -2,
 * -1002 to -1008, -1101, and -9999. A test for a value below 0 therefore catches every named
 * error.
 */
namespace WirelessAudio.DMS.Server.Enums
{
	public enum ServerStartResult
	{
		Success										= 0,
		AudioFileDoesntExistError					= -1,
		DMServerAlreadyRunningError					= -2,

		WiFiIsNotConnectedError						= -1002,
		DMServerIsNotInitializedError				= -1003,
		InternalFileDirectoryAddError				= -1004,
		InternalNullParameterError					= -1005,
		InternalWebServerError						= -1006,
		InternalDMServerDeviceError					= -1007,
		UuidIsNotSetError							= -1008,

		DataBaseError								= -1101,

		DMS_Start_Raised_Exception					= -9999
	}
}
