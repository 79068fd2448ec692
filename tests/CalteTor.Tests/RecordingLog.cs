/*
 * A test ILog that drops every level except errors, which it keeps as text so a test can check
 * that none occurred. ErrorException adds the exception's ToString after a colon.
 */
using System;
using System.Collections.Generic;

namespace CalteTor.Tests
{
    /// <summary>
    /// Stands in for FullLog, which shows a WPF message box and can't be created under Mono.
    /// </summary>
    public class RecordingLog : ILog
    {
        /// <summary>
        /// Both writers lock on the list itself, so errors logged from several threads at once are
        /// all kept. Read it under the same lock, or only after those threads have stopped.
        /// </summary>
        public readonly List<string> Errors = new List<string>();

        public void Trace(string message, LogSection section = LogSection.General) { }
        public void Dialog(string message, LogSection section = LogSection.General) { }
        public void Info(string message, LogSection section = LogSection.General) { }
        public void Warning(string message, LogSection section = LogSection.General) { }
        public void WarningException(string message, Exception ex, LogSection section = LogSection.General) { }
        public void Error(string message, LogSection section = LogSection.General) { lock (Errors) Errors.Add(message); }
        public void ErrorException(string message, Exception ex, LogSection section = LogSection.General) { lock (Errors) Errors.Add(message + ": " + ex); }
        public void ShowConsole(bool visible) { }
        /// <summary>
        /// The handler is dropped, so subscribers here never receive entries.
        /// </summary>
        public void SubscribeWpfTarget(Log.OnLogHandler handler) { }
    }
}
