/*
 * Artist row in PC search results; selecting it passes the item to NewPlayCommand, which must be
 * set first, and the command can execute only while a view model is present.
 */
using System.Windows.Input;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services.GlobalSearch.Models
{
	public class MyPcArtistListItem : MyPcBaseMusicListItem
	{
		#region

		public MyPcArtistListItem(ServiceBaseViewModel serviceBaseViewModel, string objectId, string dmsUid)
			: base(serviceBaseViewModel, objectId, dmsUid)
		{

		}

		private void PlayArtistExecute()
		{
			_newplayCommand.Execute(this);
		}

		private ICommand _itemSelectCommand;

		public override ICommand ItemSelectCommand
		{
			get
			{
				// Recreated on each read rather than cached.
				return _itemSelectCommand = new RelayCommand(
					(e) =>
					{
                              PlayArtistExecute();
					},
					(p) => _serviceBaseViewModel != null);
			}
		}
		#endregion
		private ICommand _newplayCommand;
		/// <summary>
		/// Overrides with a separate field, so values stored through the base property are not seen
		/// here.
		/// </summary>
		public override ICommand NewPlayCommand
		{
			get { return _newplayCommand; }
			set
			{
				_newplayCommand = value;
				OnPropertyChanged("NewPlayCommand");
			}
		}
	}
}
