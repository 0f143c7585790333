/*
 * Builds search-result list items that highlight the current search text. If no search text was
 * typed, it takes the query echoed back in the response.
 */
using System;
using System.Xml.Linq;

using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services.EightTracks.ViewModels
{
	public class EightTracksSearchMenuItem : SearchMenuItem
	{
		IServiceBase Service;

		public EightTracksSearchMenuItem(IServiceBase service, int id, String name)
			: base(service, id, name)
		{
			Service = service;
		}

		public override void ProcessListResponce(XElement root)
		{
			var query = XmlServiceHelper.GetElementValue(root, "searchquery");
			// The response's query is used only when the field is empty, so text the user typed is
			// never overwritten.
			if(_searchString == string.Empty)
			{
				_searchString = query;
				OnPropertyChanged("SearchString");
			}
			
			// The search string must be set before the base call, because addItem reads it while
			// the base builds the items.
			base.ProcessListResponce(root);
		}

		protected override void addItem(XElement item, int itemType)
		{
			DefaultListItem li;

			switch (itemType)
			{
				case (int)EResponseRootItemType.Default:
					li = new DefaultListItem(item, GetSelectRadioListCommand);
					break;
				case (int)EResponseRootItemType.Song:
					// Unlike the home and explore lists, song and mix items here get no
					// right-click play command.
					li = new SongListItem(item, SetPlaySelectCommand);
					break;
				case (int)EResponseRootItemType.Mix:
					li = new MixListItem(Service, item, SetPlaySelectCommand);
					break;
				case (int)EResponseRootItemType.Artist:
					li = new DefaultListItem(item, GetSelectRadioListCommand);
					break;
				default:
					li = new DefaultListItem(item, GetSelectRadioListCommand);
					break;
			}
			li.Highlight = _searchString;
			_listItems.Add(li);
		}
	}
}
