/*
 * Base of a service's search menu: the query the user types is sent as "SearchQuery" and the reply
 * fills the list like any other menu; the flags tell the view whether the results are a track
 * list, or hold tracks among other rows.
 */
using System.Windows.Input;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Services._ServiceBase.MenuItems
{
    public class SearchMenuItem : BaseMenuItem
    {
        protected string _searchString = string.Empty;
        private bool _isPlayList;
        private bool _hasTracks;
        private ICommand _searchCommand;

        public SearchMenuItem(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }

        public string SearchString
        {
            get { return _searchString; }
            set
            {
                _searchString = value;
                OnPropertyChanged("SearchString");
            }
        }

        public bool IsPlayList
        {
            get { return _isPlayList; }
            set
            {
                _isPlayList = value;
                OnPropertyChanged("IsPlayList");
            }
        }

        public bool HasTracks
        {
            get { return _hasTracks; }
            set
            {
                _hasTracks = value;
                OnPropertyChanged("HasTracks");
            }
        }

        public bool NoResults
        {
            get { return _listItems.Count == 0; }
        }

        public ICommand SearchCommand
        {
            get
            {
                return _searchCommand ?? (_searchCommand = new RelayCommand(
                    p =>
                    {
                        _service.IsBusy = true;
                        _service.SendRequest(CPMRequestFactory.Get("SearchQuery", System.Security.SecurityElement.Escape(_searchString), 0, ItemsPerPage));
                    },
                    p => !string.IsNullOrEmpty(_searchString)));
            }
        }
    }
}
