/*
 * Radio entry that also carries tags from the item's tags element; the base constructor gets no
 * play or check command, so selecting a mix only updates IsSelected.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.GlobalSearch.Models
{
    public class MixListItem : RadioListItem
    {
	  #region

	  public MixListItem(XElement item, ICommand itemSelectCommand) : base(item, itemSelectCommand)
        {
            _tags = XmlServiceHelper.GetElementValue(item, "tags");
        }

	  private string _tags;

        public string Tags
        {
            get { return _tags; }
            set { _tags = value;
                OnPropertyChanged("Tags");
            }
        }
        #endregion
    }
}
