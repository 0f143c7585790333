/*
 * Holds the list of shared root folders and keeps it free of overlap. Every change and read runs
 * in a synchronous dispatcher call under a lock on the collection, so the list is updated by the
 * time a call returns. AddFolder rejects duplicates and folders already covered by a listed
 * ancestor, removes listed folders that the new one contains, and keeps the list sorted by
 * Pathway. SetPaths replaces the whole list with the valid folders built from a path array.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using MVVM.Base;

#endregion Using Directives

namespace WirelessAudio.DMS.Models
{
    public class FoldersModel : BaseModel, IDisposable
    {
        #region Fields | Properties

        private ObservableCollection<FolderModel> _folders = new ObservableCollection<FolderModel>();
        public ObservableCollection<FolderModel> Folders { get { return _folders; } }

        #endregion Fields | Properties

        #region Constructor

        public FoldersModel()
        {
        }

        public void Dispose()
        {
        }

        #endregion Constructor

        #region COMMANDS

        /// <summary>
        /// Returns 0 when the folder is added, -1 when the same path is already listed, and -2 when
        /// a listed folder is its ancestor. result is set inside the Invoke delegate, which
        /// finishes before the return.
        /// </summary>
        public int AddFolder(FolderModel folderModel)
        {
            int result = 0;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    lock (Folders)
                    {
                        var di = new System.IO.DirectoryInfo(folderModel.DirectoryInformation.FullName);
                        // The comparison ignores case because both full names are upper-cased.
                        if (Folders.Count(x => string.Equals(x.DirectoryInformation.FullName.ToUpper(), di.FullName.ToUpper())) != 0)
                        {
                            result = (-1);
                        }
                        else
                        {
                            // Walks up through each parent, checking both the bare name and the
                            // backslash-ended form, since drive roots carry a trailing separator.
                            // For example, adding D:\Music\Rock while D:\Music is listed returns
                            // -2.
                            while (di != null)
                            {
                                if (Folders.Count(x => string.Equals(x.DirectoryInformation.FullName.ToUpper(), di.FullName.ToUpper())) != 0)
                                {
                                    result = (-2);
                                    break;
                                }
                                if (Folders.Count(x => string.Equals(x.DirectoryInformation.FullName.ToUpper(), di.FullName.ToUpper() + "\\")) != 0)
                                {
                                    result = (-2);
                                    break;
                                }
                                di = di.Parent;
                            }
                        }
                        if (result == 0)
                        {
                            var childrenToRemove = new List<FolderModel>();
                            foreach (var child in Folders)
                            {
                                // A listed folder is dropped when it is on the same root, its full
                                // name starts with the new folder's, and the match ends at a
                                // separator boundary. For example, adding D:\Music drops
                                // D:\Music\Rock but keeps D:\Musical.
                                if (child.DirectoryInformation.FullName.Length >= folderModel.DirectoryInformation.FullName.Length
                                    && child.DirectoryInformation.Root.FullName.Equals(folderModel.DirectoryInformation.Root.FullName)
                                    && child.DirectoryInformation.FullName.Substring(0, folderModel.DirectoryInformation.FullName.Length).Equals(folderModel.DirectoryInformation.FullName)
                                    && (child.DirectoryInformation.FullName.Length == folderModel.DirectoryInformation.FullName.Length
                                        || folderModel.DirectoryInformation.FullName.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())
                                        || child.DirectoryInformation.FullName[folderModel.DirectoryInformation.FullName.Length] == System.IO.Path.DirectorySeparatorChar))
                                {
                                    childrenToRemove.Add(child);
                                }
                            }

                            foreach (var childToRemove in childrenToRemove)
                                Folders.Remove(childToRemove);
                            Folders.Add(folderModel);

                            // The items are sorted by Pathway with string.Compare and the
                            // collection is refilled, so bound views see the new order.
                            if (Folders.Count > 1)
                            {
                                var newFolders = new List<FolderModel>(Folders);
                                newFolders.Sort((x, y) => string.Compare(x.Pathway, y.Pathway));
                                Folders.Clear();
                                foreach (var folder in newFolders)
                                    Folders.Add(folder);
                            }
                            // GetPathsList is called inside the dispatcher delegate. Invoke on the
                            // dispatcher's own thread runs the delegate directly and the lock is
                            // reentrant, so this call does not block.
                            Logging.Logger.GetLogger.Debug("Folders property changed to " + string.Join(" ", GetPathsList()));
                        }
                    }
                    // Listeners are notified only when the folder was added.
                    if (result == 0)
                        NotifyPropertyChanged("Folders");
                }));
            return result;
        }

        public void DeleteFolder(FolderModel folder)
        {
            if (folder == null)
                return;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    lock (Folders)
                    {
                        Folders.Remove(folder);
                        Logging.Logger.GetLogger.Debug("Folders property changed to " + string.Join(" ", GetPathsList()));
                    }
                    NotifyPropertyChanged("Folders");
                }));
        }

        /// <summary>
        /// Collects the Pathway values on the dispatcher into a new list, so later changes to
        /// Folders do not affect the returned list.
        /// </summary>
        public List<string> GetPathsList()
        {
            var paths = new List<string>();
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate
            {
                lock (Folders)
                {
                    foreach (var item in Folders)
                    {
                        paths.Add(item.Pathway);
                    }
                }
            }));
            return paths;
        }

        /// <summary>
        /// Exact duplicate strings are dropped before the models are built. Paths that don't exist
        /// or can't be parsed are skipped because only valid folders are added; the overlap rules
        /// of AddFolder are not applied here.
        /// </summary>
        public void SetPaths(string[] paths)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    lock (Folders)
                    {
                        Folders.Clear();
                        var normalizedPaths = paths.Distinct();
                        foreach (var path in normalizedPaths)
                        {
                            var newFolder = new FolderModel(path);
                            if (newFolder.IsValid)
                            {
                                Folders.Add(newFolder);
                            }
                        }
                    }
                    NotifyPropertyChanged("Folders");
                }));
        }

        #endregion COMMANDS
    }
}
