using WirelessAudio.Models.SourceModels.Abstract;

namespace WirelessAudio.ViewModels
{
    /// <summary>
    ///     Interface of SourceViewModel used in Player
    /// </summary>
    public interface ISourceViewModel
    {
        /// <summary>
        ///     Source Model of the MusicSource, contains Title and StreamURI
        /// </summary>
        ISourceModel SourceModel { get; }
    }
}
