/*
 * A request queue: EnqueueRequest adds a request, PopNextRequest takes the next.
 */
namespace WirelessAudio.Controllers.Communicators
{
    public interface IRequestsQueue
    {
        IRequest PopNextRequest();

        void EnqueueRequest(IRequest call);
    }
}
