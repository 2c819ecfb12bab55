/*
 * Activates a side-by-side COM activation context for the export interop components for as long as
 * a scope object lives, and deactivates it on Dispose. The context is looked up once and shared by
 * all instances through static fields. A context is built from a manifest in the Chromeleon bin
 * folder only when the application's own manifest lacks one of five interop type libraries.
 * Otherwise no context exists and the scope does nothing. A failure while building the context is
 * remembered, so later scopes fail at once.
 */
using System;
using System.IO;
using Dionex.Common.Utilities;
using log4net;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Properties;

namespace Brimerel.Chromeleon.Sdk.Utilities
{
    internal sealed class ExportingSideBySideActivationContextScope : IDisposable
    {
        private const string DynamicActivationContextManifestName = "ExportingSideBySideActivationContext.manifest";

        private static ComActivationContext s_ActivationContext;
        /// <summary>
        /// Set once the lookup has run, even when it produced no context, so a null
        /// s_ActivationContext then means "not needed" rather than "not yet built".
        /// </summary>
        private static bool s_IsActivationContextInitialized;
        /// <summary>
        /// Latches after any failure in GetActivationContext, so later constructors throw
        /// InvalidOperationException without retrying.
        /// </summary>
        private static bool s_IsError;

        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(ExportingSideBySideActivationContextScope));

        /// <summary>
        /// Null when no context was needed. Dispose checks it to skip deactivation, and clears it
        /// so that a second Dispose does nothing.
        /// </summary>
        private ComActivationContext.Activation m_Activation;

        public ExportingSideBySideActivationContextScope()
        {
            ComActivationContext context = GetActivationContext();
            if (context != null)
            {
                m_Activation = context.Activate();

                s_Logger.Info("Activated exporting SxS context");
            }
        }

        private static ComActivationContext GetActivationContext()
        {
            if (s_IsError)
            {
                throw new InvalidOperationException();
            }
            try
            {
                if (!s_IsActivationContextInitialized)
                {
                    // When the application manifest already covers the libraries,
                    // s_ActivationContext stays null and every scope activates nothing.
                    if (!IsExportingReferencedInApplicationManifest())
                    {
                        string manifestPath = GetDynamicActivationContextManifestPath();
                        s_ActivationContext = new ComActivationContext(manifestPath);
                    }

                    s_IsActivationContextInitialized = true;
                }
                return s_ActivationContext;
            }
            catch
            {
                s_IsError = true;
                throw;
            }
        }

        private static bool IsExportingReferencedInApplicationManifest()
        {
            var exportingDxInterop = new Guid("{B96F4D00-7A8E-4B55-AE22-1DAD515991D3}");
            var buildingInterop = new Guid("{F65C5FB7-0AF3-4BF9-94A7-9F49F44DA881}");
            var dataInterop = new Guid("{A46FB9D6-AD61-4886-9A24-A848BB35261B}");
            var drawingInterop = new Guid("{8F1450A5-F7AD-4117-B7AE-8739D41CFFD5}");
            var excelInterop = new Guid("{C017E811-6671-11D6-8ADC-00104B7530E1}");

            // All five must be referenced. A single missing one returns false, which makes the
            // caller load the separate manifest.
            if (ComActivationContext.IsReferencedInApplicationManifest(exportingDxInterop) &&
                ComActivationContext.IsReferencedInApplicationManifest(buildingInterop) &&
                ComActivationContext.IsReferencedInApplicationManifest(dataInterop) &&
                ComActivationContext.IsReferencedInApplicationManifest(drawingInterop) &&
                ComActivationContext.IsReferencedInApplicationManifest(excelInterop))
            {
                return true;
            }

            return false;
        }

        private static string GetDynamicActivationContextManifestPath()
        {
            string binPath = CmSdkScope.GetChromeleonBinPath();
            // An empty bin path fails here. Because this runs inside GetActivationContext, the
            // failure also sets s_IsError.
            if (string.IsNullOrEmpty(binPath))
            {
                throw new InvalidOperationException(Resources.InvalidBinPath);
            }

            return Path.Combine(binPath, DynamicActivationContextManifestName);
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (m_Activation != null)
            {
                // The cached context is fetched again. It is non-null here because m_Activation is
                // only set when the constructor received a context.
                ComActivationContext context = GetActivationContext();
                context.Deactivate(m_Activation);
                m_Activation = null;
                s_Logger.Info("Deactivated exporting SxS context");
            }
        }

        #endregion
    }
}
