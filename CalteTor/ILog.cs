/*
 * Defines the logging contract: level-specific message methods, each tagged with a LogSection that
 * defaults to General, plus control of the console window and a subscription that feeds entries to
 * the log panel.
 */
using System;

namespace CalteTor
{
	public interface ILog
	{
		void Trace(string message, LogSection section= LogSection.General);
		void Dialog(string message, LogSection section = LogSection.General);
		void Info(string message, LogSection section = LogSection.General);
		void Warning(string message, LogSection section = LogSection.General);
		void WarningException(string message, Exception ex, LogSection section = LogSection.General);
		void Error(string message, LogSection section = LogSection.General);
		void ErrorException(string message, Exception ex, LogSection section = LogSection.General);

		// Core logger
		void ShowConsole(bool visible);

		// The following is for the LogPanel only
		void SubscribeWpfTarget(Log.OnLogHandler handler);
	}
}
