/*
 * Three start options valued 0, 1 and 2. default(ServerStart) is Only.
 */
namespace WirelessAudio.DMS.Server.Enums
{
    public enum ServerStart
    {
        Only,
        BeforeAddContents,
        AfterAddContents
    }
}
