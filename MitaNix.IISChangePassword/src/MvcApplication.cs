/*
 * Starts the web application: it registers the error filter and the controller/action route,
 * stores a logging configuration and a tracing service in application state, and validates the
 * product license. License validation runs through FirstRequestInitialization, which
 * Application_Start and every BeginRequest call. A static flag checked under a lock lets the first
 * of those calls do the work and makes the rest return at once. The outcome is kept in a static
 * field that MitaNixLicenseStatus exposes. A licensing failure is logged and turned into a status
 * marked as a critical error instead of an exception.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using MitaNix.IISChangePassword.Models;
using MitaNix.IISChangePassword.Utils;
using MitaNix.Shared.Licensing;
using MitaNix.Shared.Logging;

namespace MitaNix.IISChangePassword
{
    public class MvcApplication : System.Web.HttpApplication
    {
        // MitaNix Event Viewer log source name, the one the installer action registers
        public const string MitaNixEventSourceLogName = "Northwind Directory IISADMPWD Change Password";

        /// <summary>
        /// Set by ValidateLicenseRegistration; null until the first validation has run.
        /// </summary>
        private static MitaNixLicenseStatus _mitaNixLicenseStatus;

        #region --- HttpApplication overrides ---

        public override void Init()
        {
            base.Init();

            // Init runs for each HttpApplication instance, so requests handled by any instance
            // pass through the once-only initialization.
            BeginRequest += MvcApplication_BeginRequest;
        }

        private void MvcApplication_BeginRequest(object sender, EventArgs e)
        {
            FirstRequestInitialization.Initialize(this.Application);
        }

        /// <summary>
        /// Gets the MitaNix license status for this product
        /// </summary>
        public static MitaNixLicenseStatus MitaNixLicenseStatus
        {
            get { return _mitaNixLicenseStatus; }
        }
        #endregion

        #region --- Filters and Routes ---
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // There is no id segment, so "/" maps to Home/Index and "/Admin" to Admin/Index, but a
            // three-segment URL does not match this route.
            routes.MapRoute(
                "Default", // Route name
                "{controller}/{action}", // URL with parameters
                new { controller = "Home", action = "Index" } // Parameter defaults
            );
        }
        #endregion

        #region --- Application Start ---
        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
            RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);

            // Stored before license validation so that a licensing failure, logged through
            // AppSettingsHelper.LoggingConfiguration, finds this configuration in application
            // state.
            Application[AppSettingsHelper.AppSettingsLoggingConfigDataKey] = LoggingService.GetLoggingConfiguration(
                MitaNixEventSourceLogName,
                String.Format(@"{0}\MitaNixError.log", Server.MapPath(@"~/Logs")));

            Application["TracingService"] = TracingService.GetTracingService(
                "WebADIISChangePasswordApplicationTrace",
                "Emits trace output for the Northwind IIS Change Password application");

            // Runs here so the license is checked at startup; once the flag is set, the
            // BeginRequest calls that follow return without doing anything.
            FirstRequestInitialization.Initialize(this.Application);
        }

        /// <summary>
        /// Validates the license registration for this product
        /// </summary>
        public static MitaNixLicenseStatus ValidateLicenseRegistration(HttpApplicationStateBase applicationData, bool resetLicenseCache)
        {
            MitaNixLicenseStatus licenseStatus;

            // An exception from the licensing library must not become an unhandled exception
            try
            {
                licenseStatus = MitaNixLicenseManager.ValidateLicense(
                    new WebADIISChangePasswordLicense(),
                    new MitaNixLicenseContainer().GetLicenseRegistrationData(),
                    "support@vendor.example",
                    "Northwind support",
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
                    -1);

                // A fresh status with IsCriticalErrorDuringLicenseCheck set stands for the failed
                // check, so this method returns a status instead of throwing.
                licenseStatus = new MitaNixLicenseStatus();
                licenseStatus.IsCriticalErrorDuringLicenseCheck = true;
            }

            // Stored whether or not the check succeeded, replacing any earlier status.
            _mitaNixLicenseStatus = licenseStatus;

            return licenseStatus;
        }
        #endregion

        #region --- First Request Initialization ---
        /// <summary>
        /// Validates the license once, on the first request
        /// </summary>
        private static class FirstRequestInitialization
        {
            /// <summary>
            /// Static, so it is shared by every HttpApplication instance in the app domain; it is
            /// set to true only inside the lock.
            /// </summary>
            private static bool isInitializedAlready = false;
            private static object objectLock = new object();

            public static void Initialize(HttpApplicationState applicationData)
            {
                // Unlocked fast path: once initialization has finished, requests skip the lock
                // entirely.
                if (isInitializedAlready)
                    return;

                lock (objectLock)
                {
                    // Checked again inside the lock because another thread may have finished
                    // initialization while this one waited.
                    if (isInitializedAlready)
                        return;

                    ValidateLicenseRegistration(new HttpApplicationStateWrapper(applicationData), false);
                    // Set only after validation returns, so if validation throws, the next request
                    // tries again.
                    isInitializedAlready = true;
                }
            }
        }
        #endregion
    }
}
