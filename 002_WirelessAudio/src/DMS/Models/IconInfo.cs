/*
 * Describes one icon file for the server's device description. Path, dimensions, depth and byte
 * size are recorded only if the file exists, while Exist always records the result of the check.
 */
#region Using Directives

using System.IO;
using Logger = WirelessAudio.Logging.Logger;

#endregion Using Directives

namespace WirelessAudio.DMS.Models
{
    public class IconInfo
    {
        #region Properties

        public string IconPath { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int Depth { get; private set; }
        public int Size { get; private set; }
        public bool Exist { get; private set; }

        #endregion Properties

        #region Constructor

        public IconInfo(string filePath, int width, int height, int depth)
        {
            var fileInfo = new FileInfo(filePath);
            Logger.GetLogger.Debug(fileInfo.FullName + @" file exists: " + fileInfo.Exists);
            if (fileInfo.Exists)
            {
                IconPath = fileInfo.FullName;
                Width = width;
                Height = height;
                Depth = depth;
                // The file length is cast to int; Width, Height and Depth are the caller's values
                // and are not read from the image.
                Size = (int)fileInfo.Length;
            }
            Exist = fileInfo.Exists;
        }

        #endregion Constructor
    }
}
