using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Models.SourceModels.MyPc.Songs
{
   public class SongsModel : ModelBase, ISongsModel
   {
      private ObservableCollection<ISong> _songsList;
      
      #region IModel implementation

      public ObservableCollection<ISong> SongsList
      {
         get { return _songsList; }
         private set { _songsList = value; }
      }

      #endregion

      /// <summary>
      /// Creates new SongsModel instance.
      /// </summary>
	   public SongsModel()
	   {
		   SongsList = new ObservableCollection<ISong>();
         SongsList.CollectionChanged += SongsListCollectionChanged;
	   }

      /// <summary>
      /// Called when the list of songs get changed
      /// </summary>
      private void SongsListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         if (e.Action == NotifyCollectionChangedAction.Add)
         {
            foreach (ISong song in e.NewItems)
            {
               song.PropertyChanged += OnSongDataChanged;
            }
         }
      }

      /// <summary>
      /// Called when a song property changes
      /// </summary>
      private void OnSongDataChanged(object sender, PropertyChangedEventArgs e)
      {
         OnModelPropertyChanged(e.PropertyName);
      }

      /// <summary>
      /// Clears songs collection and unsubscribes from property changed event
      /// </summary>
      public void ClearAllSongs()
      {
         foreach (ISong song in SongsList)
         {
            song.PropertyChanged -= OnSongDataChanged;
         }
         SongsList.Clear();
      }

      /// <summary>
      /// Fiers model property changed if songs collection has been updated and need an update.
      /// </summary>
      public void OnSongsListUpdated()
      {
         OnModelPropertyChanged("Songs");
      }
   }
}
