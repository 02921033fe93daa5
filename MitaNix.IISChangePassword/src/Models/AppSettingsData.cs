using System.DirectoryServices.AccountManagement;

namespace MitaNix.IISChangePassword.Models
{
    public sealed class AppSettingsData
    {
        public string ApplicationName { get; set; }
        
        public string PasswordChangeSuccessPostUrl { get; set; }

        public PasswordPolicySettingsData PasswordPolicy { get; set; }

        public ContextType ContextType { get; set; }

        public string BindPath { get; set; }

        public string Container { get; set; }

        public string ADServiceAccountName { get; set; }

        public string ADServiceAccountPassword { get; set; }

        public string MitaNixLicenseOrganizationName { get; set; }

        public string MitaNixLicenseSerialNumber { get; set; }

        public string NumberOfMissesBeforeLockout { get; set; }

        public AppSettingsData()
        {
            ApplicationName = string.Empty;
            PasswordChangeSuccessPostUrl = string.Empty;
            PasswordPolicy = new PasswordPolicySettingsData();
            ContextType = ContextType.Domain;
            BindPath = string.Empty;
            Container = string.Empty;
            ADServiceAccountName = string.Empty;
            ADServiceAccountPassword = string.Empty;
            MitaNixLicenseOrganizationName = string.Empty;
            MitaNixLicenseSerialNumber = string.Empty;
            NumberOfMissesBeforeLockout = string.Empty;
        }
    }

    public class PasswordPolicySettingsData
    {
        /// <summary>
        /// How many passwords to remember.
        /// </summary>
        public int NumberPasswordsRemembered { get; set; }

        /// <summary>
        /// How long password must last before it expires.
        /// </summary>
        public int MaximumAge { get; set; }

        /// <summary>
        /// How long until the password can be changed again.
        /// </summary>
        public int MinimumAge { get; set; }

        /// <summary>
        /// The minimum length of the password.
        /// </summary>
        public int MinimumLength { get; set; }

        /// <summary>
        /// Whether or not password complexity is required.
        /// </summary>
        public bool IsComplexityRequired { get; set; }
    }
}
