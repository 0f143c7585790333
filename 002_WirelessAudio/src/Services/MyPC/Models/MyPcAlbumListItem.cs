/*
 * Plays an album as a folder: PlayAlbumCommand asks DmsServerController for the album's contents.
 * When the lookup returns exactly one entry of type 2, it sends a SetFolderPlaybackControl request
 * built from this item's DMS uid, its object id and that entry's browse id.
 */
using DMSLibWrapper;
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.DMS.Controller;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services.MyPC.Models
{
    public class MyPcAlbumListItem : MyPcBaseMusicListItem
    {
        private ICommand _playAlbumCommand;
        public MyPcAlbumListItem(ServiceBaseViewModel serviceBaseViewModel, string objectId, string dmsUid)
            : base(serviceBaseViewModel, objectId, dmsUid)
        { 
        }


        public ICommand PlayAlbumCommand
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command.
                return _playAlbumCommand ?? (_playAlbumCommand = new RelayCommand(e =>
                {
                    PlayAlbumExecute();

                }));
            }
        }

        private void PlayAlbumExecute()
        {
            LMC_Info browsInfo = DmsServerController.Instance.LMC_GetContentsOfAlbum(ObjectID, 0, 1);
            if (browsInfo != null && browsInfo.count == 1)
            {
                LMC_ObjectInfo object1 = browsInfo.lmcList[0];
                if (object1.type == 2)
                {

                    // The cast assumes a type-2 entry carries an LMC_ItemInfo; any other object
                    // type throws InvalidCastException.
                    _serviceBaseViewModel.SendRequest(RequestsFactoryDms.SetFolderPlaybackControl(_dmsUid, _objectId, ((LMC_ItemInfo)object1.@object).browseID), ActionPriority.Normal, false);
                }
            }
        }
    }


}
