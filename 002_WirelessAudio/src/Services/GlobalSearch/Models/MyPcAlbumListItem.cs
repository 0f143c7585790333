/*
 * Album row in PC search results whose selection and play button both hand the item itself to
 * NewPlayCommand, which must be assigned before either command runs or the call throws
 * NullReferenceException.
 */
using System.Windows;
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._PlayerViewModels;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services.GlobalSearch.Models
{
    public class MyPcAlbumListItem : MyPcBaseMusicListItem
	{
		#region

		private ICommand _playAlbumCommand;

		public MyPcAlbumListItem(ServiceBaseViewModel serviceBaseViewModel, string objectId, string dmsUid)
			: base(serviceBaseViewModel, objectId, dmsUid)
		{
		}

		public ICommand PlayAlbumCommand
		{
			get { return _playAlbumCommand ?? (_playAlbumCommand = new RelayCommand((e) => { PlayAlbumExecute(); })); }
		}

		private void PlayAlbumExecute()
		{
			_newplayCommand.Execute(this);
		}
		private ICommand _itemSelectCommand;

		public override ICommand ItemSelectCommand
		{
			get
			{
				// A new command is built on every read, unlike PlayAlbumCommand, which is cached;
				// it can execute only while a view model is present.
				return _itemSelectCommand = new RelayCommand(
					(e) =>
					{

						PlayAlbumExecute();
					},
					(p) => _serviceBaseViewModel != null);
			}
		}
		#endregion
		private ICommand _newplayCommand;
		/// <summary>
		/// Keeps its own backing field, so the command stored by the base class's property is not
		/// the one used here.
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
