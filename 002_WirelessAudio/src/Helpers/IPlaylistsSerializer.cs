/*
 * Serialize takes an IPlaylistCollection and Deserialize returns one, so a round trip stays on the
 * same type.
 */
using WirelessAudio.Models.SourceModels.MyPc;

namespace WirelessAudio.Helpers
{
    public interface IPlaylistsSerializer
    {
        void Serialize(IPlaylistCollection playlistCollection);
        IPlaylistCollection Deserialize();
    }
}
