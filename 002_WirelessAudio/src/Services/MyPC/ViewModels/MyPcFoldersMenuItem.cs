/*
 * Browses the PC library's folder tree one level at a time. Each load fills ListItems with a
 * folder's subfolders first, each wired to the open-folder command, and then its tracks. A
 * dictionary used as a path stack maps each folder id, from the root "folder" down to the open
 * one, to its title. Opening a folder pushes an entry. Going up drops the last entry and reloads
 * whatever entry is then last. Refresh and path refresh reload the current folder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DMSLibWrapper;
using WirelessAudio.DMS.Controller;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.DMS.Models;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services.MyPC.Models;

using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services.MyPC.ViewModels
{
    public class MyPcFoldersMenuItem : MyPcBaseMenuItem
    {
        #region Fields

        ICommand _getUpperFolderCommand;
        ICommand _openFolderCommand;

        /// <summary>
        /// Path stack from root to the open folder; its last enumerated entry is treated as the
        /// open folder. GetUpperFolder only removes entries while more than one remains, so the
        /// seeded root entry stays.
        /// </summary>
        Dictionary<string, string> _foldersDict =   new Dictionary<string, string> { { "folder", "folder" } }; 

        #endregion

        #region Constructors

        public MyPcFoldersMenuItem(ServiceBaseViewModel serviceBaseViewModel, string dmsUid, string displayName)
            :base(serviceBaseViewModel, dmsUid, displayName)
        {
           _currentParentId = "folder";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Makes id the current folder and rebuilds ListItems. It adds containers from the folder
        /// list first, then item entries from the folder contents. A null result from either call
        /// just skips that part. IsRoot is true only for the id "folder".
        /// </summary>
        private void GetFolderById(string id)
        {
            _currentParentId = id;
            ListItems.Clear();
            LMC_Info container = DmsServerController.Instance.LMC_GetFolderList(id, 0, int.MaxValue);
            if (container != null)
            {
                foreach (LMC_ObjectInfo listItem in container.lmcList)
                {
                    if (listItem.type == (int)LMC_objType.OBJECT_TYPE_CONTAINER)
                    {
                        var song = (LMC_ContainerInfo)listItem.@object;
                        
                        var localSong = ParseContainerObject(song, PcMusicItemType.Folder);
                        localSong.ItemSelectCommand = OpenFolderCommand;
                        ListItems.Add(localSong);
                    }
                }
            }
            // Tracks are numbered separately from folders, so the first track gets play index 0
            // even when folders come before it.
            container = DmsServerController.Instance.LMC_GetContentsOfFolder(id, 0, int.MaxValue);
            if (container != null)
            {
                int i = 0;
                foreach (LMC_ObjectInfo listItem in container.lmcList)
                {
                    if (listItem.type == (int)LMC_objType.OBJECT_TYPE_ITEM)
                    {
                        var song = (LMC_ItemInfo)listItem.@object;
                        var localSong = ParseMusicObject(song, i);
                        ListItems.Add(localSong);
                        i++;
                    }
                }
            }
            IsRoot = _currentParentId == "folder";
        }

        #endregion

        #region Overrided Methods

        /// <summary>
        /// Virtual method to be called by both HasDown || HasLeftRight handlers when activated for the first time
        ///  Example: LoadVolumes, LoadFolders etc..
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            if(!_isLoaded)
            {
                _isLoaded = true;
                GetFolderById("folder");
            }
        }

        /// <summary>
        /// Asks the server to refresh content for the main model's paths and content type, then
        /// reloads the current folder.
        /// </summary>
        protected override void RefreshMusicListFromPath()
        {
            DmsServerController.Instance.RefreshContent(MainModel.Instance.PathsList, MainModel.Instance.ContentType);
            GetFolderById(_currentParentId);
        }

        /// <summary>
        /// While searching, back goes through the base search handling; otherwise it moves one
        /// folder up.
        /// </summary>
        protected override void GetUpperExecute()
        {
            if(IsSearching)
            {
                base.SearchExecute();
                return;
            }
            GetUpperFolder();
        }

        protected override void RefreshMusicListExecute()
        {
            GetFolderById(_currentParentId);
        }

        #endregion

        #region Properties

        public ICommand GetUpperFolderCommand
        {
            get
            {
                if (_getUpperFolderCommand == null)
                    _getUpperFolderCommand = new RelayCommand((e) => { GetUpperFolder(); });
                return _getUpperFolderCommand;
            }
        }

        public ICommand OpenFolderCommand
        {
            get
            {
                if (_openFolderCommand == null)
                    _openFolderCommand = new RelayCommand((e) => { OpenFolderExecute(); });
                return _openFolderCommand;
            }
        }

        /// <summary>
        /// At the root nothing is removed, so going up just reloads the root. Example: with path
        /// folder → A → B, going up removes B, sets A's title as the current parent object and
        /// loads A.
        /// </summary>
        private void GetUpperFolder()
        {
            if (_foldersDict.Count > 1)
            {
                _foldersDict.Remove(_foldersDict.ElementAt(_foldersDict.Count - 1).Key);
            }
            IsAllSelected = false;
            ListItems.Clear();
            LoadedItems = 0;
            _currentParentObject = _foldersDict.ElementAt(_foldersDict.Count - 1).Value;
            GetFolderById(_foldersDict.ElementAt(_foldersDict.Count - 1).Key);
        }

        /// <summary>
        /// An id already on the path is not added again, which keeps the keys unique, but that
        /// folder is still loaded.
        /// </summary>
        private void OpenFolderExecute()
        {
            if (SelectedItem != null)
            {
                CurrentParentObject = SelectedItem.Title;
                if (!_foldersDict.ContainsKey(SelectedItem.ObjectID))
                {
                    _foldersDict.Add(SelectedItem.ObjectID, CurrentParentObject);
                }
                GetFolderById(SelectedItem.ObjectID);
            }
        }

        #endregion
    }
}
