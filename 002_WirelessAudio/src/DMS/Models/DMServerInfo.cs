/*
 * Holds the description a media server advertises about itself: the folders it shares, the kind of
 * content to register, device and model text, and a list of icons. The constructor fills every
 * descriptive field with fixed defaults plus the machine name. It also builds four IconInfo
 * entries from files under the application's base directory, and each entry records whether its
 * file was found.
 */
#region Using Directives

using WirelessAudio.DMS.Server.Enums;
using System;
using System.Collections.Generic;
using System.IO;

#endregion

namespace WirelessAudio.DMS.Models
{
    public class DMServerInfo
    {
        /// <summary>
        /// The private setter keeps the list instance fixed, so callers add through AddMediaPaths,
        /// which appends rather than replaces.
        /// </summary>
        public List<string> MediaPaths { get; private set; }
        public RegisterContentsType ContentType { get; set; }
        public string DeviceName { get; set; }
        public string Manufacture { get; set; }
        public string ManufactureUrl { get; set; }
        public string ModelName { get; set; }
        public string ModelDesc { get; set; }
        public string ModelNum { get; set; }
        public string ModelUrl { get; set; }
        public string SerialNum { get; set; }
        public List<IconInfo> IconsList { get; set; }
        public string ThumbnailsPath { get; set; }

        public void AddMediaPaths(List<string> mediaPaths) { MediaPaths.AddRange(mediaPaths); }

        public DMServerInfo(List<string> _mediaPaths, RegisterContentsType _contentType)
        {
            // Both lists must exist before AddMediaPaths runs, because it appends to MediaPaths; a
            // null argument there makes AddRange throw.
            MediaPaths = new List<string>();
            IconsList = new List<IconInfo>();

            AddMediaPaths(_mediaPaths);
            ContentType = _contentType;
            DeviceName = Environment.MachineName;
            Manufacture = "Quavilor";
            ManufactureUrl = "http://www.quavilor.example/";
            ModelName = "Multiroom";
            ModelNum = "1.0";
            ModelDesc = "QUAVILOR VISUAL DIGITAL";
            ModelUrl = "http://www.quavilor.example/roomspeaker/";
            SerialNum = "01234567890";

            // Icons come in two sizes, 120 and 48 pixels square, each in PNG and JPEG, all at
            // depth 24; IconInfo leaves path and size empty when a file is missing.
            IconsList.Add(new IconInfo(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DMS\\icons\\120_png.png"), 120, 120, 24));
            IconsList.Add(new IconInfo(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DMS\\icons\\48_png.png"), 48, 48, 24));
            IconsList.Add(new IconInfo(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DMS\\icons\\120_jpg.jpg"), 120, 120, 24));
            IconsList.Add(new IconInfo(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DMS\\icons\\48_jpg.jpg"), 48, 48, 24));
            ThumbnailsPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Thumbnails\\");
        }
    }
}
