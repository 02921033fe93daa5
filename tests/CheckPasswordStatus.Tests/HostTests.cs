/*
 * Requests the running site over HTTP, unlike the in-process tests, and checks how its licence
 * gate answers when no valid licence is registered. Redirects are not followed, so a test can
 * assert the 302 status and its Location header.
 */
using System.IO;
using Xunit;

namespace MitaNix.Tests
{
    /// <summary>
    /// The site as the README's start command serves it; the licence stand-in refuses.
    /// </summary>
    public class HostTests
    {
        [Theory]
        [InlineData("")]
        [InlineData("Admin")]
        public void PagesBehindTheLicenceRedirectToInvalidLicense(string page)
        {
            // The root page and the Admin page are gated the same way.
            var response = TestSite.Get(Site.Url + page);

            Assert.Equal(302, response.Item1);
            Assert.Equal("/License/InvalidLicense", response.Item2);
        }

        [Fact]
        public void InvalidLicenseShowsTheRefusalAndItsDetails()
        {
            // Item3 is the response body. It must hold the refusal, the detail text with the
            // script function that toggles it, and the error code.
            string page = TestSite.Get(Site.Url + "License/InvalidLicense").Item3;

            Assert.Contains("Invalid License", page);
            Assert.Contains("No valid license could be located", page);
            Assert.Contains("function SetElementDisplay(id)", page);
            Assert.Contains("Error code: E_NoLicense", page);
        }

        [Fact]
        public void EvalExpiredAndTheResourceHandlerAnswer()
        {
            Assert.Contains("Evaluation is Expired", TestSite.Get(Site.Url + "License/EvalExpired").Item3);
            Assert.Equal("Please enter a value.", TestSite.Get(Site.Url + "resourceHandler.ashx?id=JSEnterAValue").Item3);
        }

        [Fact]
        public void RegisteringALicenceSavesItAndShowsTheMessage()
        {
            // This is the repository's own settings file, which the served site reads and writes,
            // not the temporary copy the in-process tests use.
            string settings = Path.Combine(TestSite.Repository, "MitaNix.IISCheckPasswordStatus/App_Data/AppSettingsData.xml");
            // The file's text is kept so the finally block can restore it whatever the assertions
            // do.
            string shipped = File.ReadAllText(settings);
            try
            {
                Assert.Contains("Current license status:", TestSite.Get(Site.Url + "License").Item3);

                // The posted serial is not a valid one, which is why the refusal page afterwards
                // reports an invalid serial number.
                string page = TestSite.Get(Site.Url + "License", "mitaNixLicenseOrganizationName=Acme&mitaNixLicenseSerialNumber=ABC-123").Item3;

                Assert.Contains("License information updated.", page);
                Assert.Contains("<MitaNixLicenseOrganizationName>Acme</MitaNixLicenseOrganizationName>", File.ReadAllText(settings));
                Assert.Contains("invalid serial number", TestSite.Get(Site.Url + "License/InvalidLicense").Item3);
            }
            finally
            {
                File.WriteAllText(settings, shipped);
            }
        }
    }
}
