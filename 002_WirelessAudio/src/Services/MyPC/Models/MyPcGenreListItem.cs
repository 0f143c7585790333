/*
 * Plays a genre as a folder: PlayGenreCommand fetches the genre's contents through
 * DmsServerController. Only for a single returned entry of type 2 does it send
 * SetFolderPlaybackControl with the DMS uid, this genre's object id and the entry's browse id.
 */
using DMSLibWrapper;
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.DMS.Controller;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services.MyPC.Models
{
    public class MyPcGenreListItem : MyPcBaseMusicListItem
    {
        private ICommand _playGenreCommand;
        public MyPcGenreListItem(ServiceBaseViewModel serviceBaseViewModel, string objectId, string dmsUid)
            : base(serviceBaseViewModel, objectId, dmsUid)
        { 
        }


        public ICommand PlayGenreCommand
        {
            get
            {
                // The command is created on the first get, and the same instance is returned
                // afterwards.
                return _playGenreCommand ?? (_playGenreCommand = new RelayCommand(e =>
                {
                    PlayGenreExecute();

                }));
            }
        }
        private void PlayGenreExecute()
        {
            LMC_Info browsInfo = DmsServerController.Instance.LMC_GetContentsOfGenre(_objectId, 0, 1);
            if (browsInfo != null && browsInfo.count == 1)
            {
                LMC_ObjectInfo object1 = browsInfo.lmcList[0];
                if (object1.type == 2)
                {

                    // Sent at normal priority; the cast requires the entry's object to be an
                    // LMC_ItemInfo.
                    _serviceBaseViewModel.SendRequest(RequestsFactoryDms.SetFolderPlaybackControl(_dmsUid, _objectId, ((LMC_ItemInfo)object1.@object).browseID), ActionPriority.Normal, false);
                }
            }
        }
    }


}
