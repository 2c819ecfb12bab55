/*
 * Exposes a Dionex user-management role through the SDK's IRole interface, passing Id and Name
 * through from the wrapped adaptee.
 */
using System;
using Dionex.Chromeleon.Common.UserManagement.Data;
using Brimerel.Chromeleon.Sdk.Common;

namespace Brimerel.Chromeleon.Sdk.UserManagement
{
    internal class Role : AdapterItem<IRole>, Interfaces.UserManagement.IRole
    {
        public Role(IRole adaptee)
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
    }
}
