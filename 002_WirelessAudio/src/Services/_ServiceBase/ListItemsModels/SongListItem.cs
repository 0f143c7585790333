/*
 * Adds a buy link, read from the song element, to a track row, plus a command that opens that link
 * with the system's default handler.
 */
using System;
using System.Xml.Linq;
using WirelessAudio.PrimitivesMVVM;
using System.Windows.Input;
using System.Diagnostics;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.Services._ServiceBase.ListItemsModels
{
    public class SongListItem : TrackListItem
    {
        string _buylink;
        ICommand _buySongCommand;

        public SongListItem(XElement item, ICommand itemSelectCommand, ICommand RightClickPlayCommand = null) :
            base(item, itemSelectCommand, null, RightClickPlayCommand)
        {
            _buylink = XmlServiceHelper.GetElementValue(item, "buylink");
        }

        public ICommand BuySongCommand
        {
            get
            {
                // Created on first access, then reused for all later bindings.
                return _buySongCommand ?? (_buySongCommand = new STARelayCommand(ExecuteBuySongCommand));
            }
        }
        private void ExecuteBuySongCommand(object obj)
        {
            if (string.IsNullOrEmpty(_buylink))
            {
                return;
            }

            Uri buyUri;
            // Only absolute http or https URIs get through. Relative links, other schemes such as
            // file or mailto, and text that cannot be parsed are dropped without any message.
            if (!Uri.TryCreate(_buylink, UriKind.Absolute, out buyUri)
                || (buyUri.Scheme != Uri.UriSchemeHttp && buyUri.Scheme != Uri.UriSchemeHttps))
            {
                return;
            }

            // On .NET Framework, ProcessStartInfo uses the shell by default, so the URL opens in
            // the registered browser.
            Process.Start(new ProcessStartInfo(buyUri.AbsoluteUri));
        }
    }
}
