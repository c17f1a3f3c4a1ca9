using System.Collections.Generic;
using System.Linq;
using NLog;

namespace Daltatra.Caravan.Common.Logging
{
    /// <summary>
    ///   Variables which are added to every log entry, either global or thread-local.
    /// </summary>
    public sealed class CaravanVariablesContext
    {
        private readonly CaravanVariablesContextMode _mode;

        private CaravanVariablesContext(CaravanVariablesContextMode mode)
        {
            _mode = mode;
        }

        /// <summary>
        ///   Variables shared by all threads, kept in <see cref="GlobalDiagnosticsContext"/>.
        /// </summary>
        public static CaravanVariablesContext GlobalVariables { get; } = new CaravanVariablesContext(CaravanVariablesContextMode.Global);

        /// <summary>
        ///   Variables owned by the current thread, kept in <see cref="MappedDiagnosticsContext"/>.
        /// </summary>
        public static CaravanVariablesContext ThreadVariables { get; } = new CaravanVariablesContext(CaravanVariablesContextMode.Thread);

        /// <summary>
        ///   Each variable set in this context, as a name/value pair.
        /// </summary>
        public IList<KeyValuePair<string, string>> ToLogEntryArguments()
        {
            return _mode == CaravanVariablesContextMode.Global
                ? GlobalDiagnosticsContext.GetNames().Select(n => new KeyValuePair<string, string>(n, GlobalDiagnosticsContext.Get(n))).ToList()
                : MappedDiagnosticsContext.GetNames().Select(n => new KeyValuePair<string, string>(n, MappedDiagnosticsContext.Get(n))).ToList();
        }
    }
}
