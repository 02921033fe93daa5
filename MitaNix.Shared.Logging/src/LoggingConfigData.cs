namespace MitaNix.Shared.Logging
{
	/// <summary>
	/// Configuration settings for logging
	/// </summary>
	public sealed class LoggingConfigData
	{
		/// <summary>
		/// Used to determine if the application should write to a log file.  Must be set to true with the LogFilePath property filled for logging to a file to occur
		/// </summary>
		public bool WriteToLogFile { get; set; }
		/// <summary>
		/// The path to the file to which log messages will be written.  Only used if WriteToLogFile is true  
        /// Example: @"c:\logs\MyLogFile.log"
		/// </summary>
		public string LogFilePath { get; set; }
		/// <summary>
		/// Used to determine if the application should write to the event log.  Must be set to true with the EventLog and EventLogSource properties filled for logging to the event log to occur
		/// </summary>
		public bool WriteToEventLog { get; set; }
		/// <summary>
		/// Determines the event log to write messages to.  Must have a valid value and the WriteToEventLog must be set to true for logging to the event log to occur.
		/// </summary>
		public EventLogName EventLog { get; set; }
		/// <summary>
		/// Used by the event log to identify the source of the message.  Does not have to correspond to the client application.  Must have a value and the WriteToEventLog property is true for logging to the event log to occur.
		/// </summary>
		public string EventLogSource { get; set; }
	}
}
