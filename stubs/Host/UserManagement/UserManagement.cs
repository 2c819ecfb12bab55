// Stand-in for the host's user management (Dionex.Chromeleon.Common.UserManagement.*): users, roles,
// privileges, org units and access groups read from UserManagement.xml beside this assembly, and the
// logon state of the process (silent logon, logoff, privilege checks, per-thread logon data).
namespace Dionex.Chromeleon.Common.Core
{
    public enum UserManagementApplicationType
    {
        Client,
        Script
    }
}

namespace Dionex.Chromeleon.Common.UserManagement.Core
{
    using System;

    public class UserManagementException : Exception
    {
        public UserManagementException(string message) : base(message) { }
    }

    public class MissingPrivilegeException : UserManagementException
    {
        public MissingPrivilegeException(string message) : base(message) { }
    }

    public class NotLoggedOnException : UserManagementException
    {
        public NotLoggedOnException(string message) : base(message) { }
    }

    public class NotInAnyAccessGroupException : UserManagementException
    {
        public NotInAnyAccessGroupException(string message) : base(message) { }
    }
}

namespace Dionex.Chromeleon.Common.UserManagement.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public interface IIdentity
    {
        Guid Id { get; }

        string Name { get; }
    }

    public interface IRole : IIdentity
    {
    }

    public class Role : IRole
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>Privilege ids the role grants; "*" grants every privilege.</summary>
        public HashSet<string> Privileges { get; set; }

        public bool Grants(string privilegeId)
        {
            return Privileges.Contains("*") || Privileges.Contains(privilegeId);
        }
    }

    public class OrgUnit : IIdentity
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsCommonOrgUnit { get; set; }
    }

    public class AccessGroup : IIdentity
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public HashSet<string> Members { get; set; }
    }

    public class UserData : IIdentity
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string FullName { get; set; }

        public string JobTitle { get; set; }

        public bool IsRetired { get; set; }

        public bool IsInteractive { get; set; }

        public string Password { get; set; }

        /// <summary>Ids of the roles the user is a member of.</summary>
        public List<Guid> Roles { get; set; }

        public Guid? DefaultRole { get; set; }

        /// <summary>Ids of the org units the user works for.</summary>
        public List<Guid> OrgUnits { get; set; }

        public bool IsRoleMember(Guid roleId)
        {
            return Roles.Contains(roleId);
        }
    }
}

namespace Dionex.Chromeleon.Common.UserManagement.Logon
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Dionex.Chromeleon.Common.Core;
    using Dionex.Chromeleon.Common.UserManagement.Core;
    using Dionex.Chromeleon.Common.UserManagement.Data;

    /// <summary>
    /// What a logged-on user may do: the user, the role logged on with and the access groups the user is in.
    /// </summary>
    public class LogonUserData
    {
        public LogonUserData(UserData user, IEnumerable<Role> allRoles, IEnumerable<AccessGroup> allAccessGroups, Role role)
        {
            User = user;
            Role = role ?? allRoles.FirstOrDefault(r => user.DefaultRole == r.Id);
            AccessGroups = allAccessGroups.Where(g => g.Members.Contains(user.Name)).ToList();
        }

        public UserData User { get; private set; }

        public Role Role { get; private set; }

        public IList<AccessGroup> AccessGroups { get; private set; }

        public bool HasPrivilege(string privilegeId)
        {
            return Role != null && Role.Grants(privilegeId);
        }
    }

    /// <summary>
    /// Checks a user's name and password against the user database; a wrong pair is refused.
    /// </summary>
    public class LogonUserToken
    {
        public LogonUserToken(string userName, string password)
        {
            User = LogonData.Authenticate(userName, password);
        }

        public UserData User { get; private set; }
    }

    public static class LogonData
    {
        private static readonly object s_Sync = new object();
        private static List<Role> s_Roles;
        private static List<UserData> s_Users;
        private static List<OrgUnit> s_OrgUnits;
        private static List<AccessGroup> s_AccessGroups;
        private static bool s_UserMode;
        private static LogonUserData s_LoggedOn;

        [ThreadStatic]
        private static LogonUserData s_ThreadLocal;

        public static string ApplicationVersion { get; set; }

        public static UserManagementApplicationType ApplicationType { get; set; }

        public static bool IsUserModeEnabled
        {
            get { Load(); return s_UserMode; }
        }

        public static bool IsLoggedOn
        {
            get { return Current != null; }
        }

        public static string LoggedOnUserName
        {
            get { var current = Current; return current == null ? null : current.User.Name; }
        }

        public static IEnumerable<Role> AllRoles
        {
            get { Load(); return s_Roles; }
        }

        public static IEnumerable<AccessGroup> AllAccessGroups
        {
            get { Load(); return s_AccessGroups; }
        }

        public static IEnumerable<OrgUnit> AllOrgUnits
        {
            get { Load(); return s_OrgUnits; }
        }

        public static IEnumerable<UserData> UserList
        {
            get { Load(); return s_Users; }
        }

        /// <summary>Logon data of this thread, set while an action runs for another user; null otherwise.</summary>
        public static LogonUserData ThreadLocalLogonUserData
        {
            get { return s_ThreadLocal; }
            set { s_ThreadLocal = value; }
        }

        public static Role FindRole(Guid id)
        {
            return AllRoles.FirstOrDefault(role => role.Id == id);
        }

        public static UserData FindFullUserData(string userName)
        {
            return UserList.FirstOrDefault(user => string.Equals(user.Name, userName, StringComparison.OrdinalIgnoreCase));
        }

        public static UserData GetFullUserData(Guid id)
        {
            var user = UserList.FirstOrDefault(u => u.Id == id);
            if (user == null)
            {
                throw new UserManagementException(string.Format("The user {0} does not exist.", id));
            }
            return user;
        }

        public static void DoLogon(string userName, string password, Role role, string applicationName, bool silent)
        {
            var user = Authenticate(userName, password);
            if (role != null && !user.IsRoleMember(role.Id))
            {
                throw new UserManagementException(string.Format("The user {0} is not a member of the role {1}.", user.Name, role.Name));
            }
            var logonData = new LogonUserData(user, AllRoles, AllAccessGroups, role);
            if (logonData.Role == null)
            {
                throw new UserManagementException(string.Format("The user {0} has no role to log on with.", user.Name));
            }
            if (logonData.AccessGroups.Count == 0)
            {
                throw new NotInAnyAccessGroupException(string.Format("The user {0} is not a member of any access group.", user.Name));
            }
            lock (s_Sync)
            {
                s_LoggedOn = logonData;
            }
        }

        /// <summary>Without user mode the operating-system user is the logged-on user; no role limits it.</summary>
        public static void DoOperatingSystemLogon()
        {
            var user = new UserData
            {
                Id = Guid.Empty, Name = Environment.UserName, FullName = Environment.UserName, IsInteractive = true,
                Roles = new List<Guid>(), OrgUnits = new List<Guid>()
            };
            lock (s_Sync)
            {
                s_LoggedOn = new LogonUserData(user, Enumerable.Empty<Role>(), Enumerable.Empty<AccessGroup>(), null);
            }
        }

        public static void DoLogoff(string additionalInformation)
        {
            lock (s_Sync)
            {
                if (s_LoggedOn == null)
                {
                    throw new NotLoggedOnException("No user is logged on.");
                }
                s_LoggedOn = null;
            }
        }

        public static bool HasPrivilege(string privilegeId)
        {
            if (!IsUserModeEnabled)
            {
                return IsLoggedOn;
            }
            var current = Current;
            return current != null && current.HasPrivilege(privilegeId);
        }

        /// <summary>The privilege counts for an org unit that is common or that the user works for.</summary>
        public static bool HasPrivilegeForOrgUnit(string privilegeId, Guid orgUnitId)
        {
            if (!HasPrivilege(privilegeId))
            {
                return false;
            }
            if (!IsUserModeEnabled)
            {
                return true;
            }
            var orgUnit = AllOrgUnits.FirstOrDefault(unit => unit.Id == orgUnitId);
            return orgUnit != null && (orgUnit.IsCommonOrgUnit || Current.User.OrgUnits.Contains(orgUnitId));
        }

        public static void CheckPrivilege(string privilegeId)
        {
            CheckLoggedOn();
            if (!HasPrivilege(privilegeId))
            {
                throw new MissingPrivilegeException(string.Format("The user {0} lacks the privilege {1}.", LoggedOnUserName, privilegeId));
            }
        }

        public static void CheckPrivilegeForOrgUnit(string privilegeId, Guid orgUnitId)
        {
            CheckLoggedOn();
            if (!HasPrivilegeForOrgUnit(privilegeId, orgUnitId))
            {
                throw new MissingPrivilegeException(string.Format("The user {0} lacks the privilege {1} for the org unit {2}.", LoggedOnUserName, privilegeId, orgUnitId));
            }
        }

        internal static UserData Authenticate(string userName, string password)
        {
            var user = FindFullUserData(userName);
            if (user == null || user.Password != (password ?? string.Empty))
            {
                throw new UserManagementException("The user name or the password is wrong.");
            }
            if (user.IsRetired)
            {
                throw new UserManagementException(string.Format("The user {0} is retired.", user.Name));
            }
            return user;
        }

        private static LogonUserData Current
        {
            get { return s_ThreadLocal ?? s_LoggedOn; }
        }

        private static void CheckLoggedOn()
        {
            if (!IsLoggedOn)
            {
                throw new NotLoggedOnException("No user is logged on.");
            }
        }

        private static void Load()
        {
            lock (s_Sync)
            {
                if (s_Users != null)
                {
                    return;
                }
                var file = Path.Combine(Path.GetDirectoryName(typeof(LogonData).Assembly.Location), "UserManagement.xml");
                var root = XDocument.Load(file).Root;
                s_UserMode = (bool?)root.Attribute("userMode") ?? true;
                s_Roles = root.Elements("role").Select(e => new Role
                {
                    Id = (Guid)e.Attribute("id"), Name = (string)e.Attribute("name"),
                    Privileges = new HashSet<string>(Split((string)e.Attribute("privileges"), ' '))
                }).ToList();
                s_OrgUnits = root.Elements("orgUnit").Select(e => new OrgUnit
                {
                    Id = (Guid)e.Attribute("id"), Name = (string)e.Attribute("name"),
                    Description = (string)e.Attribute("description"), IsCommonOrgUnit = (bool?)e.Attribute("common") ?? false
                }).ToList();
                s_AccessGroups = root.Elements("accessGroup").Select(e => new AccessGroup
                {
                    Id = (Guid)e.Attribute("id"), Name = (string)e.Attribute("name"),
                    Members = new HashSet<string>(Split((string)e.Attribute("members"), ' '), StringComparer.OrdinalIgnoreCase)
                }).ToList();
                s_Users = root.Elements("user").Select(e => new UserData
                {
                    Id = (Guid)e.Attribute("id"), Name = (string)e.Attribute("name"),
                    FullName = (string)e.Attribute("fullName"), JobTitle = (string)e.Attribute("jobTitle"),
                    Password = (string)e.Attribute("password") ?? string.Empty,
                    IsRetired = (bool?)e.Attribute("retired") ?? false, IsInteractive = (bool?)e.Attribute("interactive") ?? true,
                    Roles = Split((string)e.Attribute("roles"), ' ').Select(name => s_Roles.Single(r => r.Name == name).Id).ToList(),
                    DefaultRole = s_Roles.Where(r => r.Name == (string)e.Attribute("defaultRole")).Select(r => (Guid?)r.Id).FirstOrDefault(),
                    OrgUnits = Split((string)e.Attribute("orgUnits"), ';').Select(name => s_OrgUnits.Single(o => o.Name == name).Id).ToList()
                }).ToList();
            }
        }

        private static IEnumerable<string> Split(string list, char separator)
        {
            return (list ?? string.Empty).Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim());
        }
    }
}
