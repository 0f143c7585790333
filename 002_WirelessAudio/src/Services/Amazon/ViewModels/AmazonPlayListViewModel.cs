/*
 * Keeps a streaming play queue as a bindable list of SongItem entries and fills it through
 * requests placed on the communicator's RequestsQueueManager. GetPlayList resets the counters and
 * asks for the first page. ProcessItems then rebuilds the list from the menuitem elements of an
 * XML reply, stores the total count, re-marks the playing track and clears IsBusy.
 * GetNextPageCommand asks for the page that starts at LoadedItems, and PlayCommand sends the Id of
 * CurrentItem. SetCurrent moves the IsPlaying flag and remembers the media id, so the mark comes
 * back each time a page is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using WirelessAudio.Services._Helpers;
using System.Windows;
using System.Windows.Input;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Controllers.Communicators;
using System.Collections.Concurrent;
using WirelessAudio.Services.Amazon.Models;

namespace WirelessAudio.Services.Amazon.ViewModels
{
    public class AmazonPlayListViewModel : ViewModelBase, IDisposable
    {
        private ISpeakerCommunicator _communicator;
        protected ICommand _playCommand = null;
        protected ICommand _getNextPageCommand = null;

        /// <summary>
        /// Page size sent with every playlist request, read through ItemsPerPage.
        /// </summary>
        private int ITEMS_PER_PAGE = 30;

        /// <summary>
        /// Offset for the next page request. ProcessItems adds the number of menuitem entries in
        /// each reply, so it is a running total of server entries read.
        /// </summary>
        private int _loadedItems = 0;
        private int _totalItems = 0;
        private BaseItem _currentItem = null;
       
        private ObservableCollection<BaseItem> _items = new ObservableCollection<BaseItem>();

        /// <summary>
        /// Media id of the playing track, kept across rebuilds so ProcessItems can put the
        /// IsPlaying mark back on a newly created item.
        /// </summary>
        private string _currentMediaId = string.Empty;

        private bool _isBusy = false;

        public AmazonPlayListViewModel(ISpeakerCommunicator communicator)
        {
            _communicator = communicator;
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes every item and empties the list, but keeps the collection itself, so the list
        /// can be filled again afterwards.
        /// </summary>
        public void Dispose()
        {
            if(_items!=null)
            {
                foreach (var item in _items)
                {
                    item.Dispose();
                }
                _items.Clear();
            }
        }

        #endregion

        #region PlaylistCommands

        /// <summary>
        /// Ignores the command parameter and plays CurrentItem. Its Id holds the contentid text,
        /// which Convert.ToInt32 turns into the integer for SetPlayCpPlaylistTrack: "12" becomes
        /// 12, and non-numeric text throws FormatException.
        /// </summary>
        protected virtual void PlayCommandExecute(object parameter)
        {
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.SetPlayCpPlaylistTrack(Convert.ToInt32(_currentItem.Id)), ActionPriority.Normal, false);
        }

        private void GetNextPageCommandExecute(object parameter)
        {
            IsBusy = true;
            // Requests ItemsPerPage entries starting at the loaded count; after a reply that kept
            // 30 items, the next request starts at offset 30.
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.GetCpPlayerPlaylist(_loadedItems, ItemsPerPage), ActionPriority.Normal, false);
            
        }
       
        #endregion

        #region MainMethods


        public void GetPlayList() 
        {
            IsBusy = true;
            // Clears the list and counters before the first-page request, so stale entries are not
            // shown while it is pending. Title is raised because it is derived from the item
            // count.
            _items.Clear();
            _loadedItems = 0;
            _totalItems = 0;
            OnPropertyChanged("Title");
            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryAmazon.GetCpPlayerPlaylist(0, ItemsPerPage), ActionPriority.Normal, false);

        }
       
        public void ProcessItems(XElement e)
        {
            IEnumerable<XElement> Items = e.Descendants("menuitem").Select(obj => obj);
            
            // Replaces the list rather than appending to it, so each reply shows only its own
            // page.
            _items.Clear();             

            foreach (XElement state in Items)
            {
                 // Get Elements
                var song = XmlServiceHelper.GetElementValue(state, "title");                   
                var artist = XmlServiceHelper.GetElementValue(state, "artist");                   
                var mediaId = XmlServiceHelper.GetElementValue(state, "mediaid");                 
                var trackId = XmlServiceHelper.GetElementValue(state, "contentid");

                // Add item at the end of the list
                if (!string.IsNullOrEmpty(trackId))
                {
                    // Entries with an empty or missing contentid were skipped above, so every
                    // listed item has an Id for PlayCommand. All items share the single
                    // PlayCommand instance.
                    _items.Add(new SongItem()
                    {
                        Thumbnail = null,
                        Song = song,
                        Artist = artist,
                        MediaId = mediaId,
                        Id = trackId,
                        ItemSelectCommand = PlayCommand
                        
                    });
                }
            }

            // For example, a reply with 30 menuitems of which 2 lack a contentid leaves 28 items.
            // LoadedItems still grows by 30, so the next page request starts after all of them.
            _loadedItems += Items.Count();
            TotalListCount = XmlServiceHelper.GetIntValue(e, "totallistcount");
            // Reapplies the playing mark, because the items were just recreated.
            SetCurrent(_currentMediaId);
            OnPropertyChanged("Title");
            OnPropertyChanged("ListItems");
            IsBusy = false;


        }

        public void SetCurrent(string mediaId)
        {
            // The lambdas read SongItem members directly, so every entry must be a SongItem, which
            // ProcessItems ensures. Only the first item flagged as playing is cleared.
            BaseItem oldState = _items.FirstOrDefault(obj => (obj as SongItem).IsPlaying);
            if(oldState is SongItem)
            {
                (oldState as SongItem).IsPlaying = false;
            }
            BaseItem newState = _items.FirstOrDefault(obj => (obj as SongItem).MediaId == mediaId);

            if (newState is SongItem)
            {
                (newState as SongItem).IsPlaying = true;
            }
            // Stored even when no item matches, so a track on a later page gets marked once that
            // page is processed.
            CurrentMediaId = mediaId;
        }

        #endregion
        #region properties

        public ICommand PlayCommand
        {
            get
            {
                return _playCommand ?? (_playCommand = new RelayCommand(
                  PlayCommandExecute, e => _currentItem != null));
            }
        }

        public ICommand GetNextPageCommand
        {
            get
            {
                return _getNextPageCommand ?? (_getNextPageCommand = new RelayCommand(
                GetNextPageCommandExecute, e=>true));
            }
        }

        public string Title
        {
            // Counts only the current page's items. Collection changes do not raise Title, so the
            // methods above raise it themselves.
            get { return string.Format(Resources.Common.Amazon_Playlist_Count, _items.Count()); }
        }

        public int ItemsPerPage
        {
            get { return ITEMS_PER_PAGE; }
        }

        public int LoadedItems
        {
            get { return _loadedItems; }
        }

        public int TotalListCount
        {
            get { return _totalItems; }
            set { _totalItems = value; OnPropertyChanged("TotalListCount"); }
        }

        public BaseItem CurrentItem
        {
            get { return _currentItem; }
            set { _currentItem = value; OnPropertyChanged("CurrentItem"); }
        }

        public ObservableCollection<BaseItem> ListItems
        {
            get { return _items; }
            
        }

        public string CurrentMediaId
        {
            get { return _currentMediaId; }
            set { _currentMediaId = value; OnPropertyChanged("CurrentMediaId"); }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; OnPropertyChanged("IsBusy"); }
        }
        #endregion
    }
}
