/*
 * Checks the shared mapper's conversions: level names and NLog levels into Common.Logging levels
 * and back, LogMessage into LogEntry, and SecRole into SecGroup. Mapping a LogEntry adds the
 * configured app name, a UTC date from the shared clock and the variables of both NLog diagnostics
 * contexts. That test changes process-wide state (the configuration's app name and both contexts),
 * so it restores everything in a finally block.
 */
using System;
using System.Collections.Generic;
using Daltatra.Caravan.Common.Logging.Models;
using Daltatra.Caravan.Common.Security.Models;
using NLog;
using Xunit;
using LogLevel = global::Common.Logging.LogLevel;

namespace Daltatra.Caravan.Common.Tests
{
    public sealed class CaravanCommonMapperConfigTests
    {
        /// <summary>
        /// Each pair links a Common.Logging level to the NLog level with the same name, and both
        /// mapping directions are tested over this one table. All is not in it; mapping All to NLog
        /// is expected to throw, as a test below checks.
        /// </summary>
        private static readonly (LogLevel Level, NLog.LogLevel NLogLevel)[] SameNamedLevels =
        {
            (LogLevel.Trace, NLog.LogLevel.Trace),
            (LogLevel.Debug, NLog.LogLevel.Debug),
            (LogLevel.Info, NLog.LogLevel.Info),
            (LogLevel.Warn, NLog.LogLevel.Warn),
            (LogLevel.Error, NLog.LogLevel.Error),
            (LogLevel.Fatal, NLog.LogLevel.Fatal),
            (LogLevel.Off, NLog.LogLevel.Off)
        };

        [Fact]
        public void StringMapsToLogLevelInAnyCaseAndUnknownGivesDebug()
        {
            // Matching ignores case, so "wARn" gives Warn; a name that matches no level, such as
            // "loud", falls back to Debug instead of throwing.
            Assert.Equal(LogLevel.Warn, CaravanCommonMapperConfig.Mapper.Map<LogLevel>("wARn"));
            Assert.Equal(LogLevel.Fatal, CaravanCommonMapperConfig.Mapper.Map<LogLevel>("Fatal"));
            Assert.Equal(LogLevel.Debug, CaravanCommonMapperConfig.Mapper.Map<LogLevel>("loud"));
        }

        [Fact]
        public void NLogLevelMapsToTheLevelOfTheSameName()
        {
            foreach (var (level, nlogLevel) in SameNamedLevels)
            {
                Assert.Equal(level, CaravanCommonMapperConfig.Mapper.Map<LogLevel>(nlogLevel));
            }
        }

        [Fact]
        public void LogLevelMapsToTheNLogLevelOfTheSameName()
        {
            foreach (var (level, nlogLevel) in SameNamedLevels)
            {
                // Assert.Same, not Equal: the mapper must return the very NLog level instance, for
                // example NLog.LogLevel.Warn itself.
                Assert.Same(nlogLevel, CaravanCommonMapperConfig.Mapper.Map<NLog.LogLevel>(level));
            }
        }

        [Fact]
        public void LogLevelOutsideTheSevenIsRejected()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => CaravanCommonMapperConfig.Mapper.Map<NLog.LogLevel>(LogLevel.All));
        }

        [Fact]
        public void LogMessageMapsToLogEntryWithContextVariables()
        {
            var appName = CaravanCommonConfiguration.Instance.AppName;
            // The old app name is kept and put back in finally, because every test in the process
            // shares the configuration instance.
            CaravanCommonConfiguration.Instance.AppName = "caravan-tests";
            GlobalDiagnosticsContext.Set("global", "g");
            MappedDiagnosticsContext.Set("thread", "t");
            try
            {
                var message = new LogMessage
                {
                    ShortMessage = "short",
                    LongMessage = "long",
                    Context = "ctx",
                    Arguments = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("arg", "a") }
                };

                // Two clock readings around Map bound the entry's date, so the mapper must read
                // the shared clock during the call and produce a UTC date.
                var before = CaravanServiceProvider.Clock.GetCurrentInstant().ToDateTimeUtc();
                var entry = CaravanCommonMapperConfig.Mapper.Map<LogEntry>(message);
                var after = CaravanServiceProvider.Clock.GetCurrentInstant().ToDateTimeUtc();

                Assert.Equal("caravan-tests", entry.AppName);
                Assert.Equal(DateTimeKind.Utc, entry.Date.Kind);
                Assert.InRange(entry.Date, before, after);
                Assert.Equal("short", entry.ShortMessage);
                Assert.Equal("long", entry.LongMessage);
                Assert.Equal("ctx", entry.Context);
                // Order matters here: global variables come first, then thread variables, then the
                // message's own arguments.
                Assert.Equal(new[]
                {
                    new KeyValuePair<string, string>("global", "g"),
                    new KeyValuePair<string, string>("thread", "t"),
                    new KeyValuePair<string, string>("arg", "a")
                }, entry.Arguments);
            }
            finally
            {
                // Removing both variables keeps them out of later tests, which read the same
                // process-wide contexts.
                GlobalDiagnosticsContext.Remove("global");
                MappedDiagnosticsContext.Remove("thread");
                CaravanCommonConfiguration.Instance.AppName = appName;
            }
        }

        [Fact]
        public void SecRoleMapsToSecGroup()
        {
            var role = new SecRole { GroupId = 7, GroupName = "admins", GroupDescription = "Administrators" };

            var group = CaravanCommonMapperConfig.Mapper.Map<SecGroup>(role);

            // The role's GroupId, GroupName and GroupDescription become the group's Id, Name and
            // Description.
            Assert.Equal(7, group.Id);
            Assert.Equal("admins", group.Name);
            Assert.Equal("Administrators", group.Description);
        }
    }
}
