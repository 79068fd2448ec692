/*
 * Holds one log line for the log panel: its kind, timestamp, NLog sequence index and text.
 */
using System;
using System.Security;

namespace CalteTor
{
	[SuppressUnmanagedCodeSecurity]
	public class LogEntry
	{
		public enum Type {Trace, Dialog, Info, Warning, Error, Voice};
		public Type LogType { get; set; }
		public DateTime Time { get; set; }
		public int Index { get; set; }
		public string Message { get; set; }
	}
}
