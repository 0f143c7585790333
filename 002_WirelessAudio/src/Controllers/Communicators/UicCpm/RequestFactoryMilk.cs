/*
 * Builds the CPM command strings of the Milk Music player: radio info, favourite and my-station of
 * the current track, like status.
 */
namespace WirelessAudio.Controllers.Communicators.UicCpm
{
    public class RequestFactoryMilk
    {
        private static readonly string CPM = "CPM?cmd=";

        public static string GetRadioInfo()
        {
            return CPM + "<name>GetRadioInfo</name>";
        }

        public static string AddToFavorite()
        {
            return CPM + "<name>AddToFavoriteCurrentPlaying</name>";
        }

        public static string RemoveFromFavorite()
        {
            return CPM + "<name>RemoveFromFavoriteCurrentPlaying</name>";
        }

        public static string AddToMyStation()
        {
            return CPM + "<name>AddToMyStation</name>";
        }

        public static string RemoveFromStation()
        {
            return CPM + "<name>RemoveFromMyStation</name>";
        }

        public static string SetLikeStatus(int status)
        {
            return CPM + "<name>SetLikeStatus</name>" + "<p type=\"dec\" name=\"isLiked\" val=\"" + status + "\"/>";
        }
    }
}
