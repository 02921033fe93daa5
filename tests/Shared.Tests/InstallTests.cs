/*
 * Registers the two sites' event log sources through their install actions, each test against a
 * fresh local event log. It checks the return codes: 0 on success and again on repeat, and 2001
 * when the log folder cannot be created.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace MitaNix.Tests
{
    public class InstallTests : EventLogs
    {
        [Fact]
        public void CheckPasswordSourceIsRegisteredOnceUnderTheNameTheSiteLogsWith()
        {
            var actions = new MitaNix.IISCheckPassword.Install.Actions();

            Assert.Equal(0, actions.RegisterEventLogSource());
            // The literal name here is the one the Check Password Status site logs under.
            Assert.True(EventLog.SourceExists("Fabrikam IISADMPWD Check Password Status"));
            // Registering a source that already exists still returns 0.
            Assert.Equal(0, actions.RegisterEventLogSource());
        }

        [Fact]
        public void ChangePasswordSourceIsRegisteredOnce()
        {
            var actions = new MitaNix.IISChangePassword.Install.Actions();

            Assert.Equal(0, actions.RegisterEventLogSource());
            Assert.True(EventLog.SourceExists(MitaNix.IISChangePassword.Install.Actions.MitaNixEventSourceLogName));
            Assert.Equal(0, actions.RegisterEventLogSource());
        }

        [Fact]
        public void FailedRegistrationReturns2001()
        {
            // The event log folder would sit under a file, so it cannot be made.
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "file"), "");
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Folder, "file", "eventlog"));

            Assert.Equal(2001, new MitaNix.IISCheckPassword.Install.Actions().RegisterEventLogSource());
            // Both installers report the same code for this failure.
            Assert.Equal(2001, new MitaNix.IISChangePassword.Install.Actions().RegisterEventLogSource());
        }
    }
}
