/*
 * Validates a licence with a registration held in memory and checks the status flags and messages
 * built for a missing serial number and for an invalid one. It then checks how a message is added
 * to the top of a Web Forms page.
 */
using System.Web.UI;
using MitaNix.Shared.Licensing;
using Xunit;

namespace MitaNix.Tests
{
    public class LicensingTests
    {
        /// <summary>
        /// The subclass is empty, so validation runs on the base licence behaviour alone.
        /// </summary>
        private class TestLicense : MitaNixLicense
        {
        }

        /// <summary>
        /// The registration hands back itself as its data and its save does nothing, so no settings
        /// file is touched.
        /// </summary>
        private class Registration : ILicenseDataContainer
        {
            public Registration(string serialNumber)
            {
                RegistrationInfo = new MitaNixLicenseRegistration("Acme", serialNumber);
            }

            public MitaNixLicenseRegistration RegistrationInfo { get; private set; }

            public ILicenseDataContainer GetLicenseRegistrationData()
            {
                return this;
            }

            public void SaveLicenseRegistrationData()
            {
            }
        }

        private static MitaNixLicenseStatus Validate(string serialNumber)
        {
            // The script function name passed in is the one the error markup calls in its onclick.
            return MitaNixLicenseManager.ValidateLicense(new TestLicense(), new Registration(serialNumber),
                "support@vendor.example", "support", "SetElementDisplay", true, false, null);
        }

        [Fact]
        public void MissingSerialNumberIsReportedAsNotRegistered()
        {
            var status = Validate("");

            Assert.False(status.IsValidLicense);
            Assert.False(status.IsSerialNumberRegistered);
            Assert.StartsWith("No valid license could be located", status.StatusMessage);
            Assert.Contains("<li>This software has no serial number registered.", status.ErrorMessage);
            // Only one reason is given: a missing serial is not also reported as invalid.
            Assert.DoesNotContain("invalid serial number", status.ErrorMessage);
            Assert.Contains("onclick=\"SetElementDisplay('ErrorInfo');\"", status.ErrorMessage);
            // With no valid licence, asking for any flag gives null rather than false.
            Assert.Null(status.IsLicenseFlagSet("any"));
        }

        [Fact]
        public void GivenSerialNumberIsReportedAsInvalid()
        {
            var status = Validate("ABC-123");

            Assert.False(status.IsValidLicense);
            Assert.False(status.IsSerialNumberValid);
            Assert.Contains("<li>This software has an invalid serial number.", status.ErrorMessage);
            // In the same way, a serial that was given is not reported as missing.
            Assert.DoesNotContain("no serial number registered", status.ErrorMessage);
        }

        [Fact]
        public void MessageIsAddedToThePageTopWithItsQuotesEscaped()
        {
            var page = new Page();

            string message = MitaNixLicenseManager.AddMessageToPageTop(page, "It's unlicensed", "warning");

            // The single quote comes back escaped with a backslash, and the text is wrapped in a
            // span with the given class.
            Assert.Equal("<span class=\"warning\">It\\'s unlicensed</span>", message);
            // Adding the message also registers a script block and a startup script on the page.
            Assert.True(page.ClientScript.IsClientScriptBlockRegistered(typeof(Page), "AddHtmlAfterBodyControl"));
            Assert.True(page.ClientScript.IsStartupScriptRegistered(typeof(Page), "AppendHtmlMessage"));
        }
    }
}
