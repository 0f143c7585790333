/*
 * Carries the images and header or info texts shown for one speaker input source, keyed by its
 * connection type. The setters are private, so the values are fixed once a constructor returns.
 */
using WirelessAudio.Models.Enums;

namespace WirelessAudio.Models
{
    public class SpeakerSourceInfoModel
    {
        #region Public Properties
        public ConnectionType SourceType { get; private set; }
        public string SmallImage { get; private set; }
        public string LargeImage { get; private set; }
        public string SourceHeader { get; private set; }

        public string SourceHeaderReady { get; private set; }

        public string NotConnectedHeader { get; private set; }
        public string NotConnectedInfo { get; private set; }

        public string ConnectedHeader { get; private set; }
        #endregion Public Properties

        #region C-tor

        public SpeakerSourceInfoModel() { }
        /// <summary>
        /// Fills all eight properties from positional arguments. The six string parameters after
        /// the two images share one type, so their order must match the caller's. The parameterless
        /// constructor above leaves every string null.
        /// </summary>
        public SpeakerSourceInfoModel(ConnectionType sourceType, string smallImage, string largeImage, string sourceHeader, string sourceHeaderReady, string notConnectedHeader, string notConnectedInfo, string connectedHeader)
        {
            SourceType = sourceType;

            SmallImage = smallImage;
            LargeImage = largeImage;

            SourceHeader = sourceHeader;

            NotConnectedHeader = notConnectedHeader;
            NotConnectedInfo = notConnectedInfo;

            ConnectedHeader = connectedHeader;

            SourceHeaderReady = sourceHeaderReady;
        }
        #endregion
    }
}
