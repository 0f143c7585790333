/*
 * Names of the menuitem "type" values of a CPM list reply that a service search sorts into groups.
 */
namespace WirelessAudio.Services._ServiceBase.MenuItems
{
    public class Service
    {
        public enum ListItemTypes
        {
            Track = 1,
            Artist = 3,
            Album = 4
        }
    }
}
