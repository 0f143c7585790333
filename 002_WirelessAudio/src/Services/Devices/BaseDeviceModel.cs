using System;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Helpers;
using WirelessAudio.Helpers.DispatcherWrapper;

namespace WirelessAudio.Services.Devices
{
    /// <summary>
    /// base class for categories items folders and audio files
    /// </summary>
    public class BaseDeviceModel : ViewModelBase
    {
    
        public string Filter
        {
            get
            {
                return "folder"; //both Music(folder) and DeviceStorage
            }
        }

        public String Category
        {
            get
            {
                return "title";
            }
        }

        private BaseDeviceModel _parent;

        // as a folder, act as a device
        public virtual DeviceModel DMS { get; protected set; }

        public BaseDeviceModel Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                //update DMS Infomation
                DMS = value.DMS;
                _parent = value;
            }
        }

    }
}
