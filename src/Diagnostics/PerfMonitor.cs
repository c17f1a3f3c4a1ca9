using Daltatra.Caravan.Common.Diagnostics.Models;
using PommaLabs.Thrower;
using System;
using System.Diagnostics;

namespace Daltatra.Caravan.Common.Diagnostics
{
    /// <summary>
    /// Performance monitor.
    /// </summary>
    public sealed class PerfMonitor : IDisposable
    {
        private static readonly Process CurrentProcess = Process.GetCurrentProcess();

        private readonly PerfResult _result;
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private long _initialWorkingSet;
        private bool _disposed;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="result">Target object where execution statistics will be stored.</param>
        public PerfMonitor(PerfResult result)
        {
            Raise.ArgumentNullException.IfIsNull(result, nameof(result), "Result object is mandatory and cannot be null");
            _result = result;
            // Measuring starts as soon as the monitor is built.
            Restart();
        }

        /// <summary>
        /// Hot sampling of performance data.
        /// </summary>
        public void Sample()
        {
            _result.Elapsed = _stopwatch.Elapsed;
            CurrentProcess.Refresh();
            _result.WorkingSetBytes = CurrentProcess.WorkingSet64;
            // This can be negative when the process released memory since Restart.
            _result.WorkingSetDeltaBytes = _result.WorkingSetBytes - _initialWorkingSet;
        }

        /// <summary>
        /// Restarts the performance monitor.
        /// </summary>
        public void Restart()
        {
            // The baseline is read before the clock restarts, so the cost of reading it stays out
            // of the timed span.
            CurrentProcess.Refresh();
            _initialWorkingSet = CurrentProcess.WorkingSet64;
            _stopwatch.Restart();
        }

        private void Dispose(bool disposing)
        {
            // A second Dispose does nothing, so the result keeps the values from the first one.
            if (!_disposed)
            {
                if (disposing)
                {
                    // Stopping before the final sample fixes Elapsed, so the figures stored on the
                    // result match the stopped clock.
                    _stopwatch.Stop();
                    Sample();
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// Samples the performance data for the last time.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
    }
}
