/*
 * The "Charts" folder of Deezer's What's Hot menu.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.Deezer.Models
{
    public class ChartsListItem : DefaultListItem
    {
        public ChartsListItem(XElement item, ICommand itemSelectCommand)
            : base(item, itemSelectCommand)
        {
        }
    }
}
