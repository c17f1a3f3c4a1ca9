using System;

namespace Daltatra.Caravan.Common.Diagnostics.Models
{
    /// <summary>
    /// Performance result.
    /// </summary>
    public sealed class PerfResult
    {
        /// <summary>
        /// The elapsed time between first sampling and last sampling.
        /// </summary>
        public TimeSpan Elapsed { get; set; }

        /// <summary>
        /// Current working set (in bytes).
        /// </summary>
        public long WorkingSetBytes { get; set; }

        /// <summary>
        /// Current working set, minus initial working set (in bytes).
        /// </summary>
        public long WorkingSetDeltaBytes { get; set; }

        /// <summary>
        /// Elapsed time between samples (in seconds), rounded to one decimal.
        /// </summary>
        public string ElapsedSecondsString => (Elapsed.TotalMilliseconds / 1000.0).ToString("0.0");

        /// <summary>
        /// Elapsed time between samples (in milliseconds).
        /// </summary>
        public string ElapsedMillisecondsString => Elapsed.TotalMilliseconds.ToString();

        /// <summary>
        /// Working set (in megabytes, or MiB).
        /// </summary>
        public string WorkingSetMegabytesString => (WorkingSetBytes / (1024 * 1024)).ToString();

        /// <summary>
        /// Working set, minus initial working set (in megabytes, or MiB).
        /// </summary>
        public string WorkingSetDeltaMegabytesString => (WorkingSetDeltaBytes / (1024 * 1024)).ToString();
    }
}
