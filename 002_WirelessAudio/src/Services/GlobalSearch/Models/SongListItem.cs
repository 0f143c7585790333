/*
 * Track row that adds a buy command, which launches the buylink value from the item's XML through
 * Process.Start.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.GlobalSearch.Models
{
    public class SongListItem : TrackListItem
    {
        private string _buylink;
        private ICommand _buySongCommand;

        public SongListItem(XElement item, ICommand itemSelectCommand) : base(item, itemSelectCommand)
        {
            _buylink = XmlServiceHelper.GetElementValue(item, "buylink");
        }

        public ICommand BuySongCommand
        {
            get { return _buySongCommand ?? (_buySongCommand = new STARelayCommand(ExecuteBuySongCommand)); }
        }

        private void ExecuteBuySongCommand(object obj)
        {
            if (string.IsNullOrEmpty(_buylink)) { return; }
            Uri buyUri;
            if (!Uri.TryCreate(_buylink, UriKind.Absolute, out buyUri) || (buyUri.Scheme != Uri.UriSchemeHttp && buyUri.Scheme != Uri.UriSchemeHttps)) { return; }
            Process.Start(new ProcessStartInfo(_buylink));
        }
    }
}
