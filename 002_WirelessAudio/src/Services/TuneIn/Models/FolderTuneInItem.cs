using System.Xml.Linq;
using System.Windows.Input;

namespace WirelessAudio.Services.TuneIn.Models
{
    using WirelessAudio.Services._Helpers;

    /// <summary>
    /// Radio station item implementation for folder
    /// </summary>
    public class FolderTuneInItem : BaseRadioStation
    {
        private string _highlight = string.Empty;

#region ctor
        /// <summary>
        /// FolderData constructor, initialize model from xml data (memuitem element)
        /// </summary>
        /// <param name="element">Xml element tag menuitem</param>
        public FolderTuneInItem(XElement element, ICommand command)
        {
            StationName = XmlServiceHelper.GetElementValue(element, "title");
            Id = int.Parse(XmlServiceHelper.GetElementValue(element, "contentid"));
            ItemSelectCommand = command;
        }

        /// <summary>
        /// Gets or set highight text
        /// </summary>
        public string Highlight
        {
            get { return _highlight; }
            set
            {
                _highlight = value; 
                OnPropertyChanged("Highlight");
            }
        }
#endregion
    }
}
