/*
 * Describes one device in ApplicationInfo.SavedDevices for XML storage (IP, MAC, name and allowed
 * flag) and converts explicitly to DeviceModel, mapping a null record to null.
 */
using System.Xml.Serialization;
using WirelessAudio.DMS.Models;

namespace WirelessAudio.DMS.Moduls.ApplicationInfoSerializer.Components
{
    public class DeviceInfo
    {
        [XmlElement]
        public string IP { get; set; }
        [XmlElement]
        public string MAC { get; set; }
        [XmlElement]
        public string Name { get; set; }
        [XmlElement]
        public bool IsAllowed { get; set; }

        /// <summary>
        /// XmlSerializer uses this parameterless form; it yields empty strings and IsAllowed false.
        /// </summary>
        public DeviceInfo():this(string.Empty, string.Empty, string.Empty,false)
        {
        }
        public DeviceInfo(string _ip,string mac, string _name, bool _isAllowed)
        {
            IP = _ip;
            MAC = mac;
            Name = _name;
            IsAllowed = _isAllowed;
        }
        /// <summary>
        /// The constructor argument order is IP, MAC, name and then the allowed flag.
        /// </summary>
        public static explicit operator DeviceModel(DeviceInfo _deviceInfo)
        {
            if (_deviceInfo != null)
            {
                return new DeviceModel(_deviceInfo.IP,_deviceInfo.MAC, _deviceInfo.Name, _deviceInfo.IsAllowed);
            }

            return null;
        }
    }
}
