using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MitaNix.Tests
{
    /// <summary>
    /// Points Mono's event log at a new folder for each test.
    /// </summary>
    public abstract class EventLogs
    {
        protected EventLogs()
        {
            Folder = Path.Combine(Path.GetTempPath(), "mitanix-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Folder, "eventlog"));
        }

        protected string Folder { get; private set; }
    }
}
