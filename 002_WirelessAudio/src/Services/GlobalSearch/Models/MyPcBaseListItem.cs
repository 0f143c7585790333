/*
 * Base list item that only records the object id given at construction and exposes it as ObjectID.
 */
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.GlobalSearch.Models
{
	public class MyPcBaseListItem : BaseListItem
	{
		#region

		protected string _objectId = string.Empty;

		public MyPcBaseListItem(string objectId)
		{
			_objectId = objectId;
		}

		public string ObjectID
		{
			get { return _objectId; }
		}

		#endregion
	}
}
