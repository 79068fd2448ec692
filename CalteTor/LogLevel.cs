namespace CalteTor
{
	// IMPORTANT - do not merge this enum with NLog's LogLevel class
	enum LogLevel
	{
		Trace,
		Dialog,
		Info,
		Warning,
		Error,
		Fatal,
	}
}
