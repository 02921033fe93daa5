/*
 * Serves the admin page for the settings file. GET shows the stored AppSettingsData. POST resolves
 * the service account password, saves the submitted object through AppSettingsHelper, and answers
 * with the admin view carrying the error or with a success message view.
 */
namespace MitaNix.IISCheckPasswordStatus.Controllers
{
  using System;
  using System.Web.Mvc;
  using MitaNix.IISCheckPasswordStatus.Utils;
  using MitaNix.IISCheckPasswordStatus.Models;
  using System.DirectoryServices.AccountManagement;

  [LicenseCheckAction]
  public class AdminController : BaseController
  {
    /// <summary>
    /// Menu admin page.
    /// </summary>
    /// <returns>Admin view.</returns>
    public ActionResult Index()
    {      
      this.ViewData.Model = AppSettingsHelper.AppSettings;

      return View();
    }

    /// <summary>
    /// Menu admin page.
    /// </summary>
    /// <returns>Admin view.</returns>
    [HttpPost]
    [ValidateAntiForgeryToken]
    public ActionResult Index(AppSettingsData appSettings, string newpassword, string dirtyflag)
    {
      // A non-empty newpassword is encrypted and stored whatever dirtyflag says; when it is empty,
      // "1" blanks the stored password and any other value keeps the one currently in the file.
      if (!string.IsNullOrEmpty(newpassword))
        appSettings.ADServiceAccountPassword = AppSettingsHelper.GetEncryptionHelper().Encrypt(newpassword);
      else if (dirtyflag.Equals("1"))
        appSettings.ADServiceAccountPassword = "";
      else
        appSettings.ADServiceAccountPassword = AppSettingsHelper.AppSettings.ADServiceAccountPassword;

      try
      {
        AppSettingsHelper.AppSettings = appSettings;
      }
      catch (Exception ex)
      {
        ViewBag.ErrorTitle = Resources.Views.UpdateAppSettingsErr;
        ViewBag.ErrorMessage = ex.Message;
        return View();
      }

      this.ViewBag.Header = Resources.Views.AppConfigUpdated;
      this.ViewBag.Message = string.Format("<div><p>{2}</p><p><a href=\"{0}Admin\")\">{1}</a></p></div>", this.Url.Content("~/"), Resources.Views.AdminPage, Resources.Views.AppConfigUpdateSuccess);
      return View("Message");
    }
  }
}
