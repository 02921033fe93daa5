/*
 * Base MVC controller that hands every view the configured application name and logs unhandled
 * action exceptions before normal MVC error handling runs.
 */
namespace MitaNix.IISCheckPasswordStatus.Controllers
{
  using System.Web.Mvc;
  using MitaNix.IISCheckPasswordStatus.Models;
  using MitaNix.IISCheckPasswordStatus.Utils;
  using MitaNix.Shared.Logging;

  [HandleError]
  public class BaseController : Controller
  {
    protected override void OnActionExecuting(ActionExecutingContext filterContext)
    {
      var appSettings = AppSettingsHelper.AppSettings;

      this.ViewBag.ApplicationName = appSettings.ApplicationName;

      // Only non-machine contexts need a domain policy; when none was obtained, views get an error
      // title and message, but the action still runs.
      if (appSettings.ContextType != System.DirectoryServices.AccountManagement.ContextType.Machine
        && ADHelper.DomainPolicy == null)
      {
        this.ViewBag.ErrorTitle = Resources.Views.BlankDomainPolicy;
        this.ViewBag.ErrorMessage = Resources.Views.CouldNotGetDomainPolicy;
      }
      
      base.OnActionExecuting(filterContext);
    }

    protected override void OnException(ExceptionContext filterContext)
    {
      var message = string.Format("Unhandled exception caught in BaseController at {0}.", filterContext.Exception.Source);

      // The exception is logged first, then base handling proceeds as usual.
      LoggingService.LogException(AppSettingsHelper.LoggingConfiguration, filterContext.Exception, message);
      base.OnException(filterContext);
    }
  }
}
