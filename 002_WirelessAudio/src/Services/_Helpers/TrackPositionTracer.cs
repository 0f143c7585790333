/*
 * Measures elapsed whole seconds on a stopwatch. startTracing restarts it from zero and queues a
 * request for the speaker's current play time, and getTracingResult reads and clears it. Dispose
 * just stops and clears the stopwatch.
 */
using System;
using System.Diagnostics;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;

namespace WirelessAudio.Services._Helpers
{
    public class TrackPositionTracer : IDisposable
    {
        private readonly ISpeakerCommunicator _communicator;
        private readonly Stopwatch _stopwatch;

        public TrackPositionTracer(ISpeakerCommunicator communicator)
        {
            _communicator = communicator;
            _stopwatch = new Stopwatch();
        }

        public void Dispose()
        {
            stopTracing();
        }

        private void stopTracing()
        {
            if (_stopwatch != null)
            {
                _stopwatch.Stop();
                _stopwatch.Reset();
            }
        }

        public void startTracing()
        {
            stopTracing();

            _stopwatch.Start();

            _communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.GetCurrentPlayTime(), ActionPriority.Normal);
        }

        public int getTracingResult()
        {
            int factTracingResult = 0;

            // Returns 0 if tracing was never started or the result was already read, since each
            // read stops and resets the stopwatch.
            if (_stopwatch.IsRunning)
            {
                _stopwatch.Stop();
                // Truncates to whole seconds: 2999 ms gives 2.
                factTracingResult = (int)(_stopwatch.ElapsedMilliseconds / 1000);
                _stopwatch.Reset();
            }

            return factTracingResult;
        }
    }
}
