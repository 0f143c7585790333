/*
 * Sends one request string; the transport is left to implementers.
 */
namespace WirelessAudio.Controllers.Communicators
{
    public interface IRequestSender
    {
        void SendRequest(string request);
    }
}
