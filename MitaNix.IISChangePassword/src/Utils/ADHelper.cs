/*
 * Changes a user's password in the directory that the current settings name. ChangePassword reads
 * the settings file, decrypts the stored service account password with the same helper the admin
 * page encrypts with, and opens a PrincipalContext with Negotiate, Signing and Sealing. It then
 * hands the change to ADManagement.ChangePassword, and the context is disposed when that call
 * returns or throws.
 */
using System.DirectoryServices.AccountManagement;
using MitaNix.IISChangePassword.Models;
using MitaNix.Shared.Directory;

namespace MitaNix.IISChangePassword.Utils
{
    internal static class ADHelper
    {
        /// <summary>
        /// Changes the account's password in the directory the settings name; what the user should
        /// read comes as MitaNixException
        /// </summary>
        internal static void ChangePassword(string accountName, string oldPassword, string newPassword, string numberOfMissesBeforeLockout)
        {
            // Read from the file on every call, so a settings change saved on the admin page
            // applies to the next password change.
            AppSettingsData appSettings = AppSettingsHelper.AppSettings;

            using (PrincipalContext context = ADManagement.GetContext(
                appSettings.ContextType,
                appSettings.BindPath,
                appSettings.Container,
                appSettings.ADServiceAccountName,
                AppSettingsHelper.GetEncryptionHelper().Decrypt(appSettings.ADServiceAccountPassword),
                ContextOptions.Negotiate | ContextOptions.Signing | ContextOptions.Sealing))
            {
                ADManagement.ChangePassword(context, accountName, oldPassword, newPassword, numberOfMissesBeforeLockout);
            }
        }
    }
}
