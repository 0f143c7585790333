/*
 * Treats a thumbnail URL as valid when its whole content can be downloaded as a string; a null or
 * empty URL, or any exception during the download, gives false.
 */
namespace WirelessAudio.Helpers {
    using System.Net;

    public static class ThumbnailHelper {
        public static bool CheckValidThumbnailUrl(string thumbnailUrl) {
            if (string.IsNullOrEmpty(thumbnailUrl)) {
                return false;
            }
            using (var webClient = new WebClient()) {
                bool result = false;
                try {
                    webClient.DownloadString(thumbnailUrl);
                    result = true;
                } catch {

                }
                return result;
            }
        }
    }
}
