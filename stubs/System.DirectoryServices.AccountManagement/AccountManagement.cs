// Replacement for System.DirectoryServices.AccountManagement, which is Windows-only and absent from
// Mono: only the members MitaNix.Shared.Directory calls, done through Mono's System.DirectoryServices
// (LDAP) against the directory, as a domain controller would do them.
using System;
using System.DirectoryServices;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine,
        Domain,
        ApplicationDirectory
    }

    [Flags]
    public enum ContextOptions
    {
        Negotiate = 1,
        SimpleBind = 2,
        SecureSocketLayer = 4,
        Signing = 8,
        Sealing = 16,
        ServerBind = 32
    }

    /// <summary>
    /// The directory server (name), the container searched for accounts and the credentials used.
    /// </summary>
    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType, string name, string container, ContextOptions options, string userName, string password)
        {
            Name = name;
            Container = container;
            UserName = userName;
            Password = password;
            AuthenticationType = (options & ContextOptions.SimpleBind) != 0 ? AuthenticationTypes.None : AuthenticationTypes.Secure;
            if ((options & ContextOptions.SecureSocketLayer) != 0) AuthenticationType |= AuthenticationTypes.SecureSocketsLayer;
            if ((options & ContextOptions.Signing) != 0) AuthenticationType |= AuthenticationTypes.Signing;
            if ((options & ContextOptions.Sealing) != 0) AuthenticationType |= AuthenticationTypes.Sealing;
        }

        public string Name { get; private set; }

        public string Container { get; private set; }

        public string UserName { get; private set; }

        internal string Password { get; private set; }

        internal AuthenticationTypes AuthenticationType { get; private set; }

        internal string ServerPath
        {
            get { return "LDAP://" + Name + "/"; }
        }

        internal DirectoryEntry GetEntry(string distinguishedName, string userName, string password)
        {
            return new Entry(ServerPath + distinguishedName, userName, password, AuthenticationType);
        }

        public void Dispose()
        {
        }
    }

    public class PasswordException : Exception
    {
        public PasswordException(string message)
            : base(message)
        {
        }
    }

    public class UserPrincipal : IDisposable
    {
        private const int DontExpirePassword = 0x10000;

        private readonly PrincipalContext context;
        private readonly string distinguishedName;

        private UserPrincipal(PrincipalContext context, SearchResult result)
        {
            this.context = context;
            // The search result's path is LDAP://server/DN.
            distinguishedName = result.Path.Substring(result.Path.IndexOf('/', "LDAP://".Length) + 1);
        }

        /// <summary>
        /// Finds the account in the context's container by its account name or common name;
        /// null when there is none.
        /// </summary>
        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            string value = EscapeFilterValue(identityValue);
            using (DirectoryEntry root = context.GetEntry(context.Container, context.UserName, context.Password))
            using (DirectorySearcher searcher = new Searcher(root, string.Format("(|(sAMAccountName={0})(cn={0}))", value)))
            {
                SearchResult found = searcher.FindOne();
                return found == null ? null : new UserPrincipal(context, found);
            }
        }

        /// <summary>
        /// When the password was last set (UTC); null when it must be changed at next logon.
        /// </summary>
        public DateTime? LastPasswordSet
        {
            get
            {
                long pwdLastSet = ReadLong("pwdLastSet");
                return pwdLastSet == 0 ? (DateTime?)null : DateTime.FromFileTimeUtc(pwdLastSet);
            }
        }

        public int BadLogonCount
        {
            get { return (int)ReadLong("badPwdCount"); }
        }

        public bool PasswordNeverExpires
        {
            get { return (ReadLong("userAccountControl") & DontExpirePassword) != 0; }
        }

        /// <summary>
        /// Checks the old password by binding as the user, then sets the new one. A wrong old
        /// password is counted in badPwdCount; a change resets the count.
        /// </summary>
        public void ChangePassword(string oldPassword, string newPassword)
        {
            using (DirectoryEntry entry = context.GetEntry(distinguishedName, context.UserName, context.Password))
            {
                try
                {
                    using (DirectoryEntry asUser = context.GetEntry(distinguishedName, distinguishedName, oldPassword))
                    {
                        asUser.RefreshCache();
                    }
                }
                catch (Exception)
                {
                    entry.Properties["badPwdCount"].Value = (BadLogonCount + 1).ToString();
                    entry.CommitChanges();
                    throw new PasswordException("The specified network password is not correct.");
                }

                entry.Properties["userPassword"].Value = newPassword;
                entry.Properties["pwdLastSet"].Value = DateTime.UtcNow.ToFileTimeUtc().ToString();
                entry.Properties["badPwdCount"].Value = "0";
                entry.CommitChanges();
            }
        }

        public void Dispose()
        {
        }

        private long ReadLong(string name)
        {
            // A fresh read, so that counts written by ChangePassword are seen.
            using (DirectoryEntry entry = context.GetEntry(distinguishedName, context.UserName, context.Password))
            {
                object value = entry.Properties[name].Value;
                return value == null ? 0 : Convert.ToInt64(value);
            }
        }

        private static string EscapeFilterValue(string value)
        {
            return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
        }
    }

    // Mono's LDAP client can throw NullReferenceException from Disconnect when its reader thread ends
    // first, as the server closes the connection on unbind; the connection is closed all the same.
    internal class Entry : DirectoryEntry
    {
        public Entry(string path, string userName, string password, AuthenticationTypes authenticationType)
            : base(path, userName, password, authenticationType)
        {
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                base.Dispose(disposing);
            }
            catch (NullReferenceException)
            {
            }
        }
    }

    internal class Searcher : DirectorySearcher
    {
        public Searcher(DirectoryEntry searchRoot, string filter)
            : base(searchRoot, filter)
        {
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                base.Dispose(disposing);
            }
            catch (NullReferenceException)
            {
            }
        }
    }
}
