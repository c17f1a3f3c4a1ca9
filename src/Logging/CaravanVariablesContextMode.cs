using NLog;
using System.Threading;

namespace Daltatra.Caravan.Common.Logging
{
    /// <summary>
    ///   Manages the local state of the class, that is, if the global or the thread-local data
    ///   structure is being used.
    /// </summary>
    internal enum CaravanVariablesContextMode
    {
        /// <summary>
        ///   Global mode is activated, meaning that variables are saved in a static object,
        ///   which is isolated to each appdomain. Therefore, the data is shared by all the threads.
        ///   The code uses <see cref="GlobalDiagnosticsContext"/> wrappers.
        /// </summary>
        Global = 1,

        /// <summary>
        ///   Thread mode is activated, meaning that variables are backed by the current thread's
        ///   <see cref="ThreadLocal{T}.Value"/>. Therefore, the data is owned by the current thread.
        ///   The code uses <see cref="MappedDiagnosticsContext"/> wrappers.
        /// </summary>
        Thread = 2
    }
}
