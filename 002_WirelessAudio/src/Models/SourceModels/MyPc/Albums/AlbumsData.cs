/*
 * Holds two album lists and changes them only through its add and clear methods, which share one
 * lock. Each add raises a change notification naming the list it touched, while the clears raise
 * none. Bulk adds take a List and ignore null or empty input. The getters return the live lists
 * without taking the lock.
 */
using System.Collections.Generic;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models.SourceModels.MyPc.Albums
{
    internal class AlbumsData : ModelBase, IAlbumsData
    {
        #region props
        private List<IAlbum> _albumsList;
        private List<IAlbum> _albumSongList;

        #endregion

        #region constructors
        public AlbumsData()
        {
            AlbumsList = new List<IAlbum>();
            AlbumSongList = new List<IAlbum>();

        }

        #endregion

        #region Implementation of IAlbumsData
        public List<IAlbum> AlbumsList
        {
            get
            {
                return _albumsList;
            }
            private set { _albumsList = value; }
        }
        public List<IAlbum> AlbumSongList
        {
            get
            {
                return _albumSongList;
            }
            private set { _albumSongList = value; }
        }
        /// <summary>
        /// One lock guards changes to both lists, so an add to AlbumsList waits on a concurrent
        /// clear of AlbumSongList.
        /// </summary>
        private readonly object syncObject = new object();
        public void AddAlbumItem(IAlbum item)
        {
            lock (syncObject)
            {
                AlbumsList.Add(item);
            }
            // The notification is raised after the lock is released, so handlers run without
            // holding syncObject.
            OnModelPropertyChanged("AlbumsList");
        }

        public void AddAlbumSongItem(IAlbum item)
        {
            lock (syncObject)
            {
                AlbumSongList.Add(item);
            }
            OnModelPropertyChanged("AlbumSongList");
        }

        /// <summary>
        /// Raises no notification, so observers see the emptied list only when a later add
        /// notifies.
        /// </summary>
        public void ClearAlbumsList()
        {
            lock (syncObject)
            {
                AlbumsList.Clear();
            }
        }
        public void ClearAlbumSongList()
        {
            lock (syncObject)
            {
                AlbumSongList.Clear();
            }
        }

        public void AddRangeAlbumItems(List<IAlbum> items)
        {
            // With null or zero items, nothing is added and no notification is sent. For example,
            // three items give one AddRange call and one notification.
            if (items != null && items.Count > 0)
            {
                lock (syncObject)
                {
                    AlbumsList.AddRange(items);
                }
                OnModelPropertyChanged("AlbumsList");
            }
        }

        public void AddRangeAlbumSongItems(List<IAlbum> items)
        {
            if (items != null && items.Count > 0)
            {
                lock (syncObject)
                {
                    AlbumSongList.AddRange(items);
                }
                OnModelPropertyChanged("AlbumSongList");
            }
        }

        #endregion
    }
}
