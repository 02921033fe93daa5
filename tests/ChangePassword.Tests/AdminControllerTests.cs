/*
 * Tests the Change Password site's settings controller. A posted form must be saved to the
 * settings file, with the service-account password stored encrypted. A POST without the
 * anti-forgery token must show the Error view and log the exception. Settings must still load
 * while the file is open for reading elsewhere. xUnit builds a new instance for each test, so the
 * constructor's Site.Start resets the settings file before every test.
 */
using System.IO;
using System.Web.Mvc;
using System.Xml.Serialization;
using MitaNix.IISChangePassword.Controllers;
using MitaNix.IISChangePassword.Models;
using MitaNix.Shared.Core;
using Xunit;

namespace MitaNix.Tests
{
    /// <summary>
    /// The settings page, behind the licence check.
    /// </summary>
    public class AdminControllerTests
    {
        public AdminControllerTests()
        {
            Site.Start();
        }

        [Fact]
        public void PostedSettingsAreSavedWithTheNewPasswordEncrypted()
        {
            var posted = new AppSettingsData { ApplicationName = "Renamed", NumberOfMissesBeforeLockout = "3" };
            posted.PasswordPolicy.MinimumLength = 12;

            // The new password is the second argument. With the third argument "0" it is still
            // saved, in encrypted form.
            var result = TestSite.Controller(new AdminController()).Index(posted, "New-Pa55word", "0");

            Assert.Equal("Message", Assert.IsType<ViewResult>(result).ViewName);
            AppSettingsData saved;
            using (var file = File.OpenRead(TestSite.SettingsFile))
            {
                saved = (AppSettingsData)new XmlSerializer(typeof(AppSettingsData)).Deserialize(file);
            }
            Assert.Equal("Renamed", saved.ApplicationName);
            Assert.Equal("3", saved.NumberOfMissesBeforeLockout);
            Assert.Equal(12, saved.PasswordPolicy.MinimumLength);
            // The saved value is decrypted with a DES helper given only the key. The test
            // therefore fails if the controller encrypts with another algorithm or key.
            var helper = new EncryptionHelper(EncryptionHelper.SymmProvEnum.DES) { Key = "<ENCRYPTION_KEY_PLACEHOLDER>" };
            Assert.Equal("New-Pa55word", helper.Decrypt(saved.ADServiceAccountPassword));
        }

        [Fact]
        public void PostWithoutTheFormsAntiForgeryTokenIsRefused()
        {
            // Invoked by action name as a POST with an empty body, so the request carries no
            // anti-forgery token.
            var result = TestSite.Invoke(TestSite.Controller(new AdminController(), "", "POST"), "Index");

            Assert.Equal("Error", Assert.IsType<ViewResult>(result).ViewName);
            // The refusal is checked in the error log as well as in the view.
            Assert.Contains("HttpAntiForgeryException", File.ReadAllText(TestSite.Root + "Logs/MitaNixError.log"));
        }

        [Fact]
        public void SettingsAreReadWhileAnotherRequestReadsThem()
        {
            // File.OpenRead shares the file for reading only. Index therefore succeeds here only
            // if it opens the settings file for reading alone.
            using (File.OpenRead(TestSite.SettingsFile))
            {
                var result = TestSite.Controller(new AdminController()).Index();

                // Expects the name from the freshly reset settings, not the "Renamed" value posted
                // in the other test.
                Assert.Equal("Change Password", ((AppSettingsData)Assert.IsType<ViewResult>(result).Model).ApplicationName);
            }
        }
    }
}
