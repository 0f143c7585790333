/*
 * Exposes one read-only string, the IP address of its implementer.
 */
namespace WirelessAudio.Controllers.Communicators
{
    public interface IIpProvider
    {
        string Ip { get; }
    }
}
