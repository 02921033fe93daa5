using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using MitaNix.Shared.Core.Exceptions;
using MitaNix.Shared.Directory;
using MitaNix.Shared.Directory.Core;
using Xunit;

namespace MitaNix.Tests
{
    /// <summary>
    /// Against the directory stand-in, seeded anew before the run.
    /// </summary>
    public class DirectoryTests
    {
        private const string Service = "cn=svc,ou=Users,dc=example,dc=test";

        private static PrincipalContext Context()
        {
            // Every call gets a new context that binds as the service account with negotiated,
            // signed and sealed options.
            return ADManagement.GetContext(ContextType.Domain, "127.0.0.1:3890", TestSite.Users, Service, "Svc-Pa55word",
                ContextOptions.Negotiate | ContextOptions.Signing | ContextOptions.Sealing);
        }

        private static DomainPolicy Policy()
        {
            // The domain policy is read through a separate directory context that uses the same
            // account.
            return new DomainPolicy(ADManagement.GetDirectoryContext(ContextType.Domain, "127.0.0.1:3890", Service, "Svc-Pa55word"));
        }

        [Theory]
        [InlineData("mustchange", true)]
        [InlineData("current", false)]
        public void ChangeAtNextLogonFollowsPwdLastSet(string account, bool mustChange)
        {
            // The test name ties the answer to pwdLastSet: true for the must-change account and
            // false for the current one.
            Assert.Equal(mustChange, ADManagement.IsChangePasswordAtNextLogonSet(Context(), account));
        }

        [Fact]
        public void ExpirationIsLastSetPlusTheDomainsMaximumAge()
        {
            Assert.Equal(TimeSpan.FromDays(42), Policy().MaxPasswordAge);

            // Expiration is the last set time plus 42 days, so a date between 41 and 42 days from
            // now means the current password was set within the last day.
            DateTime current = ADManagement.GetPasswordExpirationDate(Policy(), Context(), "current");
            Assert.InRange(current, DateTime.Now.AddDays(41), DateTime.Now.AddDays(42));
            // The expired account's last set time is more than 42 days old, so its expiration is
            // already past.
            Assert.True(ADManagement.GetPasswordExpirationDate(Policy(), Context(), "expired") < DateTime.Now);
        }

        [Fact]
        public void UnknownAccountIsAMitaNixException()
        {
            Assert.Throws<MitaNixException>(() => ADManagement.IsChangePasswordAtNextLogonSet(Context(), "nobody"));
        }

        [Fact]
        public void ChangedPasswordBindsAndTheOldOneNoLonger()
        {
            // This changes the seeded account, so the test passes only once per seeding.
            ADManagement.ChangePassword(Context(), "changer", "Changer-Pa55word", "Changed-Pa55word", "");

            Assert.True(TestSite.Binds("changer", "Changed-Pa55word"));
            Assert.False(TestSite.Binds("changer", "Changer-Pa55word"));
            // A successful change leaves the failure count at zero.
            Assert.Equal("0", TestSite.Read("changer", "badPwdCount"));
        }

        [Fact]
        public void WrongOldPasswordChangesNothingAndIsCounted()
        {
            // Both values are read first, so the test does not depend on how many failures earlier
            // runs left on the account.
            string lastSet = TestSite.Read("current", "pwdLastSet");
            int misses = int.Parse(TestSite.Read("current", "badPwdCount"));

            var ex = Assert.Throws<MitaNixException>(() => ADManagement.ChangePassword(Context(), "current", "Wrong-Pa55word", "Changed-Pa55word", "5"));

            // A wrong old password surfaces as a wrapped PasswordException.
            Assert.IsType<PasswordException>(ex.InnerException);
            Assert.Equal(lastSet, TestSite.Read("current", "pwdLastSet"));
            // The failure count goes up by exactly one (for example 2 before, 3 after), while
            // pwdLastSet stays the same.
            Assert.Equal((misses + 1).ToString(), TestSite.Read("current", "badPwdCount"));
            // The original password still binds, so nothing was changed.
            Assert.True(TestSite.Binds("current", "Current-Pa55word"));
        }

        [Fact]
        public void AccountAtTheThresholdIsRefusedBeforeTrying()
        {
            var ex = Assert.Throws<MitaNixException>(() => ADManagement.ChangePassword(Context(), "locked", "Locked-Pa55word", "Changed-Pa55word", "5"));

            // Unlike the wrong-password case there is no inner exception, and the password still
            // binds, so the account was refused before any change was tried.
            Assert.Null(ex.InnerException);
            Assert.True(TestSite.Binds("locked", "Locked-Pa55word"));
        }
    }
}
