using System;
using System.Diagnostics;

namespace MitaNix.Shared.Logging
{
	/// <summary>
	/// This class encapsulates the functionality necessary to do trace logging 
	///
	/// Derived from http://msdn.microsoft.com/en-us/library/system.diagnostics.traceswitch.aspx
	/// </summary>
	public sealed class TracingService
	{
		private TraceSwitch traceSwitch;

		private TracingService(string traceSwitchName, string traceSwitchDescription)
		{
			// The switch level is read from the application's configuration under this name, and
			// stays Off if no entry exists.
			traceSwitch = new TraceSwitch(traceSwitchName, traceSwitchDescription);
		}

		public string TraceSwitchName
		{
			get
			{
				return traceSwitch.DisplayName;
			}
		}

		public string TraceSwitchDescription
		{
			get
			{
				return traceSwitch.Description;
			}
		}

		public TraceLevel TraceSwitchLevel
		{
			get
			{
				return traceSwitch.Level;
			}
		}

		/// <summary>
		/// Instance retriever for the Tracing Service
		/// </summary>
		/// <param name="traceSwitchName">Name of the trace swith. Defaults to "MitaNixApplicationTrace"</param>
		/// <param name="traceSwitchDescription">Description for the trace switch. Defaults to "Outputs trace information for a MitaNix application"</param>
		/// <returns>A new instance of the TracingService class configured with the given trace switch.</returns>
		public static TracingService GetTracingService(string traceSwitchName = "MitaNixApplicationTrace",
			string traceSwitchDescription = "Outputs trace information for a MitaNix application")
		{
			// A new Lazy is built on every call and read at once, so each call returns a separate
			// instance and the thread-safety mode has no lasting effect.
			return new Lazy<TracingService>(() => new TracingService(traceSwitchName, traceSwitchDescription),
				System.Threading.LazyThreadSafetyMode.ExecutionAndPublication).Value;
		}

		/// <summary>
		/// Writes out the argument messsage with standard time stamp with indentation
		/// </summary>
		/// <param name="traceMessage">Message to be written to the trace buffer</param>
		/// <param name="traceLevel">TraceLevel associated with the message.  Will only write if Level set in application configuration is lower level</param>
		/// <param name="indentationLevel">How many levels to indent the message</param>
		public void WriteTraceMessage(string traceMessage, TraceLevel traceLevel, int indentationLevel)
		{
			//check the trace switch level in the application's .config file to see if this message should be written
			if (traceSwitch.Level >= traceLevel)
			{
				//indent as specified
				var indentationCounter = 0;
				// The post-increment leaves the counter one past the indent count when the loop
				// ends, so 2 indents leave it at 3.
				while (indentationCounter++ < indentationLevel)
				{
					Trace.Indent();
				}
				//write the trace message to the trace buffer
				Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss:fff}--{1}", DateTime.Now, traceMessage));
				//restore the indentation back to the original
				while (--indentationCounter > 0)
				{
					Trace.Unindent();
				}
			}
		}
	}
}
