/*
 * Tests the Check Password Status site's settings controller. Posted settings must be saved with
 * the service-account password encrypted. An empty password must keep the stored one with flag "0"
 * and clear it with flag "1". A POST without the anti-forgery token must be refused and logged.
 * Settings must still load while the file is open for reading elsewhere. Saved reads the file
 * back, and Posted builds the form that each test posts.
 */
using System.IO;
using System.Web.Mvc;
using System.Xml.Serialization;
using MitaNix.IISCheckPasswordStatus.Controllers;
using MitaNix.IISCheckPasswordStatus.Models;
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

        /// <summary>
        /// Deserialises the file afresh on every call, so each assertion sees the file as the last
        /// post left it.
        /// </summary>
        private static AppSettingsData Saved()
        {
            using (var file = File.OpenRead(TestSite.SettingsFile))
            {
                return (AppSettingsData)new XmlSerializer(typeof(AppSettingsData)).Deserialize(file);
            }
        }

        private static AppSettingsData Posted()
        {
            // Returns a new object on each call, so one post cannot alter the form used by the
            // next.
            return new AppSettingsData { ApplicationName = "Renamed", ChangePasswordUrl = "http://127.0.0.1:8003/", BindPath = "127.0.0.1:3890" };
        }

        [Fact]
        public void PostedSettingsAreSavedWithTheNewPasswordEncrypted()
        {
            var result = TestSite.Controller(new AdminController()).Index(Posted(), "New-Pa55word", "0");

            Assert.Equal("Message", Assert.IsType<ViewResult>(result).ViewName);
            var saved = Saved();
            Assert.Equal("Renamed", saved.ApplicationName);
            // The stored value must differ from the plain password and still decrypt back to it.
            Assert.NotEqual("New-Pa55word", saved.ADServiceAccountPassword);
            var helper = new EncryptionHelper(EncryptionHelper.SymmProvEnum.DES) { Key = "<ENCRYPTION_KEY_PLACEHOLDER>" };
            Assert.Equal("New-Pa55word", helper.Decrypt(saved.ADServiceAccountPassword));
        }

        [Fact]
        public void StoredPasswordIsKeptUnlessDirtyFlagClearsIt()
        {
            // Taken from the settings that Start reset before this test.
            string stored = Saved().ADServiceAccountPassword;

            // An empty password with "0" leaves the stored ciphertext as it is.
            TestSite.Controller(new AdminController()).Index(Posted(), "", "0");
            Assert.Equal(stored, Saved().ADServiceAccountPassword);

            // An empty password with "1" stores the empty string in its place.
            TestSite.Controller(new AdminController()).Index(Posted(), "", "1");
            Assert.Equal("", Saved().ADServiceAccountPassword);
        }

        [Fact]
        public void PostWithoutTheFormsAntiForgeryTokenIsRefused()
        {
            // A POST with an empty body, so no anti-forgery token is sent.
            var result = TestSite.Invoke(TestSite.Controller(new AdminController(), "", "POST"), "Index");

            Assert.Equal("Error", Assert.IsType<ViewResult>(result).ViewName);
            Assert.Contains("HttpAntiForgeryException", File.ReadAllText(TestSite.Root + "Logs/MitaNixError.log"));
        }

        [Fact]
        public void SettingsAreReadWhileAnotherRequestReadsThem()
        {
            // File.OpenRead allows only other readers, so Index must open the file for reading
            // alone.
            using (File.OpenRead(TestSite.SettingsFile))
            {
                var result = TestSite.Controller(new AdminController()).Index();

                // The name from the reset settings file, not the "Renamed" value that other tests
                // post.
                Assert.Equal("Check Password Status", ((AppSettingsData)Assert.IsType<ViewResult>(result).Model).ApplicationName);
            }
        }
    }
}
