using System;
using System.DirectoryServices;

namespace MitaNix.Shared.Directory.Core
{
    /// <summary>
    /// The domain's password policy, read from the domain root entry
    /// </summary>
    public class DomainPolicy
    {
        /// <summary>
        /// Reads the policy from the domain root
        /// </summary>
        /// <param name="domainRoot">The domain root entry, as ADManagement.GetDirectoryContext gives it</param>
        public DomainPolicy(DirectoryEntry domainRoot)
        {
            try
            {
                using (DirectorySearcher searcher = new DirectorySearcher(domainRoot, "(objectClass=*)", new[] { "maxPwdAge" }, SearchScope.Base))
                {
                    SearchResult result = searcher.FindOne();

                    // maxPwdAge is a negative count of 100-nanosecond intervals; 0 or the smallest
                    // Int64 means passwords never expire.
                    long maxPwdAge = result == null || result.Properties["maxPwdAge"].Count == 0
                        ? 0
                        : Convert.ToInt64(result.Properties["maxPwdAge"][0]);

                    MaxPasswordAge = maxPwdAge == 0 || maxPwdAge == long.MinValue
                        ? TimeSpan.MaxValue
                        : TimeSpan.FromTicks(Math.Abs(maxPwdAge));
                }
            }
            catch (NullReferenceException) when (MaxPasswordAge != TimeSpan.Zero)
            {
                // Mono's LDAP client can throw from Disconnect when the server has closed the
                // connection first; the policy has been read by then.
            }
        }

        /// <summary>
        /// How long a password lasts; TimeSpan.MaxValue when passwords never expire
        /// </summary>
        public TimeSpan MaxPasswordAge { get; private set; }
    }
}
