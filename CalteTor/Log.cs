/*
 * Routes the program's logging through NLog. The static Log class forwards each call to a lazily
 * fetched ILog. FullLog's constructor makes sure the logs folder exists, then installs an NLog
 * configuration with an asynchronous, daily-archived file target and a WpfTarget. Each message
 * goes to an NLog logger named after its LogSection, with the program's level mapped onto NLog's,
 * and FullLog's logging methods swallow any failure.
 */
using System;
using System.IO;
using System.Windows;
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Targets.Wrappers;

namespace CalteTor
{
	public static class Log
	{
		public delegate void OnLogHandler(LogEntry info);
		// Singleton
		static ILog sInstance = null;
		public static ILog Instance
		{
			get
			{
				// Fetched from Single<ILog>.Instance on first use and cached; if that returns
				// null, it is fetched again on the next call.
				if (sInstance == null) sInstance = Single<ILog>.Instance;
				return sInstance;
			}
		}
		// Statics
		public static void Trace(string message, LogSection section= LogSection.General)
		{
			// Ignore trace calls
		}
		public static void Dialog(string message, LogSection section = LogSection.General)
		{
			Instance.Dialog(message, section);
		}
		public static void Info(string message, LogSection section = LogSection.General)
		{
			Instance.Info(message, section);
		}
		public static void Warning(string message, LogSection section = LogSection.General)
		{
			Instance.Warning(message, section);
		}
		public static void Error(string message, LogSection section = LogSection.General)
		{
			Instance.Error(message, section);
		}
		public static void WarningException(string message, Exception ex, LogSection section = LogSection.General)
		{
			Instance.WarningException(message, ex, section);
		}
		public static void ErrorException(string message, Exception ex, LogSection section = LogSection.General)
		{
			Instance.ErrorException(message, ex, section);
		}
	}

	public class FullLog : ILog
	{
		/// <summary>
		/// This same instance is registered with NLog in EnableLogger and receives the panel's
		/// handler through SubscribeWpfTarget.
		/// </summary>
		WpfTarget _wpfTarget = new WpfTarget();
		#region Constructors

		public FullLog()
		{
			// IMPORTANT don't log anything here, logger isn't realy initialized yet
			CheckDirectory(Globals.LogsPath);
			// now safe to log
			OpenConsole();
			// Runs after CheckDirectory because the file target writes into Globals.LogsPath.
			EnableLogger();
		}
		#endregion
		#region ILogger

		public void Trace(string message, LogSection section= LogSection.General)
		{
			// Ignore trace logs
		}
		public void Dialog(string message, LogSection section = LogSection.General)
		{
			// Dialog maps to NLog's Debug level. The file rule (Debug and up) records it, but the
			// WPF rule (Info and up) does not.
			InternalLog(LogLevel.Dialog, section, message);
		}
		public void Info(string message, LogSection section = LogSection.General)
		{
			InternalLog(LogLevel.Info, section, message);
		}
		public void Warning(string message, LogSection section = LogSection.General)
		{
			InternalLog(LogLevel.Warning, section, message);
		}
		public void WarningException(string message, Exception e, LogSection section = LogSection.General)
		{
			InternalLogException(LogLevel.Warning, section, message, e);
		}
		public void Error(string message, LogSection section = LogSection.General)
		{
			InternalLog(LogLevel.Error, section, message);
		}
		public void ErrorException(string message, Exception e, LogSection section = LogSection.General)
		{
			InternalLogException(LogLevel.Error, section, message, e);
		}
		#endregion
		#region Members

		public void ShowConsole(bool visible)
		{
			// Passes 1 to show or 0 to hide the window returned by GetConsoleWindow.
			NativeMethods.ShowWindow(NativeMethods.GetConsoleWindow(), visible ? 1 : 0);
		}
		void OpenConsole()
		{
		}
		void Console_CancelKeyPress(object sender, ConsoleCancelEventArgs e)
		{
			// Cancelling the event keeps Ctrl+C or Ctrl+Break from ending the process.
			e.Cancel = true;
		}
		public void CloseConsole()
		{
		}
		public void SubscribeWpfTarget(Log.OnLogHandler handler)
		{
			_wpfTarget.SubscribeWpfTarget(handler);
		}

		#endregion

		#region Private

		/// <summary>
		/// http://nlog-project.org/wiki/Configuration_file
		/// </summary>
		void EnableLogger()
		{
			//IMPORTANT don't log anything here, logger isn't realy initialized yet
			LoggingConfiguration configuration = new LoggingConfiguration();

			// setup a file target sending some log messages to a file
			FileTarget file = new FileTarget
			{
				FileName = Path.Combine(Globals.LogsPath, @"Caltetor.log"),
				ArchiveFileName = Path.Combine(Globals.LogsPath, @"Caltetor.{#####}.log"),
				ArchiveEvery = FileArchivePeriod.Day,
				ArchiveNumbering = ArchiveNumberingMode.Sequence,
				ConcurrentWrites = true,
				KeepFileOpen = true,
				Layout = @"${longdate}|${level:uppercase=true}|${logger}|${threadname}|${message}|${exception:format=tostring}"
			};
			// Queues up to 5000 events for a background writer. Once the queue is full, new events
			// are discarded rather than blocking the caller. The file itself rolls over daily into
			// sequence-numbered archives.
			AsyncTargetWrapper asyncFile = new AsyncTargetWrapper(file, 5000, AsyncTargetWrapperOverflowAction.Discard);
			configuration.AddTarget("file", asyncFile);
			LoggingRule fileRule = new LoggingRule("*", NLog.LogLevel.Debug, asyncFile);
			configuration.LoggingRules.Add(fileRule);

			configuration.AddTarget("wpf", _wpfTarget);
			LoggingRule wpfRule = new LoggingRule("*", NLog.LogLevel.Info, _wpfTarget);
			configuration.LoggingRules.Add(wpfRule);

			// Assigning the configuration activates both rules for every logger name.
			LogManager.Configuration = configuration;		
		}

		void InternalLogException(LogLevel level, LogSection section, string message, Exception e)
		{
			try
			{
				NLog.Logger logger = NLog.LogManager.GetLogger(section.ToString());

				// An AggregateException with exactly one inner exception is unwrapped so the log
				// shows the real failure. With two or more inner exceptions, the wrapper is logged
				// whole.
				var agexp = e as AggregateException;
				if (
					agexp != null 
					&& agexp.InnerExceptions != null 
					&& agexp.InnerExceptions.Count == 1
					&& agexp.InnerException != null
					)
					e = agexp.InnerException;

				// Only Warning and Error are handled; any other level writes nothing here.
				switch (level)
				{
					case LogLevel.Warning:
						logger.Warn(e, message);
						break;
					case LogLevel.Error:
						logger.Error(e, message);
						break;
				}
			}
			catch { }
		}

		void InternalLog(LogLevel level, LogSection section, string message)
		{
			// Debug-section messages are dropped at every level, but InternalLogException has no
			// such check.
			if (section == LogSection.Debug) // Ignore the debug logs
				return;

			try 
			{ 
				NLog.Logger logger = NLog.LogManager.GetLogger(section.ToString());

				switch (level)
				{
					case LogLevel.Trace:
						logger.Trace(message);
						break;
					case LogLevel.Dialog:
						logger.Debug(message);
						break;
					case LogLevel.Info:
						logger.Info(message);
						break;
					case LogLevel.Warning:
						logger.Warn(message);
						break;
					case LogLevel.Error:
						logger.Error(message);
						break;
					case LogLevel.Fatal:
						logger.Fatal(message);
						break;
				}
			}
			catch { }
		}
		static void CheckDirectory(string path) 
		{
			try
			{
				if (!Directory.Exists(path))
					Directory.CreateDirectory(path);
			}
			catch (Exception e)
			{
				// Without the folder the file target cannot write, so the user is told and the
				// process exits with code -1.
				MessageBox.Show("Can't access '" + path + "\n" + e.ToString(), "Caltetor", MessageBoxButton.OK, MessageBoxImage.Error);
				System.Environment.Exit(-1);
			}
		}
		#endregion
	}
}
