/*
 * Keeps the application settings in an XML file under App_Data and supplies the logging
 * configuration and the password encryption helper. The AppSettings getter deserializes the file
 * on every read, first writing a default object through its own setter when the file is missing.
 * The setter serializes the whole object over the file. Read and write failures are wrapped in
 * MitaNixException.
 */
using System.IO;
using System.Web;
using System.Xml.Serialization;
using MitaNix.IISChangePassword.Models;
using MitaNix.Shared.Core;
using MitaNix.Shared.Core.Exceptions;
using MitaNix.Shared.Logging;

namespace MitaNix.IISChangePassword.Utils
{
    internal static class AppSettingsHelper
    {
        public const string AppSettingsLoggingConfigDataKey = "LoggingConfigData";

        /// <summary>
        /// Resolved once, when the class is first initialized, through HttpContext.Current, so that
        /// first use must happen while a request context is set.
        /// </summary>
        private static readonly string appSettingsFilePath =
            $"{HttpContext.Current.Server.MapPath(@"~/App_Data")}\\AppSettingsData.xml";

        /// <summary>
        /// The settings kept in App_Data\AppSettingsData.xml; a missing file is created with defaults
        /// </summary>
        internal static AppSettingsData AppSettings
        {
            get
            {
                if (!File.Exists(appSettingsFilePath))
                {
                    // Writing the defaults first means the read below has a file to open; if that
                    // write fails, its MitaNixException leaves the getter.
                    AppSettings = new AppSettingsData();
                }

                try
                {
                    using (FileStream fs = new FileStream(appSettingsFilePath, FileMode.Open, FileAccess.Read))
                    {
                        return new XmlSerializer(typeof(AppSettingsData)).Deserialize(fs) as AppSettingsData;
                    }
                }
                catch (System.Exception ex)
                {
                    throw new MitaNixException("Error reading application settings.", ex);
                }
            }
            set
            {
                try
                {
                    // StreamWriter creates or truncates the file, so the stored settings are
                    // replaced completely, not merged.
                    using (StreamWriter sw = new StreamWriter(appSettingsFilePath))
                    {
                        new XmlSerializer(typeof(AppSettingsData)).Serialize(sw, value);
                    }
                }
                catch (System.Exception ex)
                {
                    throw new MitaNixException("Error saving application settings.", ex);
                }
            }
        }

        /// <summary>
        /// Gets the logging configuration that Application_Start set up
        /// </summary>
        internal static LoggingConfigData LoggingConfiguration
        {
            get
            {
                // When application state holds no configuration, a new one is built for the same
                // event source and Logs\MitaNixError.log; it is not stored back.
                return HttpContext.Current.Application[AppSettingsLoggingConfigDataKey] as LoggingConfigData
                    ?? LoggingService.GetLoggingConfiguration(
                        MvcApplication.MitaNixEventSourceLogName,
                        string.Format(@"{0}\MitaNixError.log", HttpContext.Current.Server.MapPath(@"~/Logs")));
            }
        }

        /// <summary>
        /// Gets the encryption helper for the service account password
        /// </summary>
        internal static EncryptionHelper GetEncryptionHelper()
        {
            // Encrypt on the admin page and Decrypt in ADHelper both go through this, so they
            // share one provider and key.
            return new EncryptionHelper(EncryptionHelper.SymmProvEnum.DES)
            {
                Key = @"<ENCRYPTION_KEY_PLACEHOLDER>"
            };
        }
    }
}
