/*
 * All combines 0|1|2, which gives 3, so it equals InFolder|InItunesDB.
 */
namespace WirelessAudio.DMS.Server.Enums
{
    public enum RegisterContentsType
    {
        Nothing = 0,
        InFolder = 1,
        InItunesDB = 2,
        All = Nothing | InFolder | InItunesDB
    }
}
