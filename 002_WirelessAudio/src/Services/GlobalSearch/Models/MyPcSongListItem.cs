/*
 * Song row in PC search results that plays the song from its parent container and then registers
 * itself with MyPcPlaylists for the search queue.
 */
using System.Windows;
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._PlayerViewModels;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services.MyPC.ViewModels;

namespace WirelessAudio.Services.GlobalSearch.Models
{
    public class MyPcSongListItem : MyPcBaseMusicListItem
    {
	  #region

	  private string _parentId = string.Empty;
	  public ICommand CreatePlaylistCommand { get; set; }

	  public MyPcSongListItem(ServiceBaseViewModel serviceBaseViewModel, string objectId, string dmsUid, string parentId)
		: base(serviceBaseViewModel, objectId, dmsUid)
	   {
		// A null or empty parent id falls back to "songs".
		_parentId = string.IsNullOrEmpty(parentId)? "songs":parentId;
	   }

        public string ParentId
        {
            get { return _parentId; }
        }



        private void PlaySongExecute()
        {
            // Uses this class's parent id rather than ParentId1 as the base version does; the
            // queue update runs after the request is handed to SendRequest.
            _serviceBaseViewModel.SendRequest(RequestsFactoryDms.SetFolderPlaybackControl(_dmsUid, _parentId, _objectId, PlayIndex), ActionPriority.Normal, false);
		  MyPcPlaylists.Instance.SetQueueListSearch(this);
        }

	   #endregion

	   private ICommand _itemSelectCommand;

	   public override ICommand ItemSelectCommand
	   {
		  get
		  {
			 // Cached after first read and executable only while a view model is present;
			 // assigning a new command notifies bindings.
			 return _itemSelectCommand ?? (_itemSelectCommand = new RelayCommand(
				                               (e) =>
				                               {
					                               PlaySongExecute();
				                               },
				                               (p) => _serviceBaseViewModel != null));
		  }
		  set
		  {
			 _itemSelectCommand = value;
			 OnPropertyChanged("ItemSelectCommand");
		  }
	   }

    }
}
