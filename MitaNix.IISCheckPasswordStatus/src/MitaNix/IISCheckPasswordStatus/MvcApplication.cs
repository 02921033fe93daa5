using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using MitaNix.Shared.Core.Exceptions;
using MitaNix.Shared.Directory;
using MitaNix.Shared.Directory.Core;
using MitaNix.Shared.Licensing;
using MitaNix.Shared.Logging;
using MitaNix.IISCheckPasswordStatus.Models;
using MitaNix.IISCheckPasswordStatus.Utils;

namespace MitaNix.IISCheckPasswordStatus
{
    public class MvcApplication : System.Web.HttpApplication
    {
        // Product information, name and MitaNix Event Viewer log general source name constants
        public const string ProductSuiteName = "IISADMPWD Replacement Tool";
        public const string ProductName = "IISADMPWD Check Password Status";
        public const string MitaNixEventSourceLogName = "Fabrikam IISADMPWD Check Password Status";

        private static MitaNixLicenseStatus _mitaNixLicenseStatus;
        private static DomainPolicy _domainPolicy;

        #region --- IHttpModule / HttpApplication overrides ---

        /// <summary>
        /// This code is used to set the current culture and UI culture to the one requested by the browser based on the request language header object
        /// </summary>
        public override void Init()
        {
            base.Init();

            BeginRequest += MvcApplication_BeginRequest;
        }

        private void MvcApplication_BeginRequest(object sender, EventArgs e)
        {
            FirstRequestInitialization.Initialize(this.Application);

            MitaNix.Shared.Localization.MitaNixLocalization.SetUserLocale(null, null, "$", true, null);
            //http://www.silverlightshow.net/items/Implement-localized-ASP-NET-MVC-Web-Applications.aspx
            //http://stackoverflow.com/questions/1847455/asp-net-mvc-and-localization
        }

        /// <summary>
        /// Gets the MitaNix license status for this product
        /// </summary>
        public static MitaNixLicenseStatus MitaNixLicenseStatus
        {
            get { return _mitaNixLicenseStatus; }
        }

        /// <summary>
        /// Gets the DomainPolicy object representing the password policy for this domain
        /// </summary>
        public static DomainPolicy DomainPolicy
        {
            get { return _domainPolicy; }
        }
        #endregion

        #region --- Action Filters ---
        /// <summary>
        /// Default action filters
        /// </summary>
        /// <param name="filters"></param>
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
        #endregion

        #region --- Routes ---
        /// <summary>
        /// Default routes, also controllers
        /// </summary>
        /// <param name="routes"></param>
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            routes.IgnoreRoute("{resource}.ashx/{*pathInfo}");
            routes.IgnoreRoute("{*favicon}", new { favicon = @"(.*/)?favicon.ico(/.*)?" });

            routes.MapRoute(
                "Default", // Route name
                "{controller}/{action}", // URL with parameters
                new { controller = "Home", action = "Index" } // Parameter defaults
            );
        }
        #endregion

        #region --- Application Start ---
        /// <summary>
        /// Perform all startup tasks for this application
        /// </summary>
        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
            RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);

            Application[AppSettingsHelper.AppSettingsLoggingConfigDataKey] = LoggingService.GetLoggingConfiguration(
                MitaNixEventSourceLogName,
                String.Format(@"{0}\MitaNixError.log", Server.MapPath(@"~/Logs")));

            Application[AppSettingsHelper.AppSettingsTracingServiceKey] = TracingService.GetTracingService(
                "WebADIISCheckPasswordStatusApplicationTrace",
                "Emits trace output for the Fabrikam IIS Check Password Status application");


            // IMPORTANT:
            // In some cases Application_Start is only the first request that starts this process, you'd think we could 
            // just validate our license and get the domain policy domain policy in this method, 
            // but it is sometimes necessary to go through the First Request Initialization method below:
            FirstRequestInitialization.Initialize(this.Application);
        }

        /// <summary>
        /// Validates the license registration for this product
        /// </summary>
        /// <param name="applicationData">The application state</param>
        /// <param name="resetLicenseCache">Whether the cached license is reset</param>
        /// <returns>The license status</returns>
        public static MitaNixLicenseStatus ValidateLicenseRegistration(System.Web.HttpApplicationStateBase applicationData, bool resetLicenseCache)
        {
            MitaNixLicenseStatus licenseStatus = new MitaNixLicenseStatus();

            // Activate this product, this must be done within a try...catch block as otherwise
            // an exception from the library will cause an unhandled exception to get registered in the Windows Event Log
            try
            {
                licenseStatus = MitaNixLicenseManager.ValidateLicense(
                    new WebADIISCheckPasswordStatusLicense(), // MitaNix Product License Activator
                    new MitaNixLicenseContainer().GetLicenseRegistrationData(), // License Registration Control
                    "support@vendor.example",
                    "Fabrikam support",
                    "SetElementDisplay",
                    resetLicenseCache,
                    false,
                    null);
            }
            catch (Exception ex)
            {
                LoggingService.LogException(
                    AppSettingsHelper.LoggingConfiguration,
                    ex,
                    "MitaNix license error trying to get a valid license for the application.",
                    -1
                    );

                licenseStatus = new MitaNixLicenseStatus();
                licenseStatus.IsCriticalErrorDuringLicenseCheck = true;
            }

            _mitaNixLicenseStatus = licenseStatus;

            return licenseStatus;
        }

        public static DomainPolicy GetDomainPolicy()
        {
            AppSettingsData appSettings = AppSettingsHelper.AppSettings;

            if (appSettings.ContextType != System.DirectoryServices.AccountManagement.ContextType.Machine)
            {
                try
                {
                    return new DomainPolicy(
                        ADManagement.GetDirectoryContext(
                            appSettings.ContextType,
                            appSettings.BindPath,
                            appSettings.ADServiceAccountName,
                            AppSettingsHelper.GetEncryptionHelper().Decrypt(appSettings.ADServiceAccountPassword)));
                }
                catch (Exception ex)
                {
                    LoggingService.LogException(
                        AppSettingsHelper.LoggingConfiguration,
                        ex,
                        "Error trying to get the Domain Policy for the application.",
                        -1
                        );
                }
            }

            return null;
        }
        #endregion

        #region --- First Request Initialization ---
        /// <summary>
        /// Validates the license and loads the domain policy once, on the first request
        /// </summary>
        private static class FirstRequestInitialization
        {
            private static bool isInitializedAlready = false;
            private static object objectLock = new object();

            public static void Initialize(HttpApplicationState applicationData)
            {
                if (isInitializedAlready)
                    return;

                lock (objectLock)
                {
                    if (isInitializedAlready)
                        return;

                    ValidateLicenseRegistration(new HttpApplicationStateWrapper(applicationData), false);
                    _domainPolicy = GetDomainPolicy();
                    isInitializedAlready = true;
                }
            }
        }
        #endregion
    }
}
