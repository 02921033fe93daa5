/*
 * Requests the running site over HTTP. The user page and the Admin page must answer 302 to
 * /License/InvalidLicense, and the licence pages must show their status texts. TestSite.Get's
 * Item1, Item2 and Item3 are read as status code, redirect location and body.
 */
using Xunit;

namespace MitaNix.Tests
{
    /// <summary>
    /// The site as the README's start command serves it; the licence stand-in refuses.
    /// </summary>
    public class HostTests
    {
        [Theory]
        [InlineData("?user=current")]
        [InlineData("Admin")]
        public void PagesBehindTheLicenceRedirectToInvalidLicense(string page)
        {
            var response = TestSite.Get(Site.Url + page);

            Assert.Equal(302, response.Item1);
            Assert.Equal("/License/InvalidLicense", response.Item2);
        }

        [Fact]
        public void LicensePagesShowTheStatus()
        {
            string invalid = TestSite.Get(Site.Url + "License/InvalidLicense").Item3;
            Assert.Contains("No valid license could be located", invalid);
            // The invalid-licence page must carry the SetElementDisplay script, the same name the
            // shared-library example passes to ValidateLicense.
            Assert.Contains("function SetElementDisplay(id)", invalid);
            Assert.Contains("Evaluation is Expired", TestSite.Get(Site.Url + "License/EvalExpired").Item3);
            Assert.Contains("Current license status:", TestSite.Get(Site.Url + "License").Item3);
        }
    }
}
