using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models.SourceModels.MyPc.Albums
{
   public class AlbumsModel : ModelBase, IAlbumsModel
   {
      private ObservableCollection<IAlbum> _albumsList;
      
      #region IModel implementation

      public ObservableCollection<IAlbum> AlbumsList
      {
         get { return _albumsList; }
         private set { _albumsList = value; }
      }

      #endregion

      /// <summary>
      /// Creates new AlbumModel instance.
      /// </summary>
	   public AlbumsModel()
	   {
		   AlbumsList = new ObservableCollection<IAlbum>();
	   }

      /// <summary>
      /// Called when an album property changes
      /// </summary>
      private void OnAlbumChanged(object sender, PropertyChangedEventArgs e)
      {
         OnModelPropertyChanged(e.PropertyName);
      }


      #region IModel implementation

      /// <summary>
      /// Adds new album instance to the collection
      /// </summary>
      public void AddAlbum(IAlbum album)
      {
         if (album != null)
         {
            album.PropertyChanged += OnAlbumChanged;
            AlbumsList.Add(album);
         }
      }

      /// <summary>
      /// Adds new album instance to the collection
      /// </summary>
      public void AddAlbumsRange(IAlbum[] albums)
      {
         if (albums.Length > 0)
         {
            for (var i = 0; i < albums.Length; i++)
            {
               AddAlbum(albums[i]);
            }
         }
      }

      /// <summary>
      /// Adds new album instance to the collection
      /// </summary>
      public void AddAlbumsRange(List<IAlbum> albums)
      {
         foreach (IAlbum a in albums)
         {
            AddAlbum(a);
         }
      }

      /// <summary>
      /// Clears albums collection and unsubscribes from property changed event
      /// </summary>
      public void ClearAlbums()
      {
         foreach (IAlbum album in AlbumsList)
         {
            album.PropertyChanged -= OnAlbumChanged;
         }
         AlbumsList.Clear();
      }
      #endregion

      /// <summary>
      /// Fiers model property changed if albums collection has been updated and need an update.
      /// </summary>
      public void Updataed()
      {
         OnModelPropertyChanged("AlbumsModelChanged");
      }
   }
}
