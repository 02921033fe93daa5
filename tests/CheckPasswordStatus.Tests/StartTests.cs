/*
 * Checks what Application_Start leaves behind: the licence status and domain policy on
 * MvcApplication, and the logging and tracing objects in application state. It also checks
 * per-request behaviour: the request culture, the exception handling around controllers, and the
 * enum drop-down helper.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using MitaNix.IISCheckPasswordStatus;
using MitaNix.IISCheckPasswordStatus.Controllers;
using MitaNix.Shared.Localization;
using MitaNix.Shared.Logging;
using Xunit;

namespace MitaNix.Tests
{
    /// <summary>
    /// What the application sets up on start and on each request, and its error handling.
    /// </summary>
    public class StartTests
    {
        public StartTests()
        {
            Site.Start();
        }

        [Fact]
        public void StartValidatesTheLicenceReadsTheDomainPolicyAndSetsUpLogging()
        {
            // With the shipped settings, licence validation at start reports the licence as
            // invalid.
            Assert.False(MvcApplication.MitaNixLicenseStatus.IsValidLicense);
            Assert.Equal(TimeSpan.FromDays(42), MvcApplication.DomainPolicy.MaxPasswordAge);
            var logging = (LoggingConfigData)HttpContext.Current.Application["LoggingConfigData"];
            // The logging configuration kept in application state writes under the application's
            // event source name.
            Assert.Equal(MvcApplication.MitaNixEventSourceLogName, logging.EventLogSource);
            Assert.NotNull(HttpContext.Current.Application["TracingService"]);
        }

        [Fact]
        public void RequestCultureFollowsTheBrowsersFirstLanguageWithTheGivenCurrency()
        {
            // The Accept-Language header lists German first and English as a weaker second choice.
            TestSite.NewRequest("", "de-DE,en;q=0.5");

            MitaNixLocalization.SetUserLocale(null, null, "$", true, null);

            Assert.Equal("de-DE", Thread.CurrentThread.CurrentCulture.Name);
            Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
            // German formatting uses a decimal comma and puts the symbol after the amount, while
            // the symbol is the "$" that was passed in, so 1.5 becomes "1,50 $".
            Assert.Equal("1,50 $", 1.5m.ToString("C"));
            // The thread's cultures are reset to invariant so that later tests on the same thread
            // do not format in German.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void ExceptionInAControllerIsLoggedAndShowsTheErrorView()
        {
            // Overwriting the settings with text that is not settings makes LicenseController fail
            // when it reads them. The next Site.Start copies the shipped file back.
            File.WriteAllText(TestSite.SettingsFile, "not settings");
            var controller = TestSite.Controller(new LicenseController());

            // Invoke runs the action through the invoker with its filters, so the controller's
            // exception handling turns the failure into the Error view instead of throwing into
            // the test.
            var result = TestSite.Invoke(controller, "Index");

            Assert.Equal("Error", Assert.IsType<ViewResult>(result).ViewName);
            string log = File.ReadAllText(TestSite.Root + "Logs/MitaNixError.log");
            Assert.Contains("Unhandled exception caught in BaseController", log);
            Assert.Contains("Error reading application settings.", log);
        }

        [Fact]
        public void EnumDropDownListListsTheValuesSortedWithTheSelectedOne()
        {
            var controller = TestSite.Controller(new LicenseController());
            // The view and the writer are there only to build the ViewContext. The helper's markup
            // is read from its return value.
            var view = new ViewContext(controller.ControllerContext, new WebFormView(controller.ControllerContext, "~/x"), new ViewDataDictionary(), new TempDataDictionary(), new StringWriter());

            string html = new HtmlHelper(view, new ViewPage()).EnumDropDownList("AuthResult", IISCheckPasswordStatus.Models.AuthenticationResult.InvokeUrl).ToHtmlString();

            // The pattern needs InvokeApplication to come before InvokeUrl and InvokeUrl to be the
            // selected option, which shows the values are sorted and the given one is selected.
            Assert.Matches("(?s)value=\"InvokeApplication\".*<option selected=\"selected\" value=\"InvokeUrl\">", html);
        }
    }
}
