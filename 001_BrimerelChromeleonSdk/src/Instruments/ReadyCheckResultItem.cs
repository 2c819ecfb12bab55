/*
 * Exposes one ready check result from the Chromeleon server as the SDK's IReadyCheckResultItem.
 * Every property is read from the wrapped item on each access. Only the audit level is converted,
 * through the GetSdkWrapper extension, and the rest are passed through unchanged.
 */
namespace Brimerel.Chromeleon.Sdk.Instruments
{
    using System;
    using Brimerel.Chromeleon.Sdk.Common;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Common;
    using Brimerel.Chromeleon.Sdk.Utilities;

    internal class ReadyCheckResultItem : AdapterItem<Dionex.Chromeleon.Instruments.Server.ReadyCheckResultItem>, IReadyCheckResultItem
    {
        public ReadyCheckResultItem( Dionex.Chromeleon.Instruments.Server.ReadyCheckResultItem adaptee )
        : base( adaptee )
        {
        }

        public String DeviceName
        {
            get
            {
                return Adaptee.DeviceName;
            }
        }

        public AuditLevel Level
        {
            get
            {
                // The conversion runs on every read and its result is not stored.
                return Adaptee.Level.GetSdkWrapper();
            }
        }

        public String Message
        {
            get
            {
                return Adaptee.Message;
            }
        }

        public String SourcePositionId
        {
            get
            {
                return Adaptee.SourcePositionId;
            }
        }

        public Uri SourceUrl
        {
            get
            {
                return Adaptee.SourceUrl;
            }
        }
    }
}
