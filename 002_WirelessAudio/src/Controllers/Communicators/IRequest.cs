/*
 * A queued request: action text, send priority and same-request filter flag.
 */
namespace WirelessAudio.Controllers.Communicators
{
    public interface IRequest
    {
        ActionPriority Priority { get; }

        string Action { get; }

        bool FilterSameRequests { get; }
    }
}
