/*
 * Exposes a Dionex user-management identity through the SDK's IIdentity interface, reading Id and
 * Name straight from the wrapped adaptee.
 */
using System;
using Dionex.Chromeleon.Common.UserManagement.Data;
using Brimerel.Chromeleon.Sdk.Common;

namespace Brimerel.Chromeleon.Sdk.UserManagement
{
    internal class Identitiy : AdapterItem<IIdentity>, Interfaces.UserManagement.IIdentity
    {
        public Identitiy(IIdentity adaptee)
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
