/*
 * Albums live in a get-only ObservableCollection. It offers add, two range-add overloads (array or
 * List), clear, and a parameterless Updataed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models.SourceModels.MyPc.Albums
{
    public interface IAlbumsModel : IModelBase
    {
        ObservableCollection<IAlbum> AlbumsList { get; }

        void AddAlbum(IAlbum album);
        void AddAlbumsRange(IAlbum[] albums);
        void AddAlbumsRange(List<IAlbum> albums);
        void ClearAlbums();
        void Updataed();
    }
}
