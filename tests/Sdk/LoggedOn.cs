using System;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Xunit;

namespace Brimerel.Tests.Sdk
{
    /// <summary>
    /// Runs a job in a new scope over the data stand-in's starting content, logged on as "admin" (Administrator) or
    /// "analyst" (Analyst), and logs off again.
    /// </summary>
    internal static class LoggedOn
    {
        internal static T Run<T>(string user, Func<IItemFactory, T> job)
        {
            Dionex.Chromeleon.Data.DataSourceManager.Reset();
            using (new CmSdkScope())
            {
                var logon = CmSdk.Logon;
                logon.DoSilentLogon(user, user, logon.AvailableRoles.Single(r => r.Name == (user == "admin" ? "Administrator" : "Analyst")));
                try
                {
                    return job(CmSdk.GetItemFactory());
                }
                finally
                {
                    logon.DoLogoff();
                }
            }
        }

        internal static void Run(string user, Action<IItemFactory> job)
        {
            Run(user, factory => { job(factory); return true; });
        }

        internal static T Get<T>(IItemFactory factory, string url) where T : IDataItem
        {
            T item;
            Assert.True(factory.TryGetItem(new Uri(url), out item), url);
            return item;
        }
    }
}
