/*
 * The "Radio" menu of Deezer: folders of radio channels, each channel plays when chosen.
 */
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services.Deezer.ViewModels
{
    public class DeezerRadioMenuItem : BaseMenuItem
    {
        public DeezerRadioMenuItem(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }
    }
}
