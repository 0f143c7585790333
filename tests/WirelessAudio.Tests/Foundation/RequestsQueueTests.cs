/*
 * Tests RequestsQueue's order and filtering. High requests go before Normal ones and Normal before
 * Low, and requests of equal priority come out in the order they were added. PopNextRequest
 * returns null once the queue is empty. A request whose third argument is true replaces the queued
 * request with the same name.
 */
using WirelessAudio.Controllers.Communicators;
using Xunit;

namespace WirelessAudio.Tests.Foundation
{
    public class RequestsQueueTests
    {
        [Fact]
        public void HighGoesFirst_OtherwiseInOrder()
        {
            var queue = new RequestsQueue();
            queue.EnqueueRequest(new Request("a"));
            queue.EnqueueRequest(new Request("b", ActionPriority.Low));
            queue.EnqueueRequest(new Request("c"));
            queue.EnqueueRequest(new Request("d", ActionPriority.High));

            // Trace: "d" is High and goes first. "a" and "c" are Normal and keep their order. "b"
            // is Low and comes last.
            Assert.Equal("d", queue.PopNextRequest().Action);
            Assert.Equal("a", queue.PopNextRequest().Action);
            Assert.Equal("c", queue.PopNextRequest().Action);
            Assert.Equal("b", queue.PopNextRequest().Action);
            Assert.Null(queue.PopNextRequest());
        }

        [Fact]
        public void FilteredRequestReplacesTheOneWithTheSameName()
        {
            var queue = new RequestsQueue();
            queue.EnqueueRequest(new Request("<name>SetVolume</name><p>1</p>", ActionPriority.Normal, true));
            queue.EnqueueRequest(new Request("<name>GetMute</name>"));
            queue.EnqueueRequest(new Request("<name>SetVolume</name><p>9</p>", ActionPriority.Normal, true));

            // The second SetVolume took the first one's place ahead of GetMute instead of going to
            // the back. Only one SetVolume remains.
            Assert.Equal("<name>SetVolume</name><p>9</p>", queue.PopNextRequest().Action);
            Assert.Equal("<name>GetMute</name>", queue.PopNextRequest().Action);
            Assert.Null(queue.PopNextRequest());
        }
    }
}
