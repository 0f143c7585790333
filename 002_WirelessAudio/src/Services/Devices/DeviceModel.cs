/*
 * Builds the description of one media server from one element of an XML server list. The
 * constructor reads the device id attribute and the type, name and id child elements, then picks
 * the first non-empty thumbnail from a fixed preference list. When no thumbnail is found, a
 * bundled PC icon is used instead. The getters only expose these values, and DMS returns the model
 * itself, so code that asks any model for its server gets this instance.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace WirelessAudio.Services.Devices
{
    public class DeviceModel : BaseDeviceModel
    {
        /// <summary>
        /// Thumbnail elements in order of preference: small PNG, small JPG, large PNG, large JPG.
        /// The first one present with a non-empty value wins.
        /// </summary>
        private readonly List<string> _thumbnailElements = new List<string>() { "thumbnail_PNG_SM", "thumbnail_JPG_SM", "thumbnail_PNG_LRG", "thumbnail_JPG_LRG" };

        private string _serviceIcon;

        private string _device_id = "";
        private string _devicetype = "";
        private string _name = "";
        private string _serviceTitle = "";
        private string _id = "";
        private string _thumbnail = "";

        public DeviceModel(XElement xml_DmsList_dms) :
            base()
        {
            // With a null element every string stays empty and _serviceIcon stays null, because
            // the return also skips the default-icon fallback.
            if (xml_DmsList_dms == null)
                return;

            // The element must carry a device_id attribute and devicetype, dmsname and dmsid
            // children; reading .Value on a missing one throws.
            _device_id = xml_DmsList_dms.Attribute("device_id").Value;
            _devicetype = xml_DmsList_dms.Element("devicetype").Value;
            _name = xml_DmsList_dms.Element("dmsname").Value;
            // Name and ServiceTitle both come from dmsname.
            _serviceTitle = xml_DmsList_dms.Element("dmsname").Value;
            _id = xml_DmsList_dms.Element("dmsid").Value;

            // For example, if thumbnail_PNG_SM is absent and thumbnail_JPG_SM has a value, both
            // _thumbnail and _serviceIcon take the JPG value and the loop stops.
            foreach (var element in _thumbnailElements)
            {
                if (xml_DmsList_dms == null || xml_DmsList_dms.Element(element) == null ||
                    string.IsNullOrEmpty(xml_DmsList_dms.Element(element).Value))
                {
                    continue;
                }

                _thumbnail = xml_DmsList_dms.Element(element).Value;
                _serviceIcon = xml_DmsList_dms.Element(element).Value;
                break;
            }

            if (string.IsNullOrWhiteSpace(_thumbnail))
            {
                _thumbnail = "/Resources/Images/icon_source_pc.png";
                _serviceIcon = "/Resources/Images/icon_source_pc.png";
            }
        }

        // ReSharper disable once RedundantOverridenMember
        public override DeviceModel DMS
        {
            get
            {
                // Returns this instance, whatever the setter stored in the base.
                return this;
            }

            protected set
            {
                base.DMS = value;
            }
        }

        public string ServiceIcon
        {
            get
            {
                return _serviceIcon;
            }
        }

        public string DeviceID
        {
            get
            {
                return _device_id;
            }
        }

        public string DeviceType
        {
            get
            {
                return _devicetype;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string ServiceTitle
        {
            get
            {
                return _serviceTitle;
            }
        }

        public string ID
        {
            get
            {
                return _id;
            }
        }

        public string Thumbnail
        {
            get
            {
                return _thumbnail;
            }
        }
    }
}
