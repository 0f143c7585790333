/*
 * Keys folders by their upper-cased path, so paths that differ only in letter case count as one
 * folder. Every lookup and insert upper-cases the path the same way, which keeps that rule
 * consistent.
 */
using System.Collections.Generic;
using WirelessAudio.DMS.Models;

namespace WirelessAudio.DMS.ViewModels
{

    public static class FoldersDictionaryExts
    {        
        public static bool ContainsFolder(this Dictionary<string, FolderModel> dictionary, string path)
        {
            return dictionary.ContainsKey(path.ToUpper());
        }

        public static bool ContainsFolder(this Dictionary<string, FolderModel> dictionary, FolderModel folder)
        {
            return dictionary.ContainsKey(folder.Pathway.ToUpper());
        }

        /// <summary>
        /// Returns false for a duplicate and leaves the dictionary unchanged, so callers can tell a
        /// repeat from a new entry; calling Dictionary.Add with the same key would throw instead.
        /// </summary>
        public static bool AddFolder(this Dictionary<string, FolderModel> dictionary, FolderModel folder)
        {
            if (dictionary.ContainsFolder(folder))
            {
                return false;
            }            
            dictionary.Add(folder.Pathway.ToUpper(), folder);
            return true;
        }   
     
        public static FolderModel GetFolder(this Dictionary<string, FolderModel> dictionary, FolderModel folder)
        {
            return dictionary.ContainsFolder(folder) ? dictionary[folder.Pathway.ToUpper()] : null;                        
        }

        public static FolderModel GetFolder(this Dictionary<string, FolderModel> dictionary, string path)
        {
            return dictionary.ContainsFolder(path) ? dictionary[path.ToUpper()] : null;                        
        }
    }
}
