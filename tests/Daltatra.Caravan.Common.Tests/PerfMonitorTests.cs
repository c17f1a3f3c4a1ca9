/*
 * Checks PerfMonitor, which writes elapsed time and working set into a PerfResult when Sample is
 * called and again when it is disposed. It also checks the result's formatted strings. The memory
 * test allocates 64 MiB and writes to each page while the monitor runs, so the delta taken at
 * Dispose has to show the growth.
 */
using System;
using System.Globalization;
using System.Threading;
using Daltatra.Caravan.Common.Diagnostics;
using Daltatra.Caravan.Common.Diagnostics.Models;
using Xunit;

namespace Daltatra.Caravan.Common.Tests
{
    public sealed class PerfMonitorTests
    {
        private const int MiB = 1024 * 1024;

        [Fact]
        public void SampleAndDisposeStoreElapsedTimeAndWorkingSet()
        {
            var result = new PerfResult();
            byte[] memory;
            using (var monitor = new PerfMonitor(result))
            {
                Thread.Sleep(20);
                // Sample fills the result while the monitor keeps running, so the figures can be
                // read before Dispose.
                monitor.Sample();
                Assert.True(result.Elapsed >= TimeSpan.FromMilliseconds(20));
                Assert.True(result.WorkingSetBytes > 0);

                memory = new byte[64 * MiB];
                // Writing one byte every 4096 bytes touches each page, so the memory is actually
                // committed and counts in the working set.
                for (var i = 0; i < memory.Length; i += 4096)
                {
                    memory[i] = 1;
                }
                Thread.Sleep(150);
            }

            // KeepAlive holds the array until after Dispose has taken its reading, so the
            // collector cannot free it before the delta is measured.
            GC.KeepAlive(memory);
            Assert.True(result.Elapsed >= TimeSpan.FromMilliseconds(170));
            // The delta must reach at least 32 MiB, which is half of the 64 MiB touched inside the
            // monitor.
            Assert.True(result.WorkingSetDeltaBytes >= 32 * MiB, $"Delta was {result.WorkingSetDeltaBytes} bytes");
        }

        [Fact]
        public void NullResultIsRejected()
        {
            Assert.Throws<ArgumentNullException>(() => new PerfMonitor(null));
        }

        [Fact]
        public void ResultFormatsItsFigures()
        {
            var culture = CultureInfo.CurrentCulture;
            // Invariant culture fixes the decimal separator to a point, so "1.3" can be compared
            // exactly; the old culture is restored in finally.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var result = new PerfResult
                {
                    Elapsed = TimeSpan.FromMilliseconds(1260),
                    WorkingSetBytes = 3 * MiB + 10,
                    WorkingSetDeltaBytes = -2 * MiB
                };

                // 1260 ms is 1.26 s, shown with one decimal as "1.3", while milliseconds are shown
                // whole as "1260".
                Assert.Equal("1.3", result.ElapsedSecondsString);
                Assert.Equal("1260", result.ElapsedMillisecondsString);
                // 3 MiB plus 10 bytes shows as "3", so the extra bytes do not appear; -2 MiB keeps
                // its sign as "-2".
                Assert.Equal("3", result.WorkingSetMegabytesString);
                Assert.Equal("-2", result.WorkingSetDeltaMegabytesString);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
