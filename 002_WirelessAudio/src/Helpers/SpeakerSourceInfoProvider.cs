/*
 * Builds a fixed lookup table that maps each connection type the speaker can report to the image
 * and text resources shown for that source, and answers lookups by connection type. The
 * constructor fills the table once, and GetSourceInfoBy only reads it. A lookup returns the first
 * matching entry or, for a type with no entry, a fresh model whose strings are all null. Several
 * types share resources, so the AUX, HDMI and disc/TV families look alike on screen.
 */
using System.Collections.Generic;
using System.Linq;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.Resources;

namespace WirelessAudio.Helpers
{
    /// <summary>
    /// Keeps its table for the lifetime of the instance. Nothing adds or removes entries after
    /// construction, so every lookup sees the same fourteen entries.
    /// </summary>
    public class SpeakerSourceInfoProvider : ISpeakerSourceInfoProvider
    {
        #region Private fields
        /// <summary>
        /// Holds one entry per connection type. Order would matter only if a type were listed
        /// twice, because lookups take the first match.
        /// </summary>
        private readonly List<SpeakerSourceInfoModel> _speakerSourceInfoModels;
        #endregion Private fields

        #region C-tor
        /// <summary>
        /// Builds every entry with the eight-argument model constructor, whose parameters are
        /// positional: type, small image, large image, header, ready header, not-connected header,
        /// not-connected info, connected header. Swapping two string arguments still compiles and
        /// puts the wrong text in that slot.
        /// </summary>
        public SpeakerSourceInfoProvider()
        {
            // Entries differ in how many distinct strings they fill. Bluetooth, AUX, SoundShare
            // and USB have a separate resource for each state. auxLinkMate reuses the AUX images
            // and headers but takes its ready header from the plain AUX resource rather than the
            // AUX ready one. HDMI, hdmi1, hdmi2, optical, coaxial and DIN put one header in all
            // four header slots and vary only the info text; DIN also borrows the optical small
            // image. bdp, bdhts and tv put one shared resource in all five text slots, and bdhts
            // borrows the bdp small image.
            _speakerSourceInfoModels = new List<SpeakerSourceInfoModel>
            {
                new SpeakerSourceInfoModel
                    (
                        ConnectionType.bt,
                        SpeakerSourceInfo.SpeakerSourceInfo_Bluetooth_Small_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_Bluetooth_Large_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_Bluetooth_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_BluetoothReady_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_BluetoothNotConnected_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_BluetoothNotConnected_Info,
                        SpeakerSourceInfo.SpeakerSourceInfo_BluetoothConnected_Header
                    ),
                new SpeakerSourceInfoModel
                    (
                        ConnectionType.aux,
                        SpeakerSourceInfo.SpeakerSourceInfo_AUX_Small_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_AUX_Large_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_AUX_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_AUXReady_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_AUXNotConnected_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_AUXNotConnected_Info,
                        SpeakerSourceInfo.SpeakerSourceInfo_AUXConnected_Header
                    ),
                // Display the same info for AUX and LinkMate
                new SpeakerSourceInfoModel
                    (
                        ConnectionType.auxLinkMate,
                        SpeakerSourceInfo.SpeakerSourceInfo_AUX_Small_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_AUX_Large_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_AUX_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_AUX,
                        SpeakerSourceInfo.SpeakerSourceInfo_AUXNotConnected_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_AUXNotConnected_Info,
                        SpeakerSourceInfo.SpeakerSourceInfo_AUXConnected_Header
                    ),
                new SpeakerSourceInfoModel
                    (
                        ConnectionType.soundshare,
                        SpeakerSourceInfo.SpeakerSourceInfo_SoundShare_Small_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_SoundShare_Large_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_SoundShare_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_SoundShareReady_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_SoundShareNotConnected_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_SoundShareNotConnected_Info,
                        SpeakerSourceInfo.SpeakerSourceInfo_SoundShareConnected_Header
                    ),
                new SpeakerSourceInfoModel
                    (
                        ConnectionType.usb,
                        SpeakerSourceInfo.SpeakerSourceInfo_USB_Small_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_USB_Large_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_USB_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_USBReady_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_USBNotConnected_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_USBNotConnected_Info,
                        SpeakerSourceInfo.SpeakerSourceInfo_USBConnected_Header
                    ),
                new SpeakerSourceInfoModel
                    (
                        ConnectionType.hdmi,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Small_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Large_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_ConnectionInfo,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Header
                    ),
                // Display the same info for HDMI and HDMI1, HDMI 2
                new SpeakerSourceInfoModel
                    (
                        ConnectionType.hdmi1,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Small_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Large_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_ConnectionInfo,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Header
                    ),
                new SpeakerSourceInfoModel
                    (
                        ConnectionType.hdmi2,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Small_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Large_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_ConnectionInfo,
                        SpeakerSourceInfo.SpeakerSourceInfo_HDMI_Header
                    ),
                new SpeakerSourceInfoModel
                    (
                        ConnectionType.optical,
                        SpeakerSourceInfo.SpeakerSourceInfo_Optical_Small_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_Optical_Large_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_Optical_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_Optical_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_Optical_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_Optical_ConnectionInfo,
                        SpeakerSourceInfo.SpeakerSourceInfo_Optical_Header
                    ),
                new SpeakerSourceInfoModel
                    (
                        ConnectionType.coaxial,
                        SpeakerSourceInfo.SpeakerSourceInfo_Coaxial_Small_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_Coaxial_Large_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_Coaxial_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_Coaxial_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_Coaxial_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_Coaxial_ConnectionInfo,
                        SpeakerSourceInfo.SpeakerSourceInfo_Coaxial_Header
                    ),
                new SpeakerSourceInfoModel
                    (
                        ConnectionType.din,
                        SpeakerSourceInfo.SpeakerSourceInfo_Optical_Small_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_DIN_Large_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_DIN_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_DIN_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_DIN_Header,
                        SpeakerSourceInfo.SpeakerSourceInfo_DIN_ConnectionInfo,
                        SpeakerSourceInfo.SpeakerSourceInfo_DIN_Header
                    ),
                new SpeakerSourceInfoModel
                    (
                        ConnectionType.bdp,
                        SpeakerSourceInfo.SpeakerSourceInfo_BDP_Small_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_BDP_Large_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_BD_HTS_TV_Header_Info,
                        SpeakerSourceInfo.SpeakerSourceInfo_BD_HTS_TV_Header_Info,
                        SpeakerSourceInfo.SpeakerSourceInfo_BD_HTS_TV_Header_Info,
                        SpeakerSourceInfo.SpeakerSourceInfo_BD_HTS_TV_Header_Info,
                        SpeakerSourceInfo.SpeakerSourceInfo_BD_HTS_TV_Header_Info
                    ),
                new SpeakerSourceInfoModel
                    (
                        ConnectionType.bdhts,
                        SpeakerSourceInfo.SpeakerSourceInfo_BDP_Small_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_HTS_Large_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_BD_HTS_TV_Header_Info,
                        SpeakerSourceInfo.SpeakerSourceInfo_BD_HTS_TV_Header_Info,
                        SpeakerSourceInfo.SpeakerSourceInfo_BD_HTS_TV_Header_Info,
                        SpeakerSourceInfo.SpeakerSourceInfo_BD_HTS_TV_Header_Info,
                        SpeakerSourceInfo.SpeakerSourceInfo_BD_HTS_TV_Header_Info
                    ),
                new SpeakerSourceInfoModel
                    (
                        ConnectionType.tv,
                        SpeakerSourceInfo.SpeakerSourceInfo_TV_Small_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_TV_Large_Image,
                        SpeakerSourceInfo.SpeakerSourceInfo_BD_HTS_TV_Header_Info,
                        SpeakerSourceInfo.SpeakerSourceInfo_BD_HTS_TV_Header_Info,
                        SpeakerSourceInfo.SpeakerSourceInfo_BD_HTS_TV_Header_Info,
                        SpeakerSourceInfo.SpeakerSourceInfo_BD_HTS_TV_Header_Info,
                        SpeakerSourceInfo.SpeakerSourceInfo_BD_HTS_TV_Header_Info
                    ),
            };
        }
        #endregion C-tor

        #region Public methods

        /// <summary>
        /// Returns display data for a connection type and never returns null, so callers can read
        /// its properties without a null check on the model itself.
        /// </summary>
        public SpeakerSourceInfoModel GetSourceInfoBy(ConnectionType sourceType)
        {
            // Scans the fourteen entries in order, and the first entry whose SourceType equals the
            // argument wins. For hdmi2 the scan passes bt, aux, auxLinkMate, soundshare, usb, hdmi
            // and hdmi1, then returns the eighth entry.
            var result = _speakerSourceInfoModels.FirstOrDefault(o => o.SourceType == sourceType);

            // For a type missing from the table, returns the parameterless model. Its SourceType
            // holds the enum's default value and every image and text property is null, rather
            // than another source's data.
            return result ?? new SpeakerSourceInfoModel();
        }
        #endregion
    }
}
