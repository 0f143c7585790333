/*
 * Turns the home list response into item view models and records whether any songs are present.
 * Selected items can be deleted as favourites: the delete command asks for confirmation and then
 * sends one remove request listing the selected content IDs. A "FavoriteRemoved" callback
 * registered in the constructor removes the selected rows, but only once the response reports
 * success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;

using WirelessAudio.Models;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services.EightTracks.ViewModels
{
	public class EightTracksHomeMenuItem : BaseMenuItem
	{
		bool _hasTracks;

		public EightTracksHomeMenuItem(IServiceBase service, int id, String name)
			: base(service, id, name)
		{
			// The callback key is passed through the service's RegisterCallBack, which can add a
			// service-specific prefix to it.
			_service.RegisterCallBack("FavoriteRemoved", new STARelayCommand(FavoriteRemovedResponse));
		}

		public bool HasTracks
		{
			get { return _hasTracks; }
			set { _hasTracks = value; OnPropertyChanged("HasTracks"); }
		}

		public override void ProcessListResponce(XElement root)
		{
			base.ProcessListResponce(root);

			// This is recomputed after every list response, so HasTracks is false for an empty
			// list or a list with no SongListItem.
			HasTracks = _listItems.Any(o => o is SongListItem);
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
					_listItems.Add(new MixListItem(_service, item, SetPlaySelectCommand, RightClickPlayCommand));
					break;
				case (int)EResponseRootItemType.Artist:
					_listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
					break;
				default:
					_listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
					break;
			}
		}

		void FavoriteRemovedResponse(object e)
		{			
			if(e is XElement)
			{
				// Any result other than "ok" leaves the list untouched, so the rows stay selected
				// and the user can retry.
				if (XmlServiceHelper.GetElementAttrValue(e as XElement, "response", "result") != "ok")
				{
					return;
				}
				
				// The loop walks a copied snapshot, because removing from _listItems while
				// enumerating it directly would break the enumeration.
				foreach (var item in _listItems.ToList())
				{
					if (item.IsSelected) _listItems.Remove(item);
				}
			}		
		}

		#region DeleteFavoriteCommand

		ICommand _deleteFavoriteCommand;

		public ICommand DeleteFavoriteCommand
		{
			get { return _deleteFavoriteCommand ?? (_deleteFavoriteCommand = new RelayCommand(ExecuteDeleteFavoriteCommand, CanExecuteDeleteFavoriteCommand)); }
		}

		bool CanExecuteDeleteFavoriteCommand(object obj)
		{
			// Non-song items are skipped, so AllSelected is true when every song is selected, and
			// also when the list holds no songs at all.
			_allSelected = _listItems.All(o => !(o is SongListItem) || o.IsSelected);
			OnPropertyChanged("AllSelected");
			return _listItems.Any(i => i.IsSelected);
		}

		void ExecuteDeleteFavoriteCommand(object obj)
		{
			Action deleteAction = () =>
			{
				// Only the selected items' ContentIDs go into the request, boxed as objects to
				// match the factory's parameter array.
				Object[] objArr = (from n in _listItems.Where(n => n.IsSelected) select (Object)n.ContentID).ToArray();
				_service.SendRequest(CPMRequestFactory.Get("RemoveFromFavorite", objArr, "item"));
			};

			// The request is sent only when the user answers Yes; the No action is null and does
			// nothing.
			PopUpFactory.CreateQuestionDialogPopUp(new PopUpModel(Resources.Common.Base_DELETE, "Delete selected item(s)?"), Models.Enums.EPopUpActions.Yes | Models.Enums.EPopUpActions.No, deleteAction, null);
		}

		#endregion
	}
}
