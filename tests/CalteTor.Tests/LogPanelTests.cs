/*
 * Checks WpfTarget as an NLog target. Entries logged before anyone subscribes are kept and
 * replayed in order when a handler subscribes, and later entries are forwarded as they arrive.
 * NLog levels map to the panel's entry types, and what the handler logs itself is not fed back to
 * it. Each test builds its own LogFactory whose single rule sends every logger, from Trace up, to
 * the target, so no global NLog configuration is touched.
 */
using System.Collections.Generic;
using NLog;
using NLog.Config;
using Xunit;

namespace CalteTor.Tests
{
    public class LogPanelTests
    {
        static LogFactory Configure(WpfTarget target)
        {
            var configuration = new LoggingConfiguration();
            configuration.AddTarget("wpf", target);
            configuration.LoggingRules.Add(new LoggingRule("*", NLog.LogLevel.Trace, target));
            return new LogFactory(configuration);
        }

        [Fact]
        public void EntriesAreBufferedUntilSubscribeThenReplayedAndForwarded()
        {
            var target = new WpfTarget();
            var factory = Configure(target);
            factory.GetLogger("General").Info("before");
            factory.GetLogger("Voice").Info("spoken");

            var seen = new List<LogEntry>();
            target.SubscribeWpfTarget(seen.Add);
            Assert.Equal(new[] { "before", "spoken" }, seen.ConvertAll(e => e.Message));
            // LogType depends on the logger as well as the level: Info from General shows as Info,
            // but Info from Voice shows as Voice.
            Assert.Equal("Info,Voice", string.Join(",", seen.ConvertAll(e => e.LogType)));
            // Index increases with each entry, which is how the replay keeps the order in which
            // entries were logged.
            Assert.True(seen[0].Index < seen[1].Index);

            factory.GetLogger("General").Warn("after");
            Assert.Equal("after", seen[2].Message);
            // A count of three shows that the two buffered entries were not replayed again when
            // the live one arrived.
            Assert.Equal(3, seen.Count);
        }

        [Fact]
        public void LevelsMapToEntryTypes()
        {
            var target = new WpfTarget();
            var factory = Configure(target);
            var seen = new List<LogEntry>();
            target.SubscribeWpfTarget(seen.Add);

            var logger = factory.GetLogger("Voice");
            // There is no Info call here, because Info on the Voice logger gives Voice rather than
            // a level name.
            logger.Trace("t");
            logger.Debug("d");
            logger.Warn("w");
            logger.Error("e");
            logger.Fatal("f");

            // Debug maps to Dialog, and Error and Fatal both map to Error.
            Assert.Equal("Trace,Dialog,Warning,Error,Error", string.Join(",", seen.ConvertAll(e => e.LogType)));
        }

        [Fact]
        public void WhatTheHandlerLogsItselfIsDropped()
        {
            var target = new WpfTarget();
            var factory = Configure(target);
            factory.GetLogger("General").Info("buffered");
            var seen = new List<string>();
            target.SubscribeWpfTarget(e =>
            {
                seen.Add(e.Message);
                // This logs during both the replay of "buffered" and the delivery of "live", and
                // neither copy reaches seen.
                factory.GetLogger("General").Info("from handler");
            });

            factory.GetLogger("General").Info("live");

            Assert.Equal(new[] { "buffered", "live" }, seen);
        }
    }
}
