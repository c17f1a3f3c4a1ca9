using System;
using System.Collections.Generic;

namespace Daltatra.Caravan.Common.Logging.Models
{
    /// <summary>
    ///   A logged entry, built from a <see cref="LogMessage"/>.
    /// </summary>
    public sealed class LogEntry
    {
        /// <summary>
        ///   Name of the application which logged the entry.
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        ///   When the entry was logged (UTC).
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        ///   Short message.
        /// </summary>
        public string ShortMessage { get; set; }

        /// <summary>
        ///   Long message.
        /// </summary>
        public string LongMessage { get; set; }

        /// <summary>
        ///   Context in which the entry was logged.
        /// </summary>
        public string Context { get; set; }

        /// <summary>
        ///   Entry arguments, as name/value pairs.
        /// </summary>
        public IList<KeyValuePair<string, string>> Arguments { get; set; }
    }
}
