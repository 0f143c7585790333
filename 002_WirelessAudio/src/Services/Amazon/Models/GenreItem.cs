/*
 * List item that adds a Genre string to the fields of BaseItem.
 */
namespace WirelessAudio.Services.Amazon.Models
{
   public class GenreItem : BaseItem
   {
      #region Methods

      /// <summary>
      /// Empty constructor
      /// </summary>
      public GenreItem() { }

      /// <summary>
      /// Dispose method
      /// </summary>
      new public void Dispose()
      {
         // This Dispose hides BaseItem.Dispose with new, so it runs only when called through a
         // GenreItem reference; it forwards to the base method.
         base.Dispose();
      }

      #endregion

      #region Properties

      public string Genre
      {
         get
         {
            return this._genre;
         }
         set
         {
           // A null or empty genre falls back to Amazon_No_Name, as Category does.
           if(!string.IsNullOrEmpty(value))
           {
              this._genre = value;
           }
           else
           {
              this._genre = WirelessAudio.Resources.Common.Amazon_No_Name;
           }
            this.OnPropertyChanged("Genre");
         }
      }

      #endregion

      #region Fileds

      private string _genre = string.Empty;

      #endregion
   }
}
