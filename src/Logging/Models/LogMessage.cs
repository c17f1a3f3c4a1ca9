using System.Collections.Generic;

namespace Daltatra.Caravan.Common.Logging.Models
{
    /// <summary>
    ///   A message to be logged.
    /// </summary>
    public sealed class LogMessage
    {
        /// <summary>
        ///   Short message.
        /// </summary>
        public string ShortMessage { get; set; }

        /// <summary>
        ///   Long message.
        /// </summary>
        public string LongMessage { get; set; }

        /// <summary>
        ///   Context in which the message was logged.
        /// </summary>
        public string Context { get; set; }

        /// <summary>
        ///   Message arguments, as name/value pairs.
        /// </summary>
        public IList<KeyValuePair<string, string>> Arguments { get; set; }
    }
}
