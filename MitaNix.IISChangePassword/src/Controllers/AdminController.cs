/*
 * Serves the admin page that shows and saves the application settings. The GET action fills the
 * form from AppSettingsHelper.AppSettings, which reads the XML settings file. The POST action
 * settles the service account password and writes the whole object back through the same property.
 * It then shows the error on the admin view or a message view with a link back to Admin.
 */
using System;
using System.Web.Mvc;
using MitaNix.IISChangePassword.Models;
using MitaNix.IISChangePassword.Utils;

namespace MitaNix.IISChangePassword.Controllers
{
    [LicenseCheckAction]
    public class AdminController : BaseController
    {
        public ActionResult Index()
        {
            ViewData.Model = AppSettingsHelper.AppSettings;

            return View();
        }

        /// <summary>
        /// Saves the settings; a new service account password is stored encrypted, dirtyflag 1
        /// clears it and otherwise the stored one is kept
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Index(AppSettingsData appSettings, string newpassword, string dirtyflag)
        {
            // newpassword takes precedence over dirtyflag: when both are set, the new password is
            // encrypted and stored.
            if (!string.IsNullOrEmpty(newpassword))
                appSettings.ADServiceAccountPassword = AppSettingsHelper.GetEncryptionHelper().Encrypt(newpassword);
            else if (dirtyflag == "1")
                appSettings.ADServiceAccountPassword = "";
            else
                appSettings.ADServiceAccountPassword = AppSettingsHelper.AppSettings.ADServiceAccountPassword;

            try
            {
                // The setter serializes the whole object over the settings file and wraps any
                // failure in a MitaNixException, whose message is shown below.
                AppSettingsHelper.AppSettings = appSettings;
            }
            catch (Exception ex)
            {
                ViewBag.ErrorTitle = Resources.Views.UpdateAppSettingsErr;
                ViewBag.ErrorMessage = ex.Message;
                return View();
            }

            ViewBag.Header = Resources.Views.AppConfigUpdated;
            ViewBag.Message = string.Format("<div><p>{2}</p><p><a href=\"{0}Admin\">{1}</a></p></div>", Url.Content("~/"), Resources.Views.AdminPage, Resources.Views.AppConfigUpdateSuccess);
            return View("Message");
        }
    }
}
