/*
 * Shows and updates the product license registration. The GET action renders the current app
 * settings as the model. The POST action stores the submitted organization name and serial number
 * in app settings through MitaNixLicenseContainer. It then revalidates the license against the
 * application state and reports the outcome in the Message view.
 */
using System;
using System.Web.Mvc;
using MitaNix.IISChangePassword.Models;
using MitaNix.IISChangePassword.Utils;
using MitaNix.Shared.Logging;

namespace MitaNix.IISChangePassword.Controllers
{
	public class LicenseController : Controller
	{
		public ActionResult Index()
		{
			var appSettingsData = AppSettingsHelper.AppSettings;

			ViewData.Model = appSettingsData;

			return View();
		}

		[HttpPost]
		public ActionResult Index( string mitaNixLicenseOrganizationName, string mitaNixLicenseSerialNumber )
		{
			var licenseRegistration = new MitaNixLicenseContainer( mitaNixLicenseOrganizationName, mitaNixLicenseSerialNumber );

			// try to save the registration
			try
			{
				licenseRegistration.SaveLicenseRegistrationData();
			}
			catch ( Exception ex )
			{
				// A failed save skips revalidation, and the Index view is returned again with
				// ErrorTitle and ErrorMessage in ViewBag.
				var errorTitle = "Error Updating Application License";

				LoggingService.LogException(
					AppSettingsHelper.LoggingConfiguration
					, ex
					, errorTitle
					, -1
				);

				ViewBag.ErrorTitle = errorTitle;
				ViewBag.ErrorMessage = ex.Message;

				return View();
			}

			// reload the license data
			var licenseStatus = MvcApplication.ValidateLicenseRegistration( ControllerContext.HttpContext.Application, true );

			if ( licenseStatus.IsCriticalErrorDuringLicenseCheck == false )
			{
				ViewBag.Header = Resources.Views.LicenseUpdated;
				ViewBag.Message = string.Format( "<div><p>{2}</p><p><a href=\"{0}Admin\")\">{1}</a></p></div>"
					, Url.Content( "~/" )
					, Resources.Views.AdminPage
					, Resources.Views.LicenseUpdateSuccess
				);
			}
			else
			{
				ViewBag.Header = Resources.Views.LicenseUpdatedCriticalError;
				// The resource text is itself the format string, so its placeholders {0} to {3}
				// take the status message, the error message, and the opening and closing tags of
				// the support mail link.
				ViewBag.Message = string.Format( "<div><p>"+Resources.Views.LicenseUpdatedCriticalErrorMsg+"</p></div>"
					, licenseStatus.StatusMessage
					, licenseStatus.ErrorMessage
					, "<a href=\"mailto:support@vendor.example?subject=Product critical license error\")\">"
					, "</a>"
				);
			}

			return View( "Message" );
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
