/*
 * Describes one folder in ApplicationInfo.SavedFolders for XML storage and converts explicitly to
 * FolderModel.
 */
using System.Xml.Serialization;
using WirelessAudio.DMS.Models;

namespace WirelessAudio.DMS.Moduls.ApplicationInfoSerializer.Components
{
    public class FolderInfo
    {
        [XmlElement]
        public string Pathway { get; set; }
        [XmlElement]
        public string DisplayName { get; set; }
        [XmlElement]
        public bool IsDrive { get; set; }

        public FolderInfo():this(string.Empty, string.Empty, false)
        {
        }

        public FolderInfo(string _pathway, string _displayName, bool _isDrive)
        {
            Pathway = _pathway;
            DisplayName = _displayName;
            IsDrive = _isDrive;
        }

        /// <summary>
        /// Only Pathway reaches the FolderModel constructor, so DisplayName and IsDrive are not
        /// carried over. Any exception, including one from a null record, yields null.
        /// </summary>
        public static explicit operator FolderModel(FolderInfo _folderInfo)
        {
            try
            {
                return new FolderModel(_folderInfo.Pathway);
            }
            catch
            {
                return null;
            }
        }
    }
}
