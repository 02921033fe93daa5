/*
 * Gives controllers derived from it shared page data and logging of unhandled exceptions: before
 * each action, the application name and password policy from app settings go into ViewBag for the
 * views.
 */
using System.Web.Mvc;
using MitaNix.IISChangePassword.Utils;
using MitaNix.Shared.Logging;

namespace MitaNix.IISChangePassword.Controllers
{
    [HandleError]
    public class BaseController : Controller
    {
        protected override void OnActionExecuting( ActionExecutingContext filterContext )
        {
            ViewBag.ApplicationName = AppSettingsHelper.AppSettings.ApplicationName;
            ViewBag.PasswordPolicy = AppSettingsHelper.AppSettings.PasswordPolicy;

            base.OnActionExecuting( filterContext );
        }
        
        protected override void OnException( ExceptionContext filterContext )
        {
            // The error is logged before the base handler runs, and a null exception Source
            // formats as empty text.
            LoggingService.LogException(
                AppSettingsHelper.LoggingConfiguration
                , filterContext.Exception
                , string.Format( "Unhandled exception caught in BaseController at {0}.", filterContext.Exception.Source )
                , -1
            );

            base.OnException( filterContext );
        }
    }
}
