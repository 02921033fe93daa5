/*
 * Starts the site in process the way its host would. The test folder and the shipped settings are
 * set up on every call, while event source registration and Application_Start run once per test
 * run, behind a static flag.
 */
using MitaNix.IISCheckPasswordStatus;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MitaNix.Tests
{
    /// <summary>
    /// The Check Password Status site, installed and started as the host starts it.
    /// </summary>
    public class Site : MvcApplication
    {
        public const string Url = "http://127.0.0.1:8004/";

        private static bool started;

        public static void Start()
        {
            TestSite.Create("MitaNix.IISCheckPasswordStatus");
            TestSite.ResetSettings();
            if (!started)
            {
                // The source is registered before start, so the application's logging has a source
                // to write to.
                new MitaNix.IISCheckPassword.Install.Actions().RegisterEventLogSource();
                var site = new Site();
                TestSite.HandTo(site);
                site.Application_Start();
                started = true;
            }
        }
    }
}
