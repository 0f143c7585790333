/*
 * A folder row whose PlayFolderCommand lists the folder's entire contents through the library
 * controller. When the first entry has type 2, it requests folder playback starting at that
 * entry's browse id, sent through the service view model. Folders with fewer than two entries, or
 * whose first entry has another type, send nothing.
 */
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.DMS.Controller;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase;

using DMSLibWrapper;

namespace WirelessAudio.Services.MyPC.Models
{
    class MyPcFolderListItem : MyPcBaseMusicListItem
    {

        private ICommand _playFolderCommand;



        public MyPcFolderListItem(ServiceBaseViewModel serviceBaseViewModel, string objectId, string dmsUid)
            : base(serviceBaseViewModel, objectId, dmsUid)
        {
        }

        public ICommand PlayFolderCommand
        {
            get
            {
                return _playFolderCommand ?? (_playFolderCommand = new RelayCommand(e =>
                {
                    PlayFolderExecute();
                }));

            }
        }


        private void PlayFolderExecute()
        {
            
            
            // get all objects in the folder
            LMC_Info info = DmsServerController.Instance.LMC_GetContentsOfFolder(_objectId, 0, int.MaxValue);

            // Needs at least two entries, so a folder holding a single entry is not played.
            if (info != null && info.count > 1)
            {
                // first object is always an item if there are more than 1 objects, try the first item

                LMC_ObjectInfo firstObject = info.lmcList[0];
                // The object is cast to LMC_ItemInfo only after this type check.
                if (firstObject.type == 2)
                {
                    // Unlike single-song play, this request passes no play index.
                    string req = RequestsFactoryDms.SetFolderPlaybackControl(_dmsUid, _objectId, ((LMC_ItemInfo)firstObject.@object).browseID);
                    _serviceBaseViewModel.SendRequest(req, ActionPriority.Normal , false );
                }
                
            }
        }


    }
}
