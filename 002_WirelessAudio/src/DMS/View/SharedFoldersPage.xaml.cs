/*
 * Code-behind for the shared-folder page. A button opens the Windows Forms folder picker, and the
 * chosen path is checked, added to MainModel's folders model, and reported to the page's view
 * model so it updates the add button. Rejected choices are reported in a notice dialog.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using WirelessAudio.DMS.Models;
using WirelessAudio.DMS.View.Windows;
using WirelessAudio.DMS.ViewModels;
using WirelessAudio.Resources;
using DialogResult = System.Windows.Forms.DialogResult;
using WirelessAudio.DMS.Resources;

namespace WirelessAudio.DMS.View
{
    public partial class SharedFolderPage : Page
    {
        public SharedFoldersViewModel sfVM;
        #region ctor
        public SharedFolderPage()
        {
            InitializeComponent();
        } 
        #endregion

        #region Event Handlers

        private MessageBoxWindow _messageBoxWindow = null;
        
        private void btnSelectFolder_Click(object sender, RoutedEventArgs e)
        {
            var strPath = GetFolderName(DMSResource.addaSharedFolder);
            if (strPath != null)
                OnDone(strPath);
        }

        private void OnDone(string SelectedPath)
        {
            // Null or empty paths are ignored; a path that no longer exists gets a not-exists
            // message instead of being added.
            if (string.IsNullOrEmpty(SelectedPath))
                return;

            if (!Directory.Exists(SelectedPath))
            {
                _messageBoxWindow = new MessageBoxWindow(DMSResource.directoryDoesNotExist);
                _messageBoxWindow.ShowDialog();
            }
            else
            {
                // CanAddedFolder is re-raised whatever AddFolder returns. The results -1 and -2
                // each show their own notice, and any other result adds silently.
                var addingFolderResult = MainModel.Instance.FoldersModel.AddFolder(new FolderModel(SelectedPath));
                sfVM = DataContext as SharedFoldersViewModel;
                sfVM.NotifyAddedFolder();
                if (addingFolderResult == -1)
                {
                    new MessageBoxWindow(DMSResource.AddExistengFolder, DMSResource.notice).ShowDialog();
                    SelectedPath = string.Empty;
                }

                // there is folder in the upper directory
                if (addingFolderResult == -2)
                {
                    new MessageBoxWindow(DMSResource.UpperFolderExist, DMSResource.notice).ShowDialog();
                    SelectedPath = string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns null on cancel or on any exception from the dialog, so the click handler treats
        /// a failure like a cancel.
        /// </summary>
        public static string GetFolderName(string message)
        {
            try
            {
                string folderName = null;

                // The using block disposes the dialog's Windows Forms resources even when
                // ShowDialog throws.
                using (var dlg = new FolderBrowserDialog
                {
                    Description = message

                })
                {
                    DialogResult result = dlg.ShowDialog();
                    if (DialogResult.OK == result)
                    {
                        folderName = dlg.SelectedPath;
                    }
                }
                return folderName;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion
    }
}
