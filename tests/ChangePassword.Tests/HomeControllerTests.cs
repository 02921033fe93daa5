/*
 * Tests the Change Password home controller against the directory. After Site.Start, the
 * application-wide licence status must be invalid, and the logging configuration must be in
 * application state. A right old password must change the account's password, so that only the new
 * one binds. A wrong password, an unknown account or a locked account must give the error view and
 * leave pwdLastSet untouched.
 */
using System.Web;
using System.Web.Mvc;
using MitaNix.IISChangePassword;
using MitaNix.IISChangePassword.Controllers;
using MitaNix.Shared.Logging;
using Xunit;

namespace MitaNix.Tests
{
    /// <summary>
    /// Changing a password, behind the licence check; the directory stand-in is seeded anew before
    /// the run.
    /// </summary>
    public class HomeControllerTests
    {
        public HomeControllerTests()
        {
            Site.Start();
        }

        [Fact]
        public void StartValidatesTheLicenceAndSetsUpLogging()
        {
            // Accessed through the type, so this is the application-wide status set during
            // Application_Start; the test expects it to be refused.
            Assert.False(MvcApplication.MitaNixLicenseStatus.IsValidLicense);
            // Application_Start keeps the logging configuration in application state under the
            // "LoggingConfigData" key.
            var logging = (LoggingConfigData)HttpContext.Current.Application["LoggingConfigData"];
            Assert.Equal("Northwind Directory IISADMPWD Change Password", logging.EventLogSource);
        }

        [Fact]
        public void CurrentUserChangesThePassword()
        {
            var controller = TestSite.Controller(new HomeController());

            var result = controller.Index("changer2", "Changer2-Pa55word", "Changed-Pa55word");

            Assert.Equal("Message", Assert.IsType<ViewResult>(result).ViewName);
            Assert.Equal("Password changed", controller.ViewData["Header"]);
            // The message is matched in full, link included, so any change to its wording or
            // markup fails here.
            Assert.Equal("<p>The password for changer2 has been changed.</p><p><a href=\"http://127.0.0.1:8004/\">Click here to log on with your new password.</a></p>", controller.ViewData["Message"]);
            // Binding with both passwords shows that the change reached the directory, not just
            // the view.
            Assert.True(TestSite.Binds("changer2", "Changed-Pa55word"));
            Assert.False(TestSite.Binds("changer2", "Changer2-Pa55word"));
        }

        [Theory]
        [InlineData("current", "Wrong-Pa55word", "The password for current could not be changed")]
        [InlineData("nobody", "Wrong-Pa55word", "Could not find the account nobody.")]
        [InlineData("locked", "Locked-Pa55word", "The account locked has had too many wrong passwords")]
        public void RefusedChangeShowsTheErrorAndChangesNothing(string account, string oldPassword, string message)
        {
            // Read before and after the request. An equal value shows that no password write
            // reached the account, since a successful change sets pwdLastSet.
            string lastSet = TestSite.Read(account, "pwdLastSet");
            var controller = TestSite.Controller(new HomeController());

            Assert.IsType<ViewResult>(controller.Index(account, oldPassword, "Changed-Pa55word"));

            Assert.Equal("Error changing the password", controller.ViewData["ErrorTitle"]);
            // Only the start of the error message is matched, so text after it may vary.
            Assert.StartsWith(message, (string)controller.ViewData["ErrorMessage"]);
            Assert.Equal(lastSet, TestSite.Read(account, "pwdLastSet"));
        }
    }
}
