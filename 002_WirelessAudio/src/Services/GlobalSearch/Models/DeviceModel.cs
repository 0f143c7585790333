/*
 * Builds a read-only description of a media server from one XML element: its device id attribute,
 * type, name, id and a thumbnail, all copied once in the constructor and exposed through getters.
 * Name and ServiceTitle both come from the same dmsname element, and ServiceIcon holds the same
 * text as Thumbnail once a thumbnail is found.
 */
using WirelessAudio.Services.Devices;
using System.Collections.Generic;
using System.Xml.Linq;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.GlobalSearch.Models
{
	public class DeviceModel : BaseDeviceModel
	{
		#region

		private string _serviceIcon;
		/// <summary>
		/// Checked in this order, and the first element present with non-empty text wins, so a
		/// small PNG is preferred over every other form and a large JPG is used only when the other
		/// three are missing or empty.
		/// </summary>
		private readonly List<string> _thumbnailElements = new List<string>
		                                                   {
		                                                   	"thumbnail_PNG_SM",
		                                                   	"thumbnail_JPG_SM",
		                                                   	"thumbnail_PNG_LRG",
		                                                   	"thumbnail_JPG_LRG"
		                                                   };
		private string _device_id = "";
		private string _devicetype = "";
		private string _name = "";
		private string _serviceTitle = "";
		private string _id = "";
		private string _thumbnail = "";

		public DeviceModel(XElement xml_DmsList_dms)
		{
			// A null element leaves every string field empty and ServiceIcon null.
			if (xml_DmsList_dms == null) { return; }

			_device_id = xml_DmsList_dms.Attribute("device_id").Value;
			_devicetype = xml_DmsList_dms.Element("devicetype").Value;
			_name = xml_DmsList_dms.Element("dmsname").Value;
			_serviceTitle = xml_DmsList_dms.Element("dmsname").Value;
			_id = xml_DmsList_dms.Element("dmsid").Value;
			foreach (var t in _thumbnailElements) {
				if (xml_DmsList_dms != null && xml_DmsList_dms.Element(t) != null && !string.IsNullOrEmpty(xml_DmsList_dms.Element(t).Value)) {
					_thumbnail = xml_DmsList_dms.Element(t).Value;
					_serviceIcon = _thumbnail;
					break;
				}
			}
		}

		#endregion

		public string ServiceIcon
		{
			get { return _serviceIcon; }
		}

		public string DeviceID
		{
			get { return _device_id; }
		}

		public string DeviceType
		{
			get { return _devicetype; }
		}

		public string Name
		{
			get { return _name; }
		}

		public string ServiceTitle
		{
			get { return _serviceTitle; }
		}
		public string ID
		{
			get { return _id; }
		}
		public string Thumbnail
		{
			get { return _thumbnail; }
		}
	}
}
