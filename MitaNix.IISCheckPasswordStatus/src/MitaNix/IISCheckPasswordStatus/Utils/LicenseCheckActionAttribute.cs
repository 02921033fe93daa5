/*
 * Action filter that redirects to a license page when the evaluation period has ended or the
 * license is invalid, and otherwise lets the action run.
 */
namespace MitaNix.IISCheckPasswordStatus.Utils
{
  using System.Web;
  using System.Web.Mvc;
  
  using MitaNix.IISCheckPasswordStatus.Controllers;

  using MitaNix.Shared.Licensing;

  public class LicenseCheckActionAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            base.OnActionExecuting(filterContext);
            var result = this.CheckLicenseStatus(filterContext.HttpContext);
            // EmptyResult means the license check passed; setting any other result short-circuits
            // the action and sends the redirect instead.
            if (!(result is EmptyResult))
            {
                filterContext.Result = result;
            }
        }

        private ActionResult CheckLicenseStatus(HttpContextBase context)
        {
            var licenseStatus = MvcApplication.MitaNixLicenseStatus;
            // Expiry is tested first, so an expired evaluation copy lands on EvalExpired even if
            // it is also invalid.
            if (licenseStatus.IsEvaluationVersion && licenseStatus.EvaluationExpirationDate <= System.DateTime.Now)
            {
                return new RedirectResult(UrlHelper.GenerateContentUrl("~/License/EvalExpired", context));
            }
            if (!licenseStatus.IsValidLicense)
            {
                return new RedirectResult(UrlHelper.GenerateContentUrl("~/License/InvalidLicense", context));
            }
            return new EmptyResult();
        }
    }
}
