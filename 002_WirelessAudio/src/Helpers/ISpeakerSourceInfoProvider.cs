using WirelessAudio.Models;
using WirelessAudio.Models.Enums;

namespace WirelessAudio.Helpers
{
    /// <summary>
    /// Provides speaker information based on the source selected by the user.
    /// </summary>
    public interface ISpeakerSourceInfoProvider
    {
        /// <summary>
        /// Provides information about speaker for the given source type.
        /// </summary>
        /// <param name="sourceType">
        /// UI requested speaker type.
        /// </param>
        /// <returns>
        /// Returns SpeakerSourceInfoModel instance.
        /// </returns>
        SpeakerSourceInfoModel GetSourceInfoBy(ConnectionType sourceType);
    }
}
