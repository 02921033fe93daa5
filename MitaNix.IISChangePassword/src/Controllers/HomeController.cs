/*
 * Serves a password change form: the GET action shows the empty form, and the POST action passes
 * the account name, old and new password, and the configured lockout miss count to
 * ADHelper.ChangePassword. It then shows either the form again with an error, or the Message view
 * on success.
 */
using System;
using System.Web;
using System.Web.Mvc;
using MitaNix.IISChangePassword.Utils;
using MitaNix.Shared.Core.Exceptions;

namespace MitaNix.IISChangePassword.Controllers
{
    [LicenseCheckAction]
    public class HomeController : BaseController
    {
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Request validation is turned off so passwords containing markup-like characters such as
        /// &lt; are not rejected.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [ValidateInput(false)]
        public ActionResult Index(string accountName, string oldPassword, string newPassword)
        {
            try
            {
                // Only MitaNixException is turned into an error view; any other exception
                // propagates.
                ADHelper.ChangePassword(accountName, oldPassword, newPassword,
                    AppSettingsHelper.AppSettings.NumberOfMissesBeforeLockout);
            }
            catch (MitaNixException e)
            {
                // On a failed change, the same Index view is returned, carrying the exception's
                // message.
                ViewBag.ErrorTitle = Resources.Views.PasswordChangeError;
                ViewBag.ErrorMessage = e.Message;
                return View();
            }

            ViewBag.Header = Resources.Views.PasswordChangeSuccessful;
            // The account name is user input, so it is HTML-encoded before going into the message.
            ViewBag.Message = string.Format(Resources.Views.PasswordChangeSuccessForUser,
                HttpUtility.HtmlEncode(accountName));

            // The login link is appended only when a post-change URL is configured.
            if (!string.IsNullOrEmpty(AppSettingsHelper.AppSettings.PasswordChangeSuccessPostUrl))
            {
                var linkMessage = string.Format(Resources.Views.ClickHereToLogin,
                    AppSettingsHelper.AppSettings.PasswordChangeSuccessPostUrl);
                ViewBag.Message += linkMessage;
            }

            return View("Message");
        }
    }
}
