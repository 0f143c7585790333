/*
 * Represents the PC media source, registering under ESourceId.MyPc with a fixed title and icon. It
 * builds its songs, albums and playlist sub-models once, in the constructor. Offline availability
 * depends only on whether MyPcUuid has been set.
 */
using WirelessAudio.Resources;
using WirelessAudio.Models.Enums;
using WirelessAudio.Models.SourceModels.Abstract;
using WirelessAudio.Models.SourceModels.MyPc;
using WirelessAudio.Models.SourceModels.MyPc.Albums;
using WirelessAudio.Models.SourceModels.MyPc.Songs;

namespace WirelessAudio.Models.SourceModels
{
	public class MyPcSourceModel : BaseSourceModel, IMyPcSourceModel
	{
		#region props
		private ISongsModel _songsModel;
		public ISongsModel SongsModel
		{
			get { return _songsModel; }
			private set { _songsModel = value; }
		}

		private readonly IPlaylistCollection _playlistCollection;

		private IAlbumsModel _albumsModel;
		public IAlbumsModel AlbumsModel
		{
			get { return _albumsModel; }
		}
		#endregion

		#region offline mode
	    public string MyPcUuid { get; set; }

	    public bool MyPcAvailable
	    {
	        // Any non-null value, whatever its content, counts as available.
	        get { return MyPcUuid != null; }
	    }
	    #endregion

		public MyPcSourceModel(bool enabled)
			: base(ESourceId.MyPc, Common.Title_MyPC, "/Resources/Images/icon_source_pc.png", enabled)
		{
			SongsModel = new SongsModel();
		    _albumsModel = new AlbumsModel();
			// Readonly, so the collection instance lasts as long as the model, and callers change
			// its contents instead of replacing it.
			_playlistCollection = new PlaylistCollection();
		}

	    public IPlaylistCollection PlaylistCollection
	    {
	        get { return this._playlistCollection; }
	    }
	}
}
