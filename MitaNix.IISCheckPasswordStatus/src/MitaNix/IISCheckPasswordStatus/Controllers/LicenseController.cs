/*
 * Lets an administrator view the current application settings and submit a license organization
 * name and serial number. The POST action saves the registration first, and only if saving
 * succeeds does it revalidate the license against the application state. A save failure is logged
 * and shown on the same form. Otherwise the validation result picks a success text or a
 * critical-error text, and either is rendered through the Message view.
 */
using DeployLX.Licensing.v5;
using System;
using System.Web;
using System.Web.Mvc;
using MitaNix.IISCheckPasswordStatus.Utils;




namespace MitaNix.IISCheckPasswordStatus.Controllers
{
    public class LicenseController : BaseController
    {
        //
        // GET: /License/
        public ActionResult Index()
        {
            MitaNix.IISCheckPasswordStatus.Models.AppSettingsData appSettings = AppSettingsHelper.AppSettings;

            ViewData.Model = appSettings;

            return View();
        }


        [HttpPost]
        public ActionResult Index(string mitaNixLicenseOrganizationName, string mitaNixLicenseSerialNumber)
        {
            MitaNix.IISCheckPasswordStatus.Models.MitaNixLicenseContainer licenseContainer = new MitaNix.IISCheckPasswordStatus.Models.MitaNixLicenseContainer(mitaNixLicenseOrganizationName, mitaNixLicenseSerialNumber);

            try
            {
                // Any exception here ends the action before revalidation, so a failed save never
                // reaches the status check below.
                licenseContainer.SaveLicenseRegistrationData();
            }
            catch (Exception ex)
            {
                string msg = Resources.Views.LicenseUpdateError;
                MitaNix.Shared.Logging.LoggingService.LogException(AppSettingsHelper.LoggingConfiguration, ex, msg, -1);

                ViewBag.ErrorTitle = msg;
                ViewBag.ErrorMessage = ex.Message;
                return View();
            }

            // The application state is passed with true, and only
            // IsCriticalErrorDuringLicenseCheck decides the branch, so a non-critical problem
            // still shows the success text.
            MitaNix.Shared.Licensing.MitaNixLicenseStatus status = MvcApplication.ValidateLicenseRegistration(ControllerContext.HttpContext.Application, true);

            if (!status.IsCriticalErrorDuringLicenseCheck)
            {
                ViewBag.Header = Resources.Views.LicenseUpdated;
                ViewBag.Message = string.Format("<div><p>{2}</p><p><a href=\"{0}Admin\")\">{1}</a></p></div>", Url.Content("~/"), Resources.Views.AdminPage, Resources.Views.LicenseUpdateSuccess);
            }
            else
            {
                // Critical error wih the license key
                ViewBag.Header = Resources.Views.LicenseUpdatedCriticalError;
                // The resource text is the format string here: {0} and {1} receive the status and
                // error messages, and {2} and {3} wrap a support mail link.
                ViewBag.Message = string.Format(@"<div><p>" + Resources.Views.LicenseUpdatedCriticalErrorMsg + "</p></div>",
                                                    status.StatusMessage,
                                                    status.ErrorMessage,
                                                    "<a href=\"mailto:support@vendor.example?subject=MitaNix critical license error\")\">",
                                                    "</a>");
            }
            return View("Message");
        }


        public ActionResult EvalExpired()
        {
            return View();
        }

        public ActionResult InvalidLicense()
        {
            return View();
        }

    }
}
