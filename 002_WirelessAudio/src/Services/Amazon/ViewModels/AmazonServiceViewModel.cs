/*
 * Shows the Amazon browse categories that a speaker reports and keeps one of them selected.
 * SetServices maps the speaker's service elements onto five menu items built in the constructor,
 * stamps each one with the reported id and text, puts them in a fixed order and selects the first.
 * The constructor registers one handler under two message keys. That handler sends incoming list
 * XML to the item whose Name equals the message's "root" value, or to the selected item for search
 * results. Dispose unregisters both keys, then disposes and clears the items that were added.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services.Amazon.ViewModels.Menu;
using WirelessAudio.Resources;

namespace WirelessAudio.Services.Amazon.ViewModels
{
    public class AmazonServiceViewModel : ViewModelBase, IDisposable
    {
        private readonly ISpeakerCommunicator _communicator;

        /// <summary>
        /// Created once and reused by SetServices, so a category reported twice is added as the
        /// same instance twice.
        /// </summary>
        private readonly AmazonPlaylistsMenuItem _amazonPlaylistsMenuItem;
        private readonly AmazonArtistsMenuItem _amazonArtistsMenuItem;
        private readonly AmazonAlbumsMenuItem _amazonAlbumsMenuItem;
        private readonly AmazonSongsMenuItem _amazonSongsMenuItem;
        private readonly AmazonGenresMenuItem _amazonGenresMenuItem;

        private AmazonBaseMenuItem _currentService;
        private ObservableCollection<AmazonBaseMenuItem> _services;

        public AmazonServiceViewModel(ISpeakerCommunicator communicator)
        {
            _communicator = communicator;
            // Both keys go to the same handler because it routes by the "root" value in the XML,
            // not by the key.
            _communicator.Register("AmazonRadioList", new STARelayCommand(OnRadioListEvent));
            _communicator.Register("AmazonQueryList", new STARelayCommand(OnRadioListEvent));

            _amazonPlaylistsMenuItem = new AmazonPlaylistsMenuItem(_communicator, Common.Amazon_Playlists);
            _amazonArtistsMenuItem = new AmazonArtistsMenuItem(_communicator, Common.Amazon_Artists);
            _amazonAlbumsMenuItem = new AmazonAlbumsMenuItem(_communicator, Common.Amazon_Albums);
            _amazonSongsMenuItem = new AmazonSongsMenuItem(_communicator, Common.Amazon_Songs);
            _amazonGenresMenuItem = new AmazonGenresMenuItem(_communicator, Common.Amazon_Genres);

            // Starts empty and is filled only by SetServices.
            _services = new ObservableCollection<AmazonBaseMenuItem>();
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            if (_communicator != null)
            {
                _communicator.UnRegister("AmazonRadioList");
                _communicator.UnRegister("AmazonQueryList");
            }

            if (_services != null)
            {
                foreach (var amazonBaseMenuItem in _services)
                {
                    amazonBaseMenuItem.Dispose();
                }
                _services.Clear();
            }
        }

        #endregion

        public AmazonBaseMenuItem CurrentService
        {
            get
            {
                return _currentService;
            }
            set
            {
                // The previous item's content is reset before the new item loads. Setting the same
                // item again resets it and then reloads it.
                if (_currentService != null)
                {
                    _currentService.ResetServiceContent();
                }
                _currentService = value;
                if (_currentService != null)
                {
                    _currentService.GetServiceContent();
                }
                OnPropertyChanged("CurrentService");
            }
        }

        public ObservableCollection<AmazonBaseMenuItem> Services
        {
            get { return _services; }
        }

        /// <summary>
        /// A parameter that is not an XElement is ignored. A message whose root matches no item, or
        /// a search message when nothing is selected, is dropped.
        /// </summary>
        private void OnRadioListEvent(object parameter)
        {
            var eElement = parameter as XElement;

            if (eElement != null)
            {
                AmazonBaseMenuItem mi = null;
                var root = XmlServiceHelper.GetElementValue(eElement, "root");
                if (root != "Search")
                {
                    // Name comes from the trimmed "text" attribute in SetServices, so root must
                    // match it exactly, e.g. "Albums".
                    mi = _services.FirstOrDefault(obj => obj.Name == root);
                }
                else
                {
                    // Search results belong to no fixed category, so they go to whichever item is
                    // selected.
                    mi = _currentService;
                }

                if (mi != null)
                {
                    mi.ProcessRadioList(eElement);
                }
            }
        }

        public void SetServices(IEnumerable<XElement> services)
        {
            foreach (var element in services)
            {
                // First() throws InvalidOperationException if the attribute is missing. Trimming
                // lets " Songs " match its case.
                var serviceId = element.Attributes("id").First().Value.Trim();
                var serviceName = element.Attributes("text").First().Value.Trim();
                switch (serviceName)
                {
                    case "Playlists":
                        _services.Add(_amazonPlaylistsMenuItem);
                        break;
                    case "Artists":
                        _services.Add(_amazonArtistsMenuItem);
                        break;
                    case "Albums":
                        _services.Add(_amazonAlbumsMenuItem);
                        break;
                    case "Songs":
                        _services.Add(_amazonSongsMenuItem);
                        break;
                    case "Genres":
                        _services.Add(_amazonGenresMenuItem);
                        break;
                    default:
                        // Inside the switch, continue moves on to the next element, so unknown
                        // names skip the Id/Name stamping below.
                        continue;
                }

                // The item just added is always the last one, so Count - 1 addresses it.
                _services[_services.Count - 1].Id = serviceId;
                _services[_services.Count - 1].Name = serviceName;
            }

            if (_services.Count > 0)
            {
                // Each present item is moved to the next free slot in turn: Songs, Playlists,
                // Albums, Artists, Genres. For example, [Artists, Songs, Genres] becomes [Songs,
                // Artists, Genres].
                var index = -1;
                var position = 0;

                index = _services.IndexOf(_amazonSongsMenuItem);
                if (index >= 0) _services.Move(index, position++);
                index = _services.IndexOf(_amazonPlaylistsMenuItem);
                if (index >= 0) _services.Move(index, position++);
                index = _services.IndexOf(_amazonAlbumsMenuItem);
                if (index >= 0) _services.Move(index, position++);
                index = _services.IndexOf(_amazonArtistsMenuItem);
                if (index >= 0) _services.Move(index, position++);
                index = _services.IndexOf(_amazonGenresMenuItem);
                if (index >= 0) _services.Move(index, position++);

                // The list is not cleared first, so a second call appends. Going through the
                // setter resets any earlier selection and loads the first item's content.
                CurrentService = _services[0];
            }
        }
    }
}
