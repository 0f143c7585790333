/*
 * Search-result radio entry built on ArtistListItem that adds a description and a media id, read
 * from child elements of the same XML item the base constructor receives.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._Helpers;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services.GlobalSearch.Models
{
	public class GblSearchRadioListItem : ArtistListItem
	{
		#region

		private string _description;
		private string _mediaid = string.Empty;


		public GblSearchRadioListItem(XElement item, ICommand itemSelectCommand)
			: base(item, itemSelectCommand)
		{
			_description = XmlServiceHelper.GetElementValue(item, "description");
			_mediaid = XmlServiceHelper.GetElementValue(item, "mediaid");
		}

		public string Description
		{
			get { return _description; }
		}

		/// <summary>
		/// Stores the flag and raises PropertyChanged, with no other side effect on selection.
		/// </summary>
		public override bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				OnPropertyChanged("IsSelected");
			}
		}

		public override string Mediaid
		{
			get { return _mediaid; }
		}

		#endregion
	}
}
