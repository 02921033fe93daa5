/*
 * Starts the Change Password application for the tests. Every call runs TestSite.Create and
 * ResetSettings. Event-log registration and Application_Start run only on the first call, guarded
 * by the static flag. The assembly attribute runs tests one at a time, since they share this state
 * and the settings file.
 */
using MitaNix.IISChangePassword;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MitaNix.Tests
{
    /// <summary>
    /// The Change Password site, installed and started as the host starts it.
    /// </summary>
    public class Site : MvcApplication
    {
        public const string Url = "http://127.0.0.1:8003/";

        private static bool started;

        public static void Start()
        {
            TestSite.Create("MitaNix.IISChangePassword");
            TestSite.ResetSettings();
            if (!started)
            {
                new MitaNix.IISChangePassword.Install.Actions().RegisterEventLogSource();
                var site = new Site();
                TestSite.HandTo(site);
                site.Application_Start();
                started = true;
            }
        }
    }
}
