using NodaTime;

namespace Daltatra.Caravan.Common
{
    /// <summary>
    ///		Services shared by the library.
    /// </summary>
    public static class CaravanServiceProvider
    {
        /// <summary>
        ///		Clock used to date log entries: the system clock.
        /// </summary>
        public static IClock Clock { get; } = SystemClock.Instance;
    }
}
