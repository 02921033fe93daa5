using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Text;
using MitaNix.Shared.Core.Exceptions;

namespace MitaNix.Shared.Logging
{
    /// <summary>
    /// Available Event Logs for MitaNix
    /// </summary>
    public enum EventLogName
    {
        /// <summary>
        /// Application Event Log
        /// </summary>
        Application,
        /// <summary>
        /// System Event Log
        /// </summary>
        System
    }

    /// <summary>
    /// Class providing logging services
    /// </summary>
    public static class LoggingService
    {
        /// <summary>
        /// This always returns the start of a new log entry
        /// </summary>
        private static readonly string LogEntrySeparator = string.Format("---------------------------------------------------{0}", Environment.NewLine);

        private const int DefaultEventId = 0;

        /// <summary>
        /// Returns the configuration for logging
        /// </summary>
        /// <param name="eventLogSource">The source of the event log. It is always "Identity Portal", but if you have changed yours then pass it here for entering into the Event Log.</param>
        /// <param name="logFilePath">The path/filename of the error log file. Defaults to "MitaNixError.log" which is resolved relative to the current working directory</param>
        /// <returns>An initialized logging configuration</returns>
        public static LoggingConfigData GetLoggingConfiguration(string eventLogSource = "Identity Portal", string logFilePath = "MitaNixError.log")
        {
            return new LoggingConfigData
            {
                WriteToEventLog = true,
                EventLog = EventLogName.Application,
                EventLogSource = eventLogSource,
                WriteToLogFile = true,
                LogFilePath = logFilePath,
            };
        }

        /// <summary>
        /// Logs a message to the specified log via the logging configuration.
        /// </summary>
        /// <param name="loggingConfig">This holds the configuration for how to log the message.</param>
        /// <param name="message">The message you wish to log.</param>
        /// <param name="eventId">You may specify an event ID for logging otherwise the default Event Id of 0 will be given</param>
        public static void LogMessage(LoggingConfigData loggingConfig, string message, int eventId = -1)
        {
            // Both targets are independent; a failure writing the file throws before the event log
            // is tried.
            if (loggingConfig.WriteToLogFile)
            {
                AddErrorLogFileEntry(loggingConfig, string.Format("{0}{1}{2}", CreateTimeStamp(eventId), message, Environment.NewLine));
            }
            if (loggingConfig.WriteToEventLog)
            {
                AddEventLogEntry(loggingConfig, message, EventLogEntryType.Information, eventId);
            }
        }

        /// <summary>
        /// Logs the specified exception and optional message to the specified log via the logging configuration.
        /// </summary>
        /// <param name="loggingConfig">This holds the configuration for how to log the message.</param>
        /// <param name="ex">The exception to be logged.</param>
        /// <param name="message">The message you wish to log.</param>
        /// <param name="eventId">You may specify an event ID for logging otherwise the default Event Id of 0 will be given</param>
        public static void LogException(LoggingConfigData loggingConfig, Exception ex, string message = "", int eventId = -1)
        {
            StringBuilder errorMessage;

            if (string.IsNullOrEmpty(message))
            {
                // Without a message the builder starts empty and only the exception chain is
                // logged, each level carrying its own timestamp.
                errorMessage = BuildMessageFromException(ex, new StringBuilder(500), eventId);
            }
            else
            {
                errorMessage = BuildMessageFromException(ex,
                    new StringBuilder(string.Format("{0}{1}{2}", CreateTimeStamp(eventId), message, Environment.NewLine), 500));
            }
            // The same text goes to both targets, so the event log entry also holds the full stack
            // traces.
            if (loggingConfig.WriteToLogFile)
            {
                AddErrorLogFileEntry(loggingConfig, errorMessage.ToString());
            }
            if (loggingConfig.WriteToEventLog)
            {
                AddEventLogEntry(loggingConfig, errorMessage.ToString(), EventLogEntryType.Error, eventId);
            }
        }

        /// <summary>
        /// Log the message to a text file as specified in the Logging Configuration
        /// </summary>
        /// <param name="loggingConfig">Logging Configuration</param>
        /// <param name="message">The message to log</param>
        private static void AddErrorLogFileEntry(LoggingConfigData loggingConfig, string message)
        {
            if (!string.IsNullOrEmpty(loggingConfig.LogFilePath))
            {
                // A relative path resolves against the current working directory, so the default
                // "MitaNixError.log" moves with it.
                var logFilePath = Path.GetFullPath(loggingConfig.LogFilePath);
                try
                {
                    Stream f;
                    if (File.Exists(logFilePath))
                    {
                        f = new FileStream(logFilePath, FileMode.Append);
                    }
                    else
                    {
                        try
                        {
                            // Creating a directory that already exists does nothing, so this only
                            // matters when the folder is missing.
                            Directory.CreateDirectory(Path.GetDirectoryName(logFilePath));
                        }
                        catch (Exception ex)
                        {
                            // This wrapper is itself caught by the general handler below and
                            // wrapped once more, so callers get two MitaNixException levels.
                            throw new MitaNixException(
                                string.Format("Could not create the directory for the log file at {0}. Please make sure the account running the application has proper permissions to create directories and files in this location.",
                                logFilePath), ex);
                        }
                        f = File.Create(logFilePath);
                    }
                    // UTF8Encoding built with no arguments writes no byte order mark, so appending
                    // never inserts a BOM mid-file.
                    var writer = new StreamWriter(f, new UTF8Encoding());

                    try
                    {
                        writer.WriteLine(string.Format("{0}{1}", LogEntrySeparator, message));
                    }
                    catch (Exception ex)
                    {
                        throw new MitaNixException(string.Format("Error occurred writing to the log file at {0}.", logFilePath), ex);
                    }
                    finally
                    {
                        // Closing the writer closes the stream under it as well; the second close
                        // then has no effect.
                        writer.Close();
                        f.Close();
                    }
                }
                catch (FileNotFoundException exFileNotFound)
                {
                    throw new MitaNixException(string.Format("Log file not found at {0}.", logFilePath), exFileNotFound);
                }
                catch (UnauthorizedAccessException exUnauthorizedAccess)
                {
                    throw new MitaNixException(
                        string.Format("You don't have the access you need to create the log file at {0}. Change the access permissions for the account running the application or select a file location in which the account running the application has write access. You can also change the account used to run the application to an account with proper permissions to write to the file.",
                        logFilePath), exUnauthorizedAccess);
                }
                catch (SecurityException exSecurity)
                {
                    throw new MitaNixException(string.Format("You don't have access to write to the log file at {0}.", logFilePath), exSecurity);
                }
                catch (Exception ex)
                {
                    throw new MitaNixException(string.Format("Error saving to log file at {0}.", logFilePath), ex);
                }
            }
            else
            {
                // An empty path with WriteToLogFile set is an error and not skipped silently.
                throw new MitaNixException("The application cannot write to the log file because the LogFilePath setting is missing from the logging configuration.");
            }
        }

        /// <summary>
        /// Write out an entry to the specified event log with the type of event log being an error
        /// </summary>
        /// <param name="loggingConfig">The logging configuration that contains the name of the event log to log to and the log source for the event log entry</param>
        /// <param name="message">The message to write</param>
        /// <param name="eventType">The type of event</param>
        /// <param name="eventId">The ID of the error.</param>
        private static void AddEventLogEntry(LoggingConfigData loggingConfig, string message, EventLogEntryType eventType, int eventId)
        {
            // The log must already exist; only the source is created here, never the log itself.
            if (!EventLog.Exists(loggingConfig.EventLog.ToString()))
            {
                throw new MitaNixException(string.Format("No event log named {0} exists. Please create the event log or use a different log.", loggingConfig.EventLog));
            }
            var permissionsMessage = string.Empty;
            try
            {
                //try to create the event source
                if (!EventLog.SourceExists(loggingConfig.EventLogSource))
                {
                    // Creating a source needs administrative rights, so it can throw
                    // SecurityException under a restricted account.
                    EventLog.CreateEventSource(loggingConfig.EventLogSource, loggingConfig.EventLog.ToString());
                }
            }
            catch (SecurityException ex)
            {
                //the application doesn't have permissions to create the event source
                //try to log the permissions message for the administrator
                //and switch to the "Application" event source
                permissionsMessage = string.Format("{0}: {1}", loggingConfig.EventLogSource, ex);
                // The original source name is prefixed to the message so it can still be
                // identified under the fallback source.
                message = string.Format("{0}: {1}", loggingConfig.EventLogSource, message);
                // This changes the caller's configuration object, so every later entry through the
                // same config also uses the "Application" source.
                loggingConfig.EventLogSource = "Application";
            }

            EventLog log = null;
            try
            {
                log = new EventLog();
                log.Source = loggingConfig.EventLogSource;
                // The permissions error is written as a separate entry before the real message,
                // and only when source creation failed.
                if (permissionsMessage.Length > 0)
                {
                    //log the permissions error to the event log
                    log.WriteEntry(permissionsMessage, EventLogEntryType.Error);
                }
                //the event ID parameter has to be greater than or equal to zero and less than or equal to 0xFFFF, so 65535
                eventId = eventId < 0 ? DefaultEventId : eventId;
                // Values above 65535 also fall back to 0 instead of being passed through, so 70000
                // is written as 0.
                eventId = eventId > 65535 ? DefaultEventId : eventId;
                //log the message
                log.WriteEntry(message, eventType, eventId);
            }
            catch (Exception ex)
            {
                throw new MitaNixException(string.Format("Error writing to the {0} event log with event log source of {1}.",
                    loggingConfig.EventLog, loggingConfig.EventLogSource), ex);
            }
            finally
            {
                if (log != null)
                {
                    log.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a time-stamp that we use at the front of all log entries to indicate the date and time of the error 
        /// </summary>
        private static string CreateTimeStamp(int eventId = -1)
        {
            // A negative event ID leaves out the "(Event ID n)" part, so the default of -1 gives
            // only the date and time.
            return string.Format("{0} {1}{2}: ", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString(), eventId >= 0 ? string.Format(" (Event ID {0})", eventId) : string.Empty);
        }

        /// <summary>
        /// This handles foramtted output for exceptions
        /// </summary>
        /// <param name="ex">An exception for which you would like to create a formatted message</param>
        /// <param name="errorMessage">A StringBuilder into which you would like to append the new message for this exception. This method is recursive, so those that call it need to start it off with an empty StringBuilder and each recursive call will append information about the exception to the string builder and return that string builder</param>
        /// <param name="eventId">An optional parameter containing the event id to write to the event log</param>
        /// <returns>A StringBuilder containing formatted exception(s) output</returns>
        private static StringBuilder BuildMessageFromException(Exception ex, StringBuilder errorMessage, int eventId = -1)
        {
            if (ex != null)
            {
                if (ex.InnerException != null)
                {
                    // Recursion writes the innermost exception first, so the file reads from root
                    // cause out to the outermost wrapper.
                    BuildMessageFromException(ex.InnerException, errorMessage, eventId);
                }
                errorMessage.Append(string.Format("{1}{2} occurred in {3}: {4}{0}{5}{0}Target Site: {6}{0}",
                    Environment.NewLine, CreateTimeStamp(eventId), ex.GetType(), ex.Source, ex.Message, ex.StackTrace, ex.TargetSite));
            }
            return errorMessage;
        }

    }
}
