/*
 * Keeps the application settings in an XML file under App_Data and gives the application its
 * logging configuration, tracing service and password encryption helper. Every AppSettings get
 * deserializes the file anew through ReadAppSettings, and every set overwrites it through
 * UpdateAppSettings. When the file is missing, ReadAppSettings creates it with a default
 * AppSettingsData and returns that object. Both methods turn failures into MitaNixException, with
 * separate messages for serializer errors, permission errors and everything else.
 */
using System.IO;
using System.Web;
using System.Xml.Serialization;
using MitaNix.IISCheckPasswordStatus.Models;
using MitaNix.Shared.Core;
using MitaNix.Shared.Core.Exceptions;
using MitaNix.Shared.Logging;

namespace MitaNix.IISCheckPasswordStatus.Utils
{
    internal static class AppSettingsHelper
    {
        /// <summary>
        /// Keys under which Application_Start stores the logging configuration and tracing service
        /// in application state; the getters below read them back.
        /// </summary>
        public const string AppSettingsLoggingConfigDataKey = "LoggingConfigData";
        public const string AppSettingsTracingServiceKey = "TracingService";

        #region --- Private Members ---
        /// <summary>
        /// Built when the class is first initialized, from HttpContext.Current, so the first use
        /// must come while a request context is set.
        /// </summary>
        private static readonly string appSettingsFilePath =
            $"{HttpContext.Current.Server.MapPath(@"~/App_Data")}\\AppSettingsData.xml";
        #endregion

        #region --- Properties ---
        /// <summary>
        /// Returns the AppSettingsData object
        /// from the cached XML file
        /// </summary>
        internal static AppSettingsData AppSettings
        {
            get
            {
                return ReadAppSettings();
            }
            set
            {
                UpdateAppSettings(value);
            }
        }

        /// <summary>
        /// Gets the configured logging configuration data
        /// </summary>
        internal static LoggingConfigData LoggingConfiguration
        {
            get
            {
                LoggingConfigData configData = null;

                // When application state has no configuration, a new one is built for the same
                // event source and log file; the result is not stored back.
                if (System.Web.HttpContext.Current.Application[AppSettingsLoggingConfigDataKey] != null)
                    configData = System.Web.HttpContext.Current.Application[AppSettingsLoggingConfigDataKey] as LoggingConfigData;
                else
                    configData = LoggingService.GetLoggingConfiguration(
                        MvcApplication.MitaNixEventSourceLogName,
                        string.Format(@"{0}\MitaNixError.log", HttpContext.Current.Server.MapPath(@"~/Logs")));

                return configData;
            }
        }

        /// <summary>
        /// Gets the configured tracing service for the application
        /// </summary>
        internal static TracingService TracingService
        {
            get
            {
                TracingService svc = null;
                
                // Falls back to a new tracing service with the same name and description
                // Application_Start uses; it is not stored back either.
                if (System.Web.HttpContext.Current.Application[AppSettingsTracingServiceKey] != null)
                    svc = System.Web.HttpContext.Current.Application[AppSettingsTracingServiceKey] as TracingService;
                else
                    svc = TracingService.GetTracingService(
                        "WebADIISCheckPasswordStatusApplicationTrace",
                        "Emits trace output for the Fabrikam IIS Check Password Status application");

                return svc;
            }
        }
        #endregion

        #region --- Private Methods ---
        private static AppSettingsData ReadAppSettings()
        {
            AppSettingsData ret = new AppSettingsData();

            XmlSerializer serializer = new XmlSerializer(typeof(AppSettingsData));

            try
            {
                if (File.Exists(appSettingsFilePath))
                {
                    using (FileStream fs = new FileStream(appSettingsFilePath, FileMode.Open, FileAccess.Read))
                    {
                        try
                        {
                            ret = serializer.Deserialize(fs) as AppSettingsData;
                        }
                        catch (System.InvalidOperationException ex)
                        {
                            // This message covers serializer errors such as malformed XML, but the
                            // general catch at the end of the method wraps it again as "Error
                            // reading application settings.", which becomes the outer message.
                            throw new MitaNixException("Deserialization error while reading application settings from XML file.", ex);
                        }
                        finally
                        {
                            fs.Close();
                        }
                    }
                }
                else
                {
                    try
                    {
                        ret = new AppSettingsData();
                        // Writing the default object creates the file, and the same object is what
                        // this call returns.
                        UpdateAppSettings(ret);
                    }
                    catch (System.Exception ex)
                    {
                        throw new MitaNixException(
                            string.Format(
                                @"Error creating a default application settings XML file at {0}. Please make sure the application account has permissions to write to the directory.",
                                appSettingsFilePath),
                            ex
                            );
                    }
                }
            }
            catch (System.Security.SecurityException ex)
            {
                // SecurityException is caught before System.Exception so that a denied read keeps
                // this message.
                throw new MitaNixException(string.Format("You don't have access to read the file at {0} to get the application settings.", appSettingsFilePath), ex);
            }
            catch (System.Exception ex)
            {
                throw new MitaNixException("Error reading application settings.", ex);
            }

            return ret;
        }

        private static void UpdateAppSettings(AppSettingsData appSettings)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(AppSettingsData));

            try
            {
                // Update the current settings file with the new object
                using (StreamWriter sw = new StreamWriter(appSettingsFilePath))
                {
                    try
                    {
                        serializer.Serialize(sw, appSettings);
                    }
                    catch (System.InvalidOperationException ex)
                    {
                        // As in ReadAppSettings, the general catch below wraps this serializer
                        // message once more.
                        throw new MitaNixException("Serialization error while saving application settings in XML format.", ex);
                    }
                    finally
                    {
                        sw.Close();
                    }
                }
            }
            catch (System.Security.SecurityException ex)
            {
                throw new MitaNixException(string.Format("You don't have access to write to the file at {0} to update the application settings.",
                    appSettingsFilePath), ex);
            }
            catch (System.Exception ex)
            {
                throw new MitaNixException("Error saving application settings.", ex);
            }

        }
        /// <summary>
        /// Gets the encryption helper object
        /// </summary>
        /// <returns></returns>
        internal static EncryptionHelper GetEncryptionHelper()
        {
            // Encrypt on the admin page and Decrypt in ADHelper and GetDomainPolicy all go through
            // this, so they share one provider and key.
            return new EncryptionHelper(EncryptionHelper.SymmProvEnum.DES)
            {
                Key = @"<ENCRYPTION_KEY_PLACEHOLDER>"
            };
        }
        #endregion

    }
}
