/*
 * Holds two plain List<IAlbum> lists, AlbumsList and AlbumSongList. Each has its own add,
 * add-range and clear methods. List<T> raises no change events itself.
 */
using System.Collections.Generic;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models.SourceModels.MyPc.Albums
{
    public interface IAlbumsData : IModelBase
    {
        List<IAlbum> AlbumsList { get; }
        List<IAlbum> AlbumSongList { get; }

        void AddAlbumItem(IAlbum item);

        void AddRangeAlbumItems(List<IAlbum> items);

        void ClearAlbumsList();

        void AddAlbumSongItem(IAlbum item);

        void AddRangeAlbumSongItems(List<IAlbum> items);

        void ClearAlbumSongList();
    }
}
