/*
 * Exposes a Dionex user record through the SDK's IUserData interface. The scalar properties read
 * straight from the wrapped adaptee. Roles and the default logon role are looked up in LogonData's
 * role list on each read, and each result is wrapped in new Role adapters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dionex.Chromeleon.Common.UserManagement.Logon;
using Dionex.Chromeleon.Common.UserManagement.Data;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;

namespace Brimerel.Chromeleon.Sdk.UserManagement
{
    internal class UserData : AdapterItem<Dionex.Chromeleon.Common.UserManagement.Data.UserData>, IUserData
    {
        public UserData(Dionex.Chromeleon.Common.UserManagement.Data.UserData adaptee)
            : base(adaptee)
        {
        }

        public string FullName
        {
            get
            {
                return Adaptee.FullName;
            }
        }

        public string JobTitle
        {
            get
            {
                return Adaptee.JobTitle;
            }
        }

        public bool IsRetired
        {
            get
            {
                return Adaptee.IsRetired;
            }
        }

        public bool IsInteractive
        {
            get
            {
                return Adaptee.IsInteractive;
            }
        }

        public Guid Id
        {
            get
            {
                return Adaptee.Id;
            }
        }
        public string Name
        {
            get
            {
                return Adaptee.Name;
            }
        }

        public IEnumerable<Interfaces.UserManagement.IRole> Roles
        {
            get
            {
                // A new list is built on every read. It keeps the roles from LogonData.AllRoles
                // the adaptee is a member of, in AllRoles order.
                return LogonData.AllRoles.Where(role => Adaptee.IsRoleMember(role.Id)).Select(role => (Interfaces.UserManagement.IRole)new Role(role)).ToList();
            }
        }

        public Interfaces.UserManagement.IRole DefaultLogonRole
        {
            get
            {
                // Returns null both when the user has no default role and when that role's Id is
                // not found in LogonData.
                var role = Adaptee.DefaultRole.HasValue ? LogonData.FindRole(Adaptee.DefaultRole.Value) : null;
                return role == null ? null : new Role(role);
            }
        }
    }
}
