using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using MitaNix.Shared.Core.Exceptions;
using MitaNix.Shared.Directory.Core;

namespace MitaNix.Shared.Directory
{
    /// <summary>
    /// Directory access for the MitaNix applications: account password state and password changes
    /// </summary>
    public static class ADManagement
    {
        /// <summary>
        /// Gets the domain root entry that DomainPolicy reads
        /// </summary>
        public static DirectoryEntry GetDirectoryContext(ContextType contextType, string bindPath, string userName, string password)
        {
            return new DirectoryEntry(
                string.Format("LDAP://{0}", bindPath),
                userName,
                password,
                contextType == ContextType.ApplicationDirectory ? AuthenticationTypes.None : AuthenticationTypes.Secure);
        }

        /// <summary>
        /// Gets the context in which accounts are looked up and changed
        /// </summary>
        public static PrincipalContext GetContext(ContextType contextType, string bindPath, string container, string userName, string password, ContextOptions options)
        {
            return new PrincipalContext(contextType, bindPath, container, options, userName, password);
        }

        /// <summary>
        /// Returns whether the account must change its password at next logon (pwdLastSet is 0)
        /// </summary>
        public static bool IsChangePasswordAtNextLogonSet(PrincipalContext context, string accountName)
        {
            using (UserPrincipal user = FindUser(context, accountName))
            {
                return user.LastPasswordSet == null;
            }
        }

        /// <summary>
        /// Returns when the account's password expires: when it was last set plus the domain's
        /// maximum password age, or DateTime.MaxValue for a password that never expires
        /// </summary>
        public static DateTime GetPasswordExpirationDate(DomainPolicy domainPolicy, PrincipalContext context, string accountName)
        {
            using (UserPrincipal user = FindUser(context, accountName))
            {
                if (user.PasswordNeverExpires || domainPolicy.MaxPasswordAge == TimeSpan.MaxValue)
                {
                    return DateTime.MaxValue;
                }

                // A password that must be changed at next logon has already expired.
                DateTime? lastSet = user.LastPasswordSet;
                return lastSet == null ? DateTime.MinValue : lastSet.Value.ToLocalTime().Add(domainPolicy.MaxPasswordAge);
            }
        }

        /// <summary>
        /// Changes the account's password after checking the old one
        /// </summary>
        /// <param name="numberOfMissesBeforeLockout">How many wrong passwords refuse further tries; empty for no limit</param>
        public static void ChangePassword(PrincipalContext context, string accountName, string oldPassword, string newPassword, string numberOfMissesBeforeLockout)
        {
            using (UserPrincipal user = FindUser(context, accountName))
            {
                int missesBeforeLockout;
                if (int.TryParse(numberOfMissesBeforeLockout, out missesBeforeLockout) && user.BadLogonCount >= missesBeforeLockout)
                {
                    throw new MitaNixException(string.Format("The account {0} has had too many wrong passwords; please contact your administrator.", accountName));
                }

                try
                {
                    user.ChangePassword(oldPassword, newPassword);
                }
                catch (PasswordException ex)
                {
                    throw new MitaNixException(string.Format("The password for {0} could not be changed: {1}", accountName, ex.Message), ex);
                }
            }
        }

        private static UserPrincipal FindUser(PrincipalContext context, string accountName)
        {
            UserPrincipal user = UserPrincipal.FindByIdentity(context, accountName);
            if (user == null)
            {
                throw new MitaNixException(string.Format("Could not find the account {0}.", accountName));
            }

            return user;
        }
    }
}
