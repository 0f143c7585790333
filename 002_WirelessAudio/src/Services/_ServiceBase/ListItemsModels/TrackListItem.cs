/*
 * Track list entry that reads album, content id, description and media id from the item's XML. It
 * can also carry a check command, run on selection, and a play command for right click.
 */
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.Services._ServiceBase.ListItemsModels
{
	public class TrackListItem : AlbumListItem
	{
		#region

		private string _album = string.Empty;
		private string _contentid = string.Empty;
		private string _contentidAddOne = string.Empty;
		private string _mediaid = string.Empty;

		public TrackListItem(XElement item, ICommand itemSelectCommand, ICommand CheckOneCommand = null, ICommand rightClickPlayCommand = null)
			: base(item, itemSelectCommand)
		{
			_rightClickPlayCommand = rightClickPlayCommand;
			_checkOneCommand = CheckOneCommand;
			_album = XmlServiceHelper.GetElementValue(item, "album");
			_contentid = XmlServiceHelper.GetElementValue(item, "contentid");
			_description = XmlServiceHelper.GetElementValue(item, "description");
			_mediaid = XmlServiceHelper.GetElementValue(item, "mediaid");
			// The content id must be an integer string: "7" gives ContentidAddOne "8", while an
			// empty or non-numeric value makes int.Parse throw, and the item is never built.
			var logvalue = int.Parse(_contentid) + 1;
			_contentidAddOne = logvalue.ToString();
		}

		private ICommand _checkOneCommand;
		private bool _isPlaying;
		private string _description;
		private ICommand _rightClickPlayCommand;


		/// <summary>
		/// Raises PropertyChanged first and then runs the check command with a null parameter, on
		/// every set when one was supplied.
		/// </summary>
		public override bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				OnPropertyChanged("IsSelected");
				if (_checkOneCommand != null)
				{
					_checkOneCommand.Execute(null);
				}
			}
		}

		public bool IsPlaying
		{
			get { return _isPlaying; }
			set
			{
				_isPlaying = value;
				OnPropertyChanged("IsPlaying");
			}
		}

		public string Album
		{
			get { return _album; }
		}

		public string Contentid
		{
			get { return _contentid; }
		}

		public string ContentidAddOne
		{
			get { return _contentidAddOne; }
		}

		public override string Mediaid
		{
			get { return _mediaid; }
		}

		public string Description
		{
			get { return _description; }
		}

		public ICommand RightClickPlayCommand
		{
			get { return _rightClickPlayCommand; }
		}
	}
	#endregion
}
