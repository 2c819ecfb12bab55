/*
 * Wraps a user management org unit as the SDK's IOrgUnit. Id, name, description and the common
 * flag are read from the adaptee on every access, without being copied.
 */
using System;
using Brimerel.Chromeleon.Sdk.Common;

namespace Brimerel.Chromeleon.Sdk.UserManagement
{
    /// <summary>
    /// Read-only adapter over the user management org unit.
    /// </summary>
    internal class OrgUnit : AdapterItem<Dionex.Chromeleon.Common.UserManagement.Data.OrgUnit>, Interfaces.UserManagement.IOrgUnit
    {
        /// <summary>
        /// Logon.AvailableOrgUnits creates one of these for each org unit in LogonData.
        /// </summary>
        public OrgUnit(Dionex.Chromeleon.Common.UserManagement.Data.OrgUnit adaptee)
            : base(adaptee)
        {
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

        public string Description
        {
            get
            {
                return Adaptee.Description;
            }
        }

        public bool IsCommonOrgUnit
        {
            get
            {
                return Adaptee.IsCommonOrgUnit;
            }
        }
    }
}
