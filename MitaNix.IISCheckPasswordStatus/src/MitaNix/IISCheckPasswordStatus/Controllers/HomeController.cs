using DeployLX.Licensing.v5;
using System;
using System.DirectoryServices.AccountManagement;
using System.Web;
using System.Web.Mvc;
using MitaNix.IISCheckPasswordStatus.Utils;
using MitaNix.Shared.Core.Exceptions;
using Resources;
using MitaNix.Shared.Directory;
using MitaNix.Shared.Licensing;

using MitaNix.IISCheckPasswordStatus.Models;


namespace MitaNix.IISCheckPasswordStatus.Controllers
{
    [LicenseCheckAction]
    public class HomeController : BaseController
    {
        public ActionResult Index()
        {
            return View();
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Index(string accountName)
        {

            // Handle errors generated while attempting to load user password
            // information.  Can happen if there are session state (invalid credentials)
            // or authorization issues with credentials.

            if (string.IsNullOrEmpty(accountName))
            {
                // user did not enter an account name
                return View();
            }


            // Get the active directory interface we're to use
            AppSettingsData appSettings = AppSettingsHelper.AppSettings;

            try
            {
                bool pwAlreadyExpired = false;


                // Check if password is expired if using AD binding
                if ((appSettings.ContextType == ContextType.ApplicationDirectory ||
                    appSettings.ContextType == ContextType.Domain))
                {
                    // First try to see if password is already expired
                    if (ADHelper.GetPasswordExpirationDate(accountName) < DateTime.Now)
                        pwAlreadyExpired = true;
                }

                if(!(ADHelper.UserMustChangePasswordAtNextLogon(accountName) || pwAlreadyExpired))
                {
                    // Password isn't expiring on user - respond according to AuthResult options
                    if (!string.IsNullOrEmpty(appSettings.AuthSuccessPath))
                    {

                        // check on authentication result
                        switch (appSettings.AuthResult)
                        {
                            case AuthenticationResult.InvokeApplication:
                                return Content(AppHelper.InvokeApplication(appSettings));
                            case AuthenticationResult.InvokeUrl:
                                return AppHelper.GetUriContent(appSettings);
                            default:
                                // Missing AuthResult data.  Error 
                                ViewBag.ErrorTitle = Resources.Views.MissingConfigData;
                                ViewBag.ErrorMessage = Resources.Views.AuthResultMissing;
                                break;
                        }
                    }
                    else
                    {
                        // Missing authentication info.  Error
                        ViewBag.ErrorTitle = Resources.Views.MissingConfigData;
                        ViewBag.ErrorMessage = Resources.Views.AppPathMissing;
                    }
                }
                else
                {
                    // Need to send user to change password screen
                    if (!string.IsNullOrEmpty(appSettings.ChangePasswordUrl))
                    {
                        return Redirect(string.Format("{0}?user={1}", appSettings.ChangePasswordUrl, accountName));
                    }
                    else
                    {
                        ViewBag.ErrorTitle = Resources.Views.MissingConfigData;
                        ViewBag.ErrorMessage = Resources.Views.BadConfigChangeURL;
                    }
                }
            }
            catch(MitaNixException wEx)
            {
                ViewBag.ErrorTitle = Resources.Views.ProblemCheckingPWStatus;
                ViewBag.ErrorMessage = wEx.Message;
            }
            catch(Exception ex)
            {
                ViewBag.ErrorTitle = Resources.Views.ApplicationError;
                ViewBag.ErrorMessage = string.Format(Resources.Views.ErrorCheckLog, ex.Message);
                return View("Error");
            }

            return View();
        }

    }
}
