/*
 * Builds the explore screen's list by turning each response item into a list-item view model
 * chosen by its type. After the base class processes a list response, it switches on grouped
 * display.
 */
using System;
using System.Xml.Linq;

using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services.EightTracks.ViewModels
{
	public class EightTracksExploreMenuItem : BaseMenuItem
	{
		IServiceBase Service;

		public EightTracksExploreMenuItem(IServiceBase service, int id, String name) : base(service, id, name)
		{
			Service = service;
		}

		public override void ProcessListResponce(XElement root)
		{
			base.ProcessListResponce(root);

			// This is set after the base call, so the grouping flag applies to the list that has
			// just been rebuilt.
			UseGroups = true;
		}

		protected override void addItem(XElement item, int itemType)
		{
			switch (itemType)
			{
				case (int)EResponseRootItemType.Default:
					_listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
					break;
				case (int)EResponseRootItemType.Song:
					_listItems.Add(new SongListItem(item, SetPlaySelectCommand, RightClickPlayCommand));
					break;
				case (int)EResponseRootItemType.Mix:
					_listItems.Add(new MixListItem(Service, item, SetPlaySelectCommand, RightClickPlayCommand));
					break;
				case (int)EResponseRootItemType.Artist:
					// Artist entries become TagListItem here, while every other type that isn't a
					// song or mix falls back to DefaultListItem.
					_listItems.Add(new TagListItem(item, GetSelectRadioListCommand));
					break;
				default:
					_listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
					break;
			}
		}
	}
}
