/*
 * Blocks MVC actions when the application-wide license status is an expired evaluation or not
 * valid, sending the browser to the matching license page; otherwise the action runs as normal.
 */
using System;
using System.Web;
using System.Web.Mvc;
using MitaNix.Shared.Licensing;

namespace MitaNix.IISChangePassword.Utils
{
    public class LicenseCheckActionAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            base.OnActionExecuting(filterContext);

            ActionResult result = this.CheckLicenseStatus(filterContext.HttpContext);
            // An EmptyResult means the license passed; setting any other result on the context
            // stops the action from running.
            if(!(result is EmptyResult))
            {
                filterContext.Result = result;
            }
        }

        private ActionResult CheckLicenseStatus(HttpContextBase context)
        {
            MitaNixLicenseStatus licenseStatus = MvcApplication.MitaNixLicenseStatus;
            // check for expired eval
            if(licenseStatus.IsEvaluationVersion && licenseStatus.EvaluationExpirationDate <= DateTime.Now)
            {
                return new RedirectResult(UrlHelper.GenerateContentUrl("~/License/EvalExpired", context));
            }

            // Reached only after the evaluation check, so an expired evaluation that is also
            // invalid goes to EvalExpired.
            if(!licenseStatus.IsValidLicense)
            {
                return new RedirectResult(UrlHelper.GenerateContentUrl("~/License/InvalidLicense", context));
            }
            return new EmptyResult();
        }
    }
}
