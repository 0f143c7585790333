/*
 * Base list item that carries selection commands, a checked flag, a category, an id and a
 * highlight string for binding. IsChecked, Category and Id raise property change notifications
 * through the inherited OnPropertyChanged. The two commands and Highlight are stored without
 * notification, so a bound view is not told when they change.
 */
using System.Windows.Input;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Services.Amazon.Models
{
   public class BaseItem : ViewModelBase, System.IDisposable
   {
      #region Methods

      /// <summary>
      /// Empty constructor
      /// </summary>
      public BaseItem() { }

      /// <summary>
      /// Dispose method
      /// </summary>
      public void Dispose()
      {
      }

      #endregion

      #region Properties

      public ICommand ItemSelectCommand
      {
         get
         {
            return this._itemSelectCommand;
         }
         set
         {
            this._itemSelectCommand = value;
         }
      }

      public ICommand InternalItemSelectCommand
      {
         get
         {
            return this._internalItemSelectCommand;
         }
         set
         {
            this._internalItemSelectCommand = value;
         }
      }
      
      public bool IsChecked
      {
         get
         {
            return this._isChecked;
         }
         set
         {
            this._isChecked = value;
            // Raised on every set, even when the value is the same.
            this.OnPropertyChanged("IsChecked");
         }
      }

      public string Category
      {
         get
         {
            return this._category;
         }
         set
         {
           // Null or empty input is replaced by the Amazon_No_Name resource, so Category is never
           // empty after a set; before any set it holds the initial empty string.
           if(!string.IsNullOrEmpty(value))
           {
              this._category = value;
           }
           else
           {
              this._category = WirelessAudio.Resources.Common.Amazon_No_Name;
           }
            this.OnPropertyChanged("Category");
         }
      }

      public string Id
      {
         get
         {
            return this._id;
         }
         set
         {
            // Accepts any value, including null or empty, unlike Category.
            this._id = value;
            this.OnPropertyChanged("Id");
         }
      }

      public string Highlight
      {
         get
         {
            return this._highlight;
         }
         set
         {
            this._highlight = value;
         }
      }

      #endregion

      #region Fileds

      ICommand _itemSelectCommand = null;
      ICommand _internalItemSelectCommand = null;
      bool _isChecked = false;
      string _category = string.Empty;
      string _id = string.Empty;
      string _highlight = string.Empty;

      #endregion
   }
}
