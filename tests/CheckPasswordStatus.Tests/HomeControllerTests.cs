using System.IO;
using System.Web.Mvc;
using MitaNix.IISCheckPasswordStatus.Controllers;
using Xunit;

namespace MitaNix.Tests
{
    /// <summary>
    /// The password status check, behind the licence check.
    /// </summary>
    public class HomeControllerTests
    {
        public HomeControllerTests()
        {
            // Each construction copies the shipped settings back, so a setting changed by one test
            // never reaches the next. The application itself is started only once.
            Site.Start();
        }

        [Theory]
        [InlineData("mustchange")]
        [InlineData("expired")]
        public void PasswordToChangeRedirectsToChangePasswordUrl(string account)
        {
            // An account flagged to change at next logon and an account whose password has expired
            // both go to the change page, with the account name appended as the user parameter.
            var result = TestSite.Controller(new HomeController()).Index(account);

            Assert.Equal("http://127.0.0.1:8003/?user=" + account, Assert.IsType<RedirectResult>(result).Url);
        }

        [Fact]
        public void CurrentPasswordWithInvokeUrlRedirectsToSuccessPath()
        {
            var result = TestSite.Controller(new HomeController()).Index("current");

            // With the shipped settings, a current password redirects to the site's own address,
            // the same value as Site.Url.
            Assert.Equal("http://127.0.0.1:8004/", Assert.IsType<RedirectResult>(result).Url);
        }

        [Fact]
        public void CurrentPasswordWithInvokeApplicationReturnsItsOutput()
        {
            string program = TestSite.Root + "welcome.sh";
            // The script computes part of its output, so "welcome 42" can only appear if the file
            // was run; reading the file back would give different text.
            File.WriteAllText(program, "#!/bin/sh\necho welcome $((6 * 7))\n");
            // The program cannot be started without the execute bit, and waiting makes sure the
            // mode is set before Index runs.
            System.Diagnostics.Process.Start("chmod", "+x " + program).WaitForExit();
            // Both settings are written after Site.Start has reset the file, so they last only for
            // this test.
            TestSite.SetSetting("AuthResult", "InvokeApplication");
            TestSite.SetSetting("AuthSuccessPath", program);

            var result = TestSite.Controller(new HomeController()).Index("current");

            Assert.Equal("welcome 42\n", Assert.IsType<ContentResult>(result).Content);
        }

        [Fact]
        public void UnknownAccountShowsItCouldNotBeFound()
        {
            var controller = TestSite.Controller(new HomeController());

            Assert.IsType<ViewResult>(controller.Index("nobody"));
            // The trailing space in the expected error message is part of the text the controller
            // puts in ViewData.
            Assert.Equal("There was an error trying to check the password status, please make sure you entered the correct credentials and try again.", controller.ViewData["ErrorTitle"]);
            Assert.Equal("Could not find user with user name nobody. ", controller.ViewData["ErrorMessage"]);
        }

        [Fact]
        public void EmptyAccountNameShowsTheFormAgain()
        {
            var controller = TestSite.Controller(new HomeController());

            // An empty account name is not an error: the default view comes back and no error
            // title is set.
            var result = Assert.IsType<ViewResult>(controller.Index(""));

            Assert.Equal("", result.ViewName);
            Assert.Null(controller.ViewData["ErrorTitle"]);
        }

        [Theory]
        [InlineData("AuthSuccessPath", "current", "Application path is required.")]
        [InlineData("ChangePasswordUrl", "mustchange", "Your request is invalid, to make sure this page works as expected please at go back to the application 'Home' page")]
        public void MissingConfigurationIsReported(string setting, string account, string message)
        {
            // Blanking one setting at a time shows that each outcome checks its own setting: a
            // current account needs the success path, and a must-change account needs the change
            // URL.
            TestSite.SetSetting(setting, "");
            var controller = TestSite.Controller(new HomeController());

            Assert.IsType<ViewResult>(controller.Index(account));
            // Both cases share the title, so only the message tells which setting is missing.
            Assert.Equal("Could not find application configuration", controller.ViewData["ErrorTitle"]);
            Assert.Equal(message, controller.ViewData["ErrorMessage"]);
        }
    }
}
