/*
 * Tests the SDK logon against its configured users, roles and org units. The tests cover silent
 * logon and logoff, user and role lists, privilege checks by role and org unit, token-based
 * actions, and licence requests. Each test opens its own SDK scope. Role picks one available role
 * by name and fails the test unless exactly one matches.
 */
using System;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;
using Xunit;

namespace Brimerel.Tests.Sdk
{
    /// <summary>Users, roles and org units come from the user-management stand-in's UserManagement.xml.</summary>
    [Collection(SdkScopeCollection.Name)]
    public class LogonTests
    {
        private static IRole Role(ILogon logon, string name)
        {
            return logon.AvailableRoles.Single(r => r.Name == name);
        }

        [Fact]
        public void SilentLogonAndLogoffRefusingAWrongPasswordAndAForeignRole()
        {
            using (new CmSdkScope())
            {
                var logon = CmSdk.Logon;
                // Neither failure may leave a session behind: a wrong password, and a reviewer
                // asking for the Analyst role.
                Assert.Throws<UserManagementException>(() => logon.DoSilentLogon("analyst", "wrong", null));
                Assert.Throws<UserManagementException>(() => logon.DoSilentLogon("reviewer", "reviewer", Role(logon, "Analyst")));
                Assert.False(logon.IsLoggedOn);

                logon.DoSilentLogon("analyst", "analyst", Role(logon, "Analyst"));
                Assert.Equal("analyst", logon.LoggedOnUserName);
                logon.DoLogoff();

                Assert.False(logon.IsLoggedOn);
            }
        }

        [Fact]
        public void ListsUsersRolesAndTheRolesOfAUser()
        {
            using (new CmSdkScope())
            {
                var logon = CmSdk.Logon;
                var analyst = logon.AvailableUsers.Single(u => u.Name == "analyst");

                Assert.Equal(new[] { "Administrator", "Analyst", "Reviewer" }, logon.AvailableRoles.Select(r => r.Name));
                // GetRoles by name and the user's own Roles list give the same ordered roles. An
                // unknown user name yields an empty list rather than an exception.
                Assert.Equal(new[] { "Analyst", "Reviewer" }, logon.GetRoles("analyst").Select(r => r.Name));
                Assert.Equal(new[] { "Analyst", "Reviewer" }, analyst.Roles.Select(r => r.Name));
                Assert.Equal("Analyst", analyst.DefaultLogonRole.Name);
                Assert.Empty(logon.GetRoles("nobody"));
            }
        }

        [Fact]
        public void PrivilegesFollowTheRoleAndTheOrgUnit()
        {
            using (new CmSdkScope())
            {
                var logon = CmSdk.Logon;
                var labA = logon.AvailableOrgUnits.Single(o => o.Name == "Lab A").Id;
                var labB = logon.AvailableOrgUnits.Single(o => o.Name == "Lab B").Id;
                // Before logon, CheckPrivilege throws NotLoggedOnException. Afterwards Analyst may
                // create folders but not delete them, and may create in Lab A but not in Lab B.
                Assert.Throws<NotLoggedOnException>(() => logon.CheckPrivilege("CreateFolder"));

                logon.DoSilentLogon("analyst", "analyst", Role(logon, "Analyst"));
                try
                {
                    logon.CheckPrivilege("CreateFolder");
                    Assert.Throws<MissingPrivilegeException>(() => logon.CheckPrivilege("DeleteFolder"));
                    logon.CheckPrivilegeForOrgUnit("CreateFolder", labA);
                    Assert.Throws<MissingPrivilegeException>(() => logon.CheckPrivilegeForOrgUnit("CreateFolder", labB));
                }
                finally
                {
                    logon.DoLogoff();
                }
            }
        }

        [Fact]
        public void ATokenActsForItsUserUntilDestroyed()
        {
            using (new CmSdkScope())
            {
                var logon = CmSdk.Logon;
                // A token needs a role the user holds and the right password, just as silent logon
                // does.
                Assert.Throws<UserManagementException>(() => logon.CreateToken("reviewer", "reviewer", Role(logon, "Analyst")));
                Assert.Throws<UserManagementException>(() => logon.CreateToken("reviewer", "wrong", Role(logon, "Reviewer")));
                var token = logon.CreateToken("reviewer", "reviewer", Role(logon, "Reviewer"));
                string user = null;
                var mayReview = false;

                // Inside the action, the user name and the review privilege are those of the
                // token. Afterwards no session remains logged on.
                logon.PerformAuthenticatedAction(() => { user = logon.LoggedOnUserName; mayReview = logon.HasPrivilege("ReviewResults"); }, token);
                logon.DestroyToken(token);

                Assert.Equal("reviewer", user);
                Assert.True(mayReview);
                Assert.False(logon.IsLoggedOn);
                // A destroyed token and a token string the logon never issued both throw
                // TokenNotFoundException.
                Assert.Throws<TokenNotFoundException>(() => logon.PerformAuthenticatedAction(() => { }, token));
                Assert.Throws<TokenNotFoundException>(() => logon.PerformAuthenticatedAction(() => { }, Convert.ToBase64String(new byte[40])));
            }
        }

        [Fact]
        public void TheLicenceServerGrantsNoLicence()
        {
            using (new CmSdkScope())
            {
                var client = CmSdk.GetLicenseClient();

                // The Compliance feature is refused with LicenseViolationException, and since
                // nothing was consumed, TryReleaseLicense returns false.
                Assert.Throws<LicenseViolationException>(() => client.ConsumeLicense(new[] { "Compliance" }));
                Assert.False(client.TryReleaseLicense());
            }
        }
    }
}
