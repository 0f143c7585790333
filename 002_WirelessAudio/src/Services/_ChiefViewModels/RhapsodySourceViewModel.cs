/*
 * Builds a general service source in one of two ways. The first constructor makes the built-in
 * music service with a fixed name, title, icon and web address. The second makes a named partner
 * service whose name serves as both its service name and its title and also selects its icon. Both
 * constructors set the fields before calling Init, so Init sees them. The base class passes menu
 * entries through addServiceItem, which keeps only four known names.
 */
namespace WirelessAudio.Services._ChiefViewModels
{
    using MVVM.Base;
    using System;
    using System.Windows;
    using WirelessAudio.Controllers.Communicators;
    using WirelessAudio.PrimitivesMVVM;
    using WirelessAudio.Services;
    using WirelessAudio.Services._ChiefViews;
    using WirelessAudio.Services._ServiceBase;
    using WirelessAudio.Services.Amazon;
    using WirelessAudio.Services.Pandora;
    using WirelessAudio.Services.Rhapsody;
    using WirelessAudio.Services.Rhapsody.ViewModels;
    using WirelessAudio.Services._ServiceBase.MenuItems;

    #region Rhapsody

    /// <summary>
    /// The Rhapsody service model.
    /// </summary>
    public class RhapsodySourceViewModel : GeneralServiceViewModel
    {
        # region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RhapsodySourceViewModel"/> class.
        /// </summary>
        /// <param name="communicator">
        /// the communicator.
        /// </param>
        /// <param name="serviceId">
        /// the serviceId.
        /// </param>
        /// <param name="isDefault">
        /// the isDefault.
        /// </param>
        public RhapsodySourceViewModel(ISpeakerCommunicator communicator, int serviceId, bool isDefault = false)
            : base(communicator,serviceId,isDefault)
        {
            // Stores the service's web address for the base class.
            _url = "http://www.rhapsody.com/";
            this._serviceName = "Rhapsody";
            this._serviceTitle = WirelessAudio.Resources.Common.Title_Rhapsody;
            this._serviceIcon = "/Resources/Images/icon_s_service_rhapsody.png";
            this.Init();
        }

        /// <summary>
        /// Partner services are never the default source and get no web address; svc must not be
        /// null, or the icon lookup's ToLower call throws.
        /// </summary>
        public RhapsodySourceViewModel(ISpeakerCommunicator communicator, int serviceId, string svc)
            : base(communicator, serviceId, false)
        {
            this._serviceName = svc;
            this._serviceTitle = svc;
            setServiceIcon(svc);
            this.Init();
        }

        public bool HasQueueList
        {
            get
            {
                return true;
            }
        }

        private void setServiceIcon(string svcName)
        {
            // Names with spaces or irregular file names are mapped explicitly. Any other name
            // builds the path from its lowercase form, so "Radio" gives
            // "/Resources/Images/icon_source_radio_01.png".
            switch (svcName)
            {
                case "iHeartRadio":
                    this._serviceIcon = "/Resources/Images/icon_source_iheart_01.png";
                    break;
                case "BugsMusic":
                    this._serviceIcon = "/Resources/Images/icon_source_bugs_01.png";
                    break;
                case "JB HI-FI Now":
                    this._serviceIcon = "/Resources/Images/icon_source_jb_music_01.png";
                    break;
                case "MTV Music":
                    this._serviceIcon = "/Resources/Images/icon_source_mtv_01.png";
                    break;
                case "Beats Music":
                    this._serviceIcon = "/Resources/Images/icon_source_beats_music_01.png";
                    break;
                default:
                    this._serviceIcon = "/Resources/Images/icon_source_" + svcName.ToLower() + "_01.png";  // Default to use the lower case service name
                    break;
            }
        }

        public override void Dispose()
        {
            // Adds nothing beyond the base disposal.
            base.Dispose();
        }

        protected override void addServiceItem(int id, string name)
        {
            // All four accepted names create the same RhapsodyNewMenuItem, carrying the given id
            // and name. Any other name is dropped and never appears in ServiceItems.
            switch (name)
            {
                case "New":
                    this.ServiceItems.Add(new RhapsodyNewMenuItem(this, id, name));
                    break;
                case "Popular":
                    this.ServiceItems.Add(new RhapsodyNewMenuItem(this, id, name));
                    break;
                case "Genres":
                    this.ServiceItems.Add(new RhapsodyNewMenuItem(this, id, name));
                    break;
                case "Playlists":
                    this.ServiceItems.Add(new RhapsodyNewMenuItem(this, id, name));
                    break;
                default:
                    break;
            }
        }
        # endregion
    }

    #endregion
}
