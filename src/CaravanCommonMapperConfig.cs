/*
 * Builds one shared AutoMapper configuration and mapper from this profile, whose constructor
 * registers conversions between log level types, from log messages to log entries, and from roles
 * to groups. Text that does not parse as a level, ignoring case, becomes Debug; for example
 * "verbose" yields Debug. Each log entry reads the application name and the clock when it is
 * converted, not at setup, and joins global, thread and message arguments with Union, which drops
 * duplicates.
 */
using System;
using System.Linq;
using AutoMapper;
using Daltatra.Caravan.Common.Logging;
using Daltatra.Caravan.Common.Logging.Models;
using Daltatra.Caravan.Common.Security.Models;
using NLog;
using LogLevel = global::Common.Logging.LogLevel;

namespace Daltatra.Caravan.Common
{
    /// <summary>
    ///		Default mapper config.
    /// </summary>
    public sealed class CaravanCommonMapperConfig : Profile
    {
        /// <summary>
        /// Static initializers run in textual order, so Configuration must stay above Mapper; if
        /// they were swapped, CreateMapper would be called on a null Configuration during type
        /// initialization.
        /// </summary>
        public static MapperConfiguration Configuration { get; } = new MapperConfiguration(cfg =>
        {
            // AddProfile creates an instance of this class, so every mapping in the constructor
            // below is registered at this point.
            cfg.AddProfile<CaravanCommonMapperConfig>();
        });

        /// <summary>
        /// Created once from the finished configuration, so all callers share one mapper.
        /// </summary>
        public static IMapper Mapper { get; } = Configuration.CreateMapper();

        /// <summary>
        ///		Constructor.
        /// </summary>
        public CaravanCommonMapperConfig()
        {
            // String-to-LogLevel
            CreateMap<string, LogLevel>()
                .ConvertUsing((str, c) => Enum.TryParse(str, true, out LogLevel l) ? l : LogLevel.Debug);

            // LogLevel-from-NLog
            CreateMap<NLog.LogLevel, LogLevel>()
                .ConvertUsing((nlogLevel, c) => Enum.Parse<LogLevel>(nlogLevel.Name));

            // LogLevel-to-NLog
            CreateMap<LogLevel, NLog.LogLevel>()
                .ConvertUsing((logLevel, c) =>
                {
                    // Each of the seven named levels maps to the NLog level with the same name.
                    switch (logLevel)
                    {
                        case LogLevel.Trace:
                            return NLog.LogLevel.Trace;
                        case LogLevel.Debug:
                            return NLog.LogLevel.Debug;
                        case LogLevel.Info:
                            return NLog.LogLevel.Info;
                        case LogLevel.Warn:
                            return NLog.LogLevel.Warn;
                        case LogLevel.Error:
                            return NLog.LogLevel.Error;
                        case LogLevel.Fatal:
                            return NLog.LogLevel.Fatal;
                        case LogLevel.Off:
                            return NLog.LogLevel.Off;
                        // Any other value, such as an integer cast to LogLevel, throws here
                        // instead of falling back to a default level.
                        default:
                            throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, "Unknown log level");
                    }
                });

            // LogMessage-to-LogEntry
            CreateMap<LogMessage, LogEntry>()
                .ConvertUsing(logMessage => new LogEntry
                {
                    AppName = CaravanCommonConfiguration.Instance.AppName,
                    Date = CaravanServiceProvider.Clock.GetCurrentInstant().ToDateTimeUtc(),
                    ShortMessage = logMessage.ShortMessage,
                    LongMessage = logMessage.LongMessage,
                    Context = logMessage.Context,
                    Arguments = CaravanVariablesContext.GlobalVariables.ToLogEntryArguments()
                        .Union(CaravanVariablesContext.ThreadVariables.ToLogEntryArguments())
                        .Union(logMessage.Arguments)
                        .ToArray()
                });

            // SecRole-to-SecGroup
            CreateMap<SecRole, SecGroup>()
                .ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.GroupId))
                .ForMember(dst => dst.Name, opts => opts.MapFrom(src => src.GroupName))
                .ForMember(dst => dst.Description, opts => opts.MapFrom(src => src.GroupDescription))
                .ForMember(dst => dst.Notes, opts => opts.Ignore())
                .ForMember(dst => dst.Roles, opts => opts.Ignore());
        }
    }
}
