/*
 * Answers two questions about a user's password through ADManagement: whether a change is required
 * at next logon, and when the password expires. Each method reads the settings file, decrypts the
 * service account password and opens a PrincipalContext with Negotiate, Signing and Sealing.
 * Expiration also needs the domain policy that MvcApplication loads once, on the first request.
 * Errors are logged; a MitaNixException is replaced by the CouldNotFindUser message for the
 * account, and any other exception is rethrown unchanged.
 */
using System;
using System.Security.Principal;
using System.Web;
using System.DirectoryServices.AccountManagement;
using System.Security.Authentication;
using MitaNix.IISCheckPasswordStatus.Models;
using MitaNix.Shared.Directory;
using MitaNix.Shared.Directory.Core;
using MitaNix.Shared.Logging;
using MitaNix.Shared.Core.Exceptions;

namespace MitaNix.IISCheckPasswordStatus.Utils
{
    internal static class ADHelper
    {
        /// <summary>
        /// Null when the settings use a Machine context or when loading the policy failed;
        /// GetPasswordExpirationDate passes it on as it is.
        /// </summary>
        internal static DomainPolicy DomainPolicy
        {
            get { return MvcApplication.DomainPolicy; }
        }

        /// <summary>
        /// Returns whether the user must change the password at next logon
        /// </summary>
        internal static bool UserMustChangePasswordAtNextLogon(string accountName)
        {
            AppSettingsData appSettings = AppSettingsHelper.AppSettings;

            try
            {
                return ADManagement.IsChangePasswordAtNextLogonSet(
                    ADManagement.GetContext(
                        appSettings.ContextType,
                        appSettings.BindPath,
                        appSettings.Container,
                        appSettings.ADServiceAccountName,
                        AppSettingsHelper.GetEncryptionHelper().Decrypt(appSettings.ADServiceAccountPassword),
                        ContextOptions.Negotiate | ContextOptions.Signing | ContextOptions.Sealing),
                    accountName);
            }
            catch (MitaNixException ex)
            {
                LoggingService.LogException(AppSettingsHelper.LoggingConfiguration, ex, string.Empty, -1);

                // Any MitaNixException, such as FindUser's for an unknown account, becomes the
                // CouldNotFindUser text; the original exception reaches only the log.
                throw new MitaNixException(string.Format(Resources.Views.CouldNotFindUser, accountName));
            }
            catch (Exception ex)
            {
                LoggingService.LogException(AppSettingsHelper.LoggingConfiguration, ex, string.Empty, -1);

                throw;
            }
        }

        /// <summary>
        /// Returns a password expiration date
        /// </summary>
        internal static DateTime GetPasswordExpirationDate(string accountName)
        {
            AppSettingsData appSettings = AppSettingsHelper.AppSettings;

            try
            {
                PrincipalContext ctx = ADManagement.GetContext(
                    appSettings.ContextType,
                    appSettings.BindPath,
                    appSettings.Container,
                    appSettings.ADServiceAccountName,
                    AppSettingsHelper.GetEncryptionHelper().Decrypt(appSettings.ADServiceAccountPassword),
                    ContextOptions.Negotiate | ContextOptions.Signing | ContextOptions.Sealing);

                // DateTime.MaxValue means the password never expires, and DateTime.MinValue means
                // it must be changed at next logon.
                return ADManagement.GetPasswordExpirationDate(DomainPolicy, ctx, accountName);
            }
            catch (MitaNixException ex)
            {
                LoggingService.LogException(AppSettingsHelper.LoggingConfiguration, ex, string.Empty, -1);

                throw new MitaNixException(string.Format(Resources.Views.CouldNotFindUser, accountName));
            }
            catch (Exception ex)
            {
                LoggingService.LogException(AppSettingsHelper.LoggingConfiguration, ex, string.Empty, -1);

                throw;
            }
        }


    }
}
