/*
 * Builds command strings for a device's CPM interface. Each static method puts the "CPM?cmd="
 * prefix ahead of an XML-like fragment that names the command and its typed parameters, then
 * returns the text for a caller to send. No state is kept between calls.
 */
namespace WirelessAudio.Controllers.Communicators.UicCpm
{
    public class RequestsFactoryServices
    {
        private static readonly string CPM = "CPM?cmd=";
      
        public static string GetCpInfo(string sourceName)
        {
            return string.Format("{0}<name>GetCpInfo</name>" +
                                 "<p type=\"str\" name=\"cpname\" val=\"{1}\"/>", CPM, sourceName);
        }

        /// <summary>
        /// The paging pair goes out as two dec parameters, so GetCpList(0, 20) yields
        /// liststartindex 0 and listcount 20.
        /// </summary>
        public static string GetCpList(int startIndex, int count)
        {
            return string.Format("{0}<name>GetCpList</name>" +
                                 "<p type=\"dec\" name=\"liststartindex\" val=\"{1}\"/>" +
                                 "<p type=\"dec\" name=\"listcount\" val=\"{2}\"/>", CPM, startIndex, count);
        }

        public static string SetCpService(int cpServiceId)
        {
            return string.Format("{0}<name>SetCpService</name>" +
                                 "<p type=\"dec\" name=\"cpservice_id\" val=\"{1}\"/>", CPM, cpServiceId);
        }

        public static string GetDeviceId()
        {
            return string.Format("{0}<name>GetDeviceId</name>", CPM);
        }
    }
}
