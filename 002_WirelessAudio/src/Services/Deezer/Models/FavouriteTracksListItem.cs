/*
 * The "Favourite tracks" folder of Deezer's library menu; it can be played at once from its
 * context menu.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.Deezer.Models
{
    public class FavouriteTracksListItem : DefaultListItem
    {
        private ICommand _rightClickPlayCommand;

        public FavouriteTracksListItem(XElement item, ICommand itemSelectCommand, ICommand rightClickPlayCommand)
            : base(item, itemSelectCommand)
        {
            _rightClickPlayCommand = rightClickPlayCommand;
        }

        public ICommand RightClickPlayCommand
        {
            get { return _rightClickPlayCommand; }
        }
    }
}
