/*
 * Checks LoggingService against a log file and an event log in a fresh folder for each test.
 * Messages must reach both, exception chains are written from the innermost cause outward, and an
 * empty log path fails. The last test runs TracingService in its own application domain so that
 * the trace switch level comes from a configuration file.
 */
using System;
using System.Diagnostics;
using System.IO;
using MitaNix.Shared.Core.Exceptions;
using MitaNix.Shared.Logging;
using Xunit;

namespace MitaNix.Tests
{
    public class LoggingTests : EventLogs
    {
        private LoggingConfigData Configuration()
        {
            // The log file sits under this test's own folder.
            return LoggingService.GetLoggingConfiguration("MitaNix Tests", Path.Combine(Folder, "Logs", "MitaNixError.log"));
        }

        [Fact]
        public void MessageGoesToTheFileAndTheEventLog()
        {
            var config = Configuration();
            // Each test's event log is new, so the source has to be created before anything is
            // logged to it.
            EventLog.CreateEventSource("MitaNix Tests", "Application");

            LoggingService.LogMessage(config, "Hello from the tests", 7);

            // The line in the file carries the event ID that was passed, 7.
            Assert.Contains("(Event ID 7): Hello from the tests", File.ReadAllText(config.LogFilePath));
            var entries = new EventLog("Application").Entries;
            // The newest entry in the Application log holds the message and is written as
            // Information.
            Assert.Equal("Hello from the tests", entries[entries.Count - 1].Message);
            Assert.Equal(EventLogEntryType.Information, entries[entries.Count - 1].EntryType);
        }

        [Fact]
        public void ExceptionChainIsWrittenFromItsRootCause()
        {
            var config = Configuration();
            // Turning the event log off limits this test to the file.
            config.WriteToEventLog = false;

            LoggingService.LogException(config, new MitaNixException("outer", new InvalidOperationException("inner")), "While testing");

            string log = File.ReadAllText(config.LogFilePath);
            // The context text comes first, then the inner exception, then the outer one.
            Assert.Matches("(?s)While testing.*InvalidOperationException occurred in : inner.*MitaNixException occurred in : outer", log);
        }

        [Fact]
        public void MissingLogPathIsAnError()
        {
            var config = Configuration();
            config.LogFilePath = "";

            // An empty path is refused with a MitaNixException instead of being written anywhere.
            var ex = Assert.Throws<MitaNixException>(() => LoggingService.LogMessage(config, "lost"));

            Assert.Contains("LogFilePath setting is missing", ex.Message);
        }

        [Fact]
        public void TraceIsWrittenOnlyAtOrUnderTheSwitchLevel()
        {
            // The switch's level comes from the configuration file, as an application's would.
            var setup = new AppDomainSetup
            {
                ApplicationBase = Path.GetDirectoryName(typeof(TraceRun).Assembly.Location),
                ConfigurationFile = typeof(TraceRun).Assembly.Location + ".config"
            };
            var domain = AppDomain.CreateDomain("trace", null, setup);
            // TraceRun derives from MarshalByRefObject, so the call runs inside the new domain and
            // only its string result comes back.
            var run = (TraceRun)domain.CreateInstanceAndUnwrap(typeof(TraceRun).Assembly.FullName, typeof(TraceRun).FullName);

            string output = run.Trace();

            Assert.Contains("--info message", output);
            // Info is written and Verbose is not, which fixes the configured switch level at Info.
            Assert.DoesNotContain("verbose message", output);
        }

        public class TraceRun : MarshalByRefObject
        {
            public string Trace()
            {
                var output = new StringWriter();
                // The listener is added inside the new domain, so it sees only this run's trace
                // output.
                System.Diagnostics.Trace.Listeners.Add(new TextWriterTraceListener(output));
                var tracing = TracingService.GetTracingService();
                tracing.WriteTraceMessage("info message", TraceLevel.Info, 0);
                tracing.WriteTraceMessage("verbose message", TraceLevel.Verbose, 0);
                // Flushing before reading puts any buffered trace output into the writer.
                System.Diagnostics.Trace.Flush();
                return output.ToString();
            }
        }
    }
}
