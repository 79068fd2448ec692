using System;
using System.Collections.Generic;
using System.Security;
using NLog;
using NLog.Targets;

namespace CalteTor
{
	/// <summary>
	/// Forwards events to the panel's handler, or buffers them until a handler subscribes.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public class WpfTarget : Target
	{
		private volatile Log.OnLogHandler mHandler;
		private volatile bool mInside;
		private List<LogEntry> mEntries = new List<LogEntry>();

		public void SubscribeWpfTarget(Log.OnLogHandler handler)
		{
			lock (this)
			{
				mHandler = handler;
				try
				{
					// mInside makes Write drop anything the handler logs during replay, which
					// avoids recursion.
					mInside = true;
					// Entries logged before subscribing are handed over to the new handler
					foreach (var item in mEntries)
					{
						mHandler(item);
					}
				}
				catch
				{
					// Do nothing, not our business what handler does with LogEntry
				}
				finally
				{
					mInside = false;
				}

				// The buffer is cleared even when the handler throws partway through, so unsent
				// entries are lost.
				mEntries.Clear();
			}
		}

		protected override void Write(LogEventInfo logEvent)
		{
			// Convert NLog event to LogEntry
			LogEntry entry = new LogEntry();
			entry.Index = logEvent.SequenceID;
			entry.Time = logEvent.TimeStamp;
			entry.Message = logEvent.FormattedMessage;

			if (logEvent.Level == NLog.LogLevel.Trace)
				entry.LogType = LogEntry.Type.Trace;
			else if (logEvent.Level == NLog.LogLevel.Debug)
				entry.LogType = LogEntry.Type.Dialog;
			else if (logEvent.Level == NLog.LogLevel.Info)
			{
				// Matches the section name LogSection.Voice given as the logger name in FullLog.
				if (logEvent.LoggerName == "Voice")
					entry.LogType = LogEntry.Type.Voice;
				else
					entry.LogType  =LogEntry.Type.Info;
			}
			else if (logEvent.Level == NLog.LogLevel.Warn)
				entry.LogType = LogEntry.Type.Warning;
			else
				entry.LogType = LogEntry.Type.Error;

			lock (this)
			{
				if (mInside)
				{
					// Skip messages logged from within the handler itself
					return;
				}

				try
				{
					mInside = true;
					if (mHandler != null)
					{
						mHandler(entry);
					}
					else
					{
						// With no subscriber, entries build up here without limit.
						mEntries.Add(entry);
					}
				}
				catch
				{
					// Do nothing, it can be ok
				}
				finally
				{
					mInside = false;
				}
			}
		}
	}
}
