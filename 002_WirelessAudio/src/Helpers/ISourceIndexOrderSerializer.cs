/*
 * Serialize takes a List<SourceOrder> and Deserialize returns a list of the same type, so the pair
 * round-trips.
 */
using System.Collections.Generic;

namespace WirelessAudio.Helpers
{
    public interface ISourceIndexOrderSerializer
    {
        void Serialize(List<SourceOrder> playlistCollection);
        List<SourceOrder> Deserialize();
    }
}
