/*
 * Drives the shared-folder page. Its commands add or delete folders through modal dialogs, refresh
 * the library, and finish setup by handing control back to MainViewModel. Folder state lives in
 * the shared MainModel, so after each dialog closes the view model re-raises CanAddedFolder and
 * IsRefreshButtonVisibile to update the bindings. It also listens for ContentType changes on
 * MainModel to refresh the same flags.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using MVVM.Base;
using WirelessAudio.DMS.Models;
using WirelessAudio.DMS.View.Windows;
using WirelessAudio.DMS.Server.Enums;
using WirelessAudio.Helpers;
using WirelessAudio.Logging;
using WirelessAudio.Resources;
using WirelessAudio.Services._PlayerViewModels;

namespace WirelessAudio.DMS.ViewModels
{
    public class SharedFoldersViewModel : BaseModel
    {
        #region Fileds
        private ICommand _addSharedFolderCommand;
        private ICommand _radionButtonCheckedCommand;
        private ICommand _showDeleteDialogCommand;
        private ICommand _completeCommand;
        private ICommand _backCommand;
        private ICommand _updateContentsCommand;
        #endregion

        #region Properties

        public ICommand AddSharedFolderCommand
        {
            get { return _addSharedFolderCommand; }
        }

        public ICommand RadionButtonCheckedCommand
        {
            get { return _radionButtonCheckedCommand; }
        }


        public ICommand ShowDeleteDialogCommand
        {
            get { return _showDeleteDialogCommand; }
        }
        public ICommand CompleteCommand 
        {
            get { return _completeCommand; }
        }
        public ICommand BackCommand
        {
            get { return _backCommand; }
        }
        public ICommand RefreshContentsCommand
        {
            get { return _updateContentsCommand; }
            set { _updateContentsCommand = value; }
        }

        public bool IsFoldersEnabled
        {
            get { return true; }
        }

        public void NotifyAddedFolder()
        {
            NotifyPropertyChanged("CanAddedFolder");
        }

        /// <summary>
        /// Caps shared folders at ten: with 9 folders adding is allowed, and at 10 it is not.
        /// IsFoldersEnabled is always true, so the count alone decides.
        /// </summary>
        public bool CanAddedFolder
        {
            get { return IsFoldersEnabled  && Model.FoldersModel.Folders.Count < 10; }
        }

        /// <summary>
        /// Hidden when no folder is shared, which matches the guard in OnRefreshContents.
        /// </summary>
        public bool IsRefreshButtonVisibile
        {
            get { return Model.FoldersModel.Folders.Count > 0; }
        }

        public MainModel Model
        {
            get { return MainModel.Instance; }
        }

        #endregion

        #region Constructor
        public SharedFoldersViewModel()
        {
            _addSharedFolderCommand = new Command(OnAddSharedFolder);
            _completeCommand = new Command(OnComplete);
            _showDeleteDialogCommand = new Command(OnShowDeleteDialog);
            _backCommand = new Command(OnBack);
            _radionButtonCheckedCommand = new Command(OnRadioButtonChecked);
            RefreshContentsCommand = new Command(OnRefreshContents);
            
            NotifyPropertyChanged("IsFoldersEnabled");
            NotifyPropertyChanged("CanAddedFolder");

            
            // Attaching this handler to the MainModel singleton keeps this view model reachable
            // from it for as long as the handler stays attached.
            Model.PropertyChanged += ModelOnPropertyChanged;
        }

        private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "ContentType")
            {
                NotifyPropertyChanged("IsFoldersEnabled");
                NotifyPropertyChanged("CanAddedFolder");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Ignores its argument and always selects all content types, whichever radio button raised
        /// it.
        /// </summary>
        private void OnRadioButtonChecked(object obj)
        {
            MainModel.Instance.ContentType = RegisterContentsType.All;
            
            NotifyPropertyChanged("IsFoldersEnabled");
            NotifyPropertyChanged("CanAddedFolder");
        }

        private void OnRefreshContents(object obj)
        {
            if (Model.FoldersModel.Folders.Count > 0)
            {
                Model.DevicesModel.RefreshContents();
            }
        }

        /// <summary>
        /// Only a FolderModel parameter opens the dialog. The deletion happens inside that dialog,
        /// and the flags are re-raised after it closes whether or not the user confirmed.
        /// </summary>
        private void OnShowDeleteDialog(object obj)
        {
            if (obj is FolderModel)
            {
                var dialog = new DeleteFolderWindow(obj as FolderModel);
                dialog.ShowDialog();
                NotifyPropertyChanged("IsRefreshButtonVisibile");
                NotifyPropertyChanged("CanAddedFolder");
            } 
        }
        
        /// <summary>
        /// If showing the folder browser throws, the browser is closed and the exception message is
        /// shown; the flags are re-raised in either case.
        /// </summary>
        private void OnAddSharedFolder(object obj)
        {
            var folderBrouser = new FolderBrowserWindow();
            try
            {
                folderBrouser.ShowDialog();
            }
            catch(Exception e)
            {
                folderBrouser.Close();
                var mb = new MessageBoxWindow(e.Message);
                mb.ShowDialog();
            }
            
            NotifyPropertyChanged("IsRefreshButtonVisibile");
            NotifyPropertyChanged("CanAddedFolder");
        }
             
        private void OnBack(object obj)
        {
            MainViewModel.Instance.NavigateToSettings();
        }

        /// <summary>
        /// Sets the content type to All, hides to the tray and resets to the settings page before
        /// any refresh. It starts a refresh only when ServerNeedsRestartToApplyChanges is true,
        /// then shows the terms window for an added speaker or on first run. That dialog is modal,
        /// so closing the popup and resetting the player wait until it is dismissed.
        /// </summary>
        private void OnComplete(object obj)
        {
            OnRadioButtonChecked(null);
            
            MainViewModel.Instance.HideMainWindowToTray();
            MainViewModel.Instance.NavigateToSettings();
            if (MainModel.Instance.ServerNeedsRestartToApplyChanges)
            {
                Logger.GetLogger.Debug("Update DB starting");
                Model.DevicesModel.RefreshContents();
            }

            if (MainViewModel.Instance.AddedSpeaker != null || MainViewModel.Instance.IsFirstTime)
            {
                MainViewModel.Instance.showTermWindow();
            }
            PopUpFactory.TransparentWindowClose();

            if (Application.Current != null)
            {
                // FindResource throws when the key is missing; the as cast yields null for a
                // resource of another type, and the check below handles that.
                var speakerLocator = Application.Current.FindResource("SpeakerLocator") as SpeakerLocator;
                if (speakerLocator != null)
                {
                    var player = speakerLocator.CurrentPlayer as MyPcPlayerViewModel;
                    if (player != null)
                    {
                        player.IsBusy = false;
                        player.TrackPosition = 0;
                    }
                }
            }
        }

        #endregion
    }
}
