/*
 * Wraps one directory or drive root for a folder tree. Each constructor first resets to an invalid
 * default. For a usable input it then decides whether the path is a logical drive, stores its
 * DirectoryInfo, and calls Validate, which sets Pathway with a trailing backslash, checks that the
 * directory exists, and picks the display text. Subfolders are loaded on the first read of
 * GetSubFolders, skipping hidden and system directories; each child is linked back to this folder,
 * and SubFolderAdded is raised for it.
 */
#region Using Directives

using WirelessAudio.DMS.Moduls.ApplicationInfoSerializer.Components;
using MVVM.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

#endregion Using Directives

namespace WirelessAudio.DMS.Models
{
    public class FolderModel : BaseModel
    {
        #region Fileds

        private string displayName;
        private bool isValid;

        private List<FolderModel> _subFolders;
        private bool _isExpanded;

        #endregion Fileds

        #region Events

        public delegate void SubFolderAddedHandler(FolderModel newFolder);
        public event SubFolderAddedHandler SubFolderAdded;
        #endregion Events

        #region Properties

        #region GUI Visual

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                NotifyPropertyChanged("IsExpanded");
            }
        }

        #endregion GUI Visual

        public DirectoryInfo DirectoryInformation { get; private set; }
        public string DisplayName
        {
            get { return displayName; }
            private set
            {
                displayName = value;
                NotifyPropertyChanged("DisplayName");
            }
        }
        public string Pathway { get; private set; }
        public bool IsDrive { get; private set; }
        public bool IsValid
        {
            get { return isValid; }
            private set
            {
                isValid = value;
                NotifyPropertyChanged("IsValid");
            }
        }
        public FolderModel ParentFolder { get; private set; }

        /// <summary>
        /// Each read returns a new list sorted by DisplayName, so callers never reorder the cache;
        /// the first read fills the cache.
        /// </summary>
        public List<FolderModel> GetSubFolders
        {
            get
            {
                if (_subFolders != null)
                    return _subFolders.OrderBy(x => x.DisplayName).ToList();
                UpdateSubFolders();
                return _subFolders.OrderBy(x => x.DisplayName).ToList();
            }
        }

        #endregion Properties

        #region Constructors

        public FolderModel(string _pathway)
        {
            SetDefaultData();

            // Null or empty input keeps the defaults: invalid, with an empty Pathway and the text
            // "Invalid path".
            if (string.IsNullOrEmpty(_pathway))
                return;

            // The drive check is an exact, case-sensitive match against the strings
            // Directory.GetLogicalDrives returns, such as C:\ with its trailing backslash.
            if (IsLogicalDrive(_pathway))
            {
                IsDrive = true;
                DirectoryInformation = new DriveInfo(_pathway).RootDirectory;
            }
            else
            {
                IsDrive = false;
                                // A malformed path makes DirectoryInfo throw; the exception is
                                // swallowed, so DirectoryInformation stays null and Validate marks
                                // the folder invalid.
                                try
                {
                    DirectoryInformation = new DirectoryInfo(_pathway);
                }
                catch
                { }
            }

            Validate();
        }

        public FolderModel(DirectoryInfo _directoryInfo)
        {
            SetDefaultData();

            if(_directoryInfo == null)
                return;

            if (IsLogicalDrive(_directoryInfo.FullName))
            {
                IsDrive = true;
                DirectoryInformation = new DriveInfo(_directoryInfo.FullName).RootDirectory;
            }
            else
            {
                IsDrive = false;
                DirectoryInformation = _directoryInfo;
            }

            Validate();
        }

        public FolderModel(DriveInfo _driveInfo)
        {
            SetDefaultData();

            if (_driveInfo == null)
                return;

            // A drive root missing from the logical drive list keeps the invalid defaults, because
            // Validate is only called inside this branch.
            if (IsLogicalDrive(_driveInfo.RootDirectory.FullName))
            {
                IsDrive = true;
                DirectoryInformation = _driveInfo.RootDirectory;
                Validate();
            }
        }

        #endregion Constructors

        #region SetData

        private void SetDisplayName(bool _isValidPath)
        {
            if (!_isValidPath)
            {
                DisplayName = "Invalid path";
                return;
            }

            if (IsDrive)
            {
                // For example, root name C:\ gives "Local Disk (C:)" once the backslash is
                // stripped.
                DisplayName = string.Format("Local Disk ({0})", DirectoryInformation.Name).Replace("\\", "");
             }
             else
             {
                 DisplayName = DirectoryInformation.Name;
             }
        }

        private void SetDefaultData()
        {
            IsDrive = false;
            IsValid = false;
            Pathway = string.Empty;
            DirectoryInformation = null;
            SetDisplayName(false);
        }

        #endregion SetData

        #region Check

        private bool IsLogicalDrive(string _pathway)
        {
            return Directory.GetLogicalDrives().Contains(_pathway);
        }

        private void Validate()
        {
            if (DirectoryInformation != null) Pathway = DirectoryInformation.FullName;

            // For example, D:\Music becomes D:\Music\, while a drive root already ends in a
            // backslash and stays as it is.
            if (!Pathway.EndsWith("\\"))
                Pathway = string.Format("{0}\\", Pathway);

            if(DirectoryInformation!=null){
               IsValid = DirectoryInformation.Exists;
            }
            else
            {
                IsValid = false;
            }

            SetDisplayName(IsValid);
        }

        #region Helpers

        /// <summary>
        /// Builds a FolderInfo from Pathway, DisplayName and IsDrive; any exception, including one
        /// from a null folder, yields null instead.
        /// </summary>
        public static explicit operator FolderInfo(FolderModel _folderModel)
        {
            try
            {
                return new FolderInfo(_folderModel.Pathway, _folderModel.DisplayName, _folderModel.IsDrive);
            }
            catch
            {
                return null;
            }
        }

        #endregion Helpers

        #endregion Check

        #region SubFolders

        /// <summary>
        /// Only directories whose Pathway is not yet cached are added, so repeated calls append new
        /// ones without duplicates, and directories that no longer exist stay in the cache.
        /// </summary>
        public void UpdateSubFolders()
        {
            if(_subFolders == null)
            {
                _subFolders = new List<FolderModel>();
            }
            try
            {
                var subDir = DirectoryInformation.GetDirectories().Select(di => new FolderModel(di));
                // A directory with the Hidden or System attribute is excluded.
                foreach (FolderModel subFolder in subDir.Where(subFolder => _subFolders.FirstOrDefault(x => x.Pathway == subFolder.Pathway) == null).Where(subFolder => (subFolder.DirectoryInformation.Attributes & (FileAttributes.Hidden | FileAttributes.System)) == 0))
                {
                    subFolder.SetParentFolder(this);
                    _subFolders.Add(subFolder);
                    if (SubFolderAdded != null)
                        SubFolderAdded(subFolder);
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            // This is raised even after an access denial ends the scan, so bindings re-read
            // whatever the cache holds.
            NotifyPropertyChanged("GetSubFolders");
        }

        public void SetParentFolder(FolderModel parentFolderModel)
        {
            ParentFolder = parentFolderModel;
        }

        #endregion SubFolders
    }
}
