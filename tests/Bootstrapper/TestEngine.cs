using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Brimerel.Bootstrapper;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Brimerel.Tests.Bootstrapper
{
    /// <summary>
    /// Test helper: holds the engine's variables and log, so the bootstrapper's models can run
    /// without the Burn engine. Start() fills the application's shared parts as Run() does.
    /// </summary>
    internal sealed class TestEngine : IBootstrapperEngine
    {
        private const int E_NOTFOUND = unchecked((int)0x80070490);
        private const int E_MOREDATA = unchecked((int)0x800700EA);

        internal readonly Dictionary<string, object> Variables = new Dictionary<string, object>(StringComparer.Ordinal);
        internal readonly List<string> Log = new List<string>();

        internal static TestEngine Start()
        {
            var engine = new TestEngine();
            var application = new ChromeleonBootstrapperApplication();
            var flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            typeof(BootstrapperApplication).GetProperty("Engine", flags).SetValue(application, Activator.CreateInstance(typeof(Engine), flags, null, new object[] { engine }, null));
            object command = new Command();
            typeof(Command).GetField("action", flags).SetValue(command, LaunchAction.Install);
            typeof(Command).GetField("display", flags).SetValue(command, Display.None);
            typeof(BootstrapperApplication).GetProperty("Command", flags).SetValue(application, command);

            ChromeleonBa.Bootstrapper = application;
            ChromeleonBa.Logger = new Brimerel.Bootstrapper.Models.BurnLogger();
            ChromeleonBa.Burn = new Brimerel.Bootstrapper.Models.BurnModel();
            ChromeleonBa.Burn.Initialize();
            return engine;
        }

        public void GetPackageCount(out int pcPackages) { throw new NotSupportedException(); }

        public int GetVariableNumeric(string wzVariable, out long pllValue)
        {
            object value;
            pllValue = Variables.TryGetValue(wzVariable, out value) && value is long ? (long)value : 0;
            return value is long ? 0 : E_NOTFOUND;
        }

        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue)
        {
            object value;
            if (!Variables.TryGetValue(wzVariable, out value))
                return E_NOTFOUND;
            var text = value.ToString();
            if (wzValue == IntPtr.Zero || pcchValue < text.Length + 1)
            {
                pcchValue = text.Length + 1;
                return E_MOREDATA;
            }
            Marshal.Copy((text + "\0").ToCharArray(), 0, wzValue, text.Length + 1);
            return 0;
        }

        public int GetVariableVersion(string wzVariable, out long pqwValue)
        {
            object value;
            var version = Variables.TryGetValue(wzVariable, out value) ? value as Version : null;
            pqwValue = version == null ? 0 : ((long)version.Major << 48) | ((long)version.Minor << 32) | ((long)version.Build << 16) | (long)version.Revision;
            return version == null ? E_NOTFOUND : 0;
        }

        public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut)
        {
            var text = wzIn;
            foreach (var variable in Variables)
                text = text.Replace("[" + variable.Key + "]", variable.Value.ToString());
            if (pcchOut < text.Length + 1)
            {
                pcchOut = text.Length + 1;
                return E_MOREDATA;
            }
            wzOut.Append(text);
            return 0;
        }

        public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut) { throw new NotSupportedException(); }

        public void EvaluateCondition(string wzCondition, out bool pf) { throw new NotSupportedException(); }

        void IBootstrapperEngine.Log(LogLevel level, string wzMessage) { Log.Add(wzMessage); }

        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) { pnResult = 0; }

        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) { pnResult = 0; }

        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) { }

        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath) { }

        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword) { }

        public void SetVariableNumeric(string wzVariable, long llValue) { Variables[wzVariable] = llValue; }

        public void SetVariableString(string wzVariable, IntPtr wzValue) { Variables[wzVariable] = Marshal.PtrToStringUni(wzValue); }

        public void SetVariableVersion(string wzVariable, long qwValue)
        {
            Variables[wzVariable] = new Version((int)(qwValue >> 48 & 0xFFFF), (int)(qwValue >> 32 & 0xFFFF), (int)(qwValue >> 16 & 0xFFFF), (int)(qwValue & 0xFFFF));
        }

        public void CloseSplashScreen() { }

        public void Detect(IntPtr hwndParent) { }

        public void Plan(LaunchAction action) { }

        public int Elevate(IntPtr hwndParent) { return 0; }

        public void Apply(IntPtr hwndParent) { }

        public void Quit(int dwExitCode) { }

        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) { }
    }
}
