using global::Common.Logging;
using NodaTime;
using NLog;

namespace Daltatra.Caravan.Common
{
    /// <summary>
    ///		Application configuration.
    /// </summary>
    public sealed class CaravanCommonConfiguration
    {
        /// <summary>
        ///		Configuration singleton instance.
        /// </summary>
        public static CaravanCommonConfiguration Instance { get; } = new CaravanCommonConfiguration();

        /// <summary>
        ///		Cache entries lifetime. Defaults to <c>30</c> minutes.
        /// </summary>
        public Duration CacheLifetime { get; set; } = Duration.FromMinutes(30);

        /// <summary>
        ///		Current application name.
        /// </summary>
        public string AppName { get; set; }
    }
}
