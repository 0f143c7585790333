/*
 * A bindable model of a network device holding its IP, MAC, raw name, friendly display name and
 * flags, with change notifications. The display name and the speaker flag are derived from the raw
 * name. Conversion to DeviceInfo copies IP, MAC, Name and IsAllowed.
 */
using System;
using MVVM.Base;
using WirelessAudio.DMS.Moduls.ApplicationInfoSerializer.Components;

namespace WirelessAudio.DMS.Models
{
    public class DeviceModel : BaseModel, IEquatable<DeviceModel>
    {
        #region Поля
        private string _ip;
        private string _mac;
        private string _name;
        private string _displayName;
        private bool _isAllowed;
        private bool _isActive;
        private bool _isSpeaker;

        #endregion
        #region Свойства
        public string IP
        {
            get { return _ip; }
            set
            {
                _ip = value;
                NotifyPropertyChanged("IP");
            }
        }

        public string MAC
        {
            get { return _mac; }
            set
            {
                _mac = value;
                NotifyPropertyChanged("MAC");
            }
        }

        /// <summary>
        /// The setter is private and raises no change notification. Callers rename through
        /// UpdateName, which also refreshes DisplayName and notifies for it.
        /// </summary>
        public string Name
        {
            get { return _name; }
            private set
            {
                _name = value;
            }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                NotifyPropertyChanged("DisplayName");
            }
        }

        public bool IsAllowed
        {
            get { return _isAllowed; }
            set
            {
                _isAllowed = value;
                NotifyPropertyChanged("IsAllowed");
            }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value; 
                NotifyPropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// A read-only flag set only by GetDisplayName, and never set back to false.
        /// </summary>
        public bool IsSpeaker
        {
            get { return _isSpeaker; }
        }
        #endregion Свойства
        public DeviceModel()
            : this(string.Empty, string.Empty, string.Empty, false)
        {
        }

        public DeviceModel(string ip, string mac, string name, bool isAllowed)
        {
            this.IP = ip;
            // Name is set before DisplayName is derived from it. The default constructor passes
            // empty strings, which leave the display name empty.
            this.Name = name;
            this.IsAllowed = isAllowed;
            this.MAC = mac;
            this.DisplayName = GetDisplayName(name);
            
        }

        public static explicit operator DeviceInfo(DeviceModel deviceModel)
        {
            try
            {
                // Any exception from the DeviceInfo constructor turns into a null result instead
                // of propagating.
                return new DeviceInfo(deviceModel.IP, deviceModel.MAC, deviceModel.Name, deviceModel.IsAllowed);
            }
            catch
            {
                return null;
            }
        }

        public bool Equals(DeviceModel other)
        {
            // Two devices count as equal when Name and IP match; MAC is not compared.
            return Name == other.Name && IP == other.IP;
        }

        #region Методы
        private string GetNormalIP(string ip)
        {
            string normalIP = string.Empty;
            foreach (string digital in ip.Split('.'))
            {
                for (int i = digital.Length; i < 3; i++)
                {
                    normalIP += '0';
                }
                normalIP += digital;
                normalIP += '.';
            }
            normalIP = normalIP.Substring(0, normalIP.Length - 1);
            return normalIP;
        }

        private string GetDisplayName(string name)
        {
            string displayName = name;
            // Names without the "SEC_HHP_" prefix are shown unchanged. Example: "SEC_HHP_Living
            // Room/AB12" gives "Living Room" and marks the device as a speaker. Without a '/',
            // everything after the prefix is used.
            if (name.Length < 8 || !name.Substring(0, 8).Equals("SEC_HHP_"))
                return displayName;
            int indexOfUniqueName = name.IndexOf('/');
            if (indexOfUniqueName == -1)
                indexOfUniqueName = name.Length;
            displayName = name.Substring(8, indexOfUniqueName - 8);
            _isSpeaker = true;

            return displayName;
        }
        #endregion

        public void UpdateName(string name)
        {
            // A null or empty name is ignored, so a blank update keeps the current name.
            if (string.IsNullOrEmpty(name))
                return;
            Name = name;
            DisplayName = GetDisplayName(name);
        }
    }
}
