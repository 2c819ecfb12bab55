/*
 * Wraps a Chromeleon electronic report. It can be printed or exported to PDF, with a privilege
 * check before each. A report definition is made from the wrapped report on first use and reused
 * by both operations until ResetAdapters clears it. Renaming is refused while the report sits
 * inside a sequence.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;

using Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Dionex.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;

using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Properties;

namespace Brimerel.Chromeleon.Sdk.Data
{
    internal class ElectronicReport : DataItem<Dionex.Chromeleon.Data.IElectronicReport>, IElectronicReport
    {
        /// <summary>
        /// Built lazily by ElectronicReportDefinition; null means it has not been built since the
        /// last reset.
        /// </summary>
        private IElectronicReportDefinition m_CmElectronicReportDefinition = null;

        public ElectronicReport(Dionex.Chromeleon.Data.ElectronicReport adaptee)
        {
            Initialize(adaptee);
        }

        private IElectronicReportDefinition ElectronicReportDefinition 
        {
            get
            {
                if (m_CmElectronicReportDefinition == null)
                {
                    // The definition is created from the wrapped report once and cached in the
                    // field.
                    m_CmElectronicReportDefinition = Dionex.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition.Utilities.CreateElectronicReportDefinition(Adaptee);
                }
                
                return m_CmElectronicReportDefinition;
            }
        }

        /// <summary>
        /// Clearing the cached definition forces the next print or export to build it again from
        /// the wrapped report.
        /// </summary>
        protected override void ResetAdapters()
        {
            base.ResetAdapters();
            m_CmElectronicReportDefinition = null;
        }

        /// <summary>
        /// Adds one report-specific id for create, copy, move or delete to the base ids; other
        /// operations keep only the base ids.
        /// </summary>
        protected override IEnumerable<string> OnGetPrivilegeIds(PrivilegedOperation operation)
        {
            var privileges = new List<string>(base.OnGetPrivilegeIds(operation));

            switch (operation)
            {
                case PrivilegedOperation.Create:
                    privileges.Add("CreateElectronicReport");
                    break;
                case PrivilegedOperation.Copy:
                    privileges.Add("CopyElectronicReport");
                    break;
                case PrivilegedOperation.Move:
                    privileges.Add("MoveElectronicReport");
                    break;
                case PrivilegedOperation.Delete:
                    privileges.Add("DeleteElectronicReport");
                    break;
            }

            return privileges;
        }

        /// <summary>
        /// A change to Name throws when the parent is a sequence. Changes to other properties, and
        /// renames under any other parent, go on to the base handler.
        /// </summary>
        protected override void NotifyPropertyChanging(string info)
        {
            if (this.CheckPropertyName(info, () => Name))
            {
                var parentSequence = Parent as ISequence;
                if (parentSequence != null)
                {
                    throw new SdkException(Resources.ElectronicReportRenameFailedInsideSequence);
                }
            }

            base.NotifyPropertyChanging(info);
        }

        public void Print(PrinterSettings printerSettings)
        {
            CheckPrivilege("PrintElectronicReport");

            var printEngine = new BatchPrintEngine();
            printEngine.Print(ElectronicReportDefinition, printerSettings);
        }

        public void ExportToPdf(string fileName)
        {
            CheckPrivilege("ExportElectronicReport");

            // An existing file at the target path is deleted first, so the export writes to an
            // empty path.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            var exportEngine = new BatchExportEngine();
            exportEngine.Export(ElectronicReportDefinition, fileName);
        }

        internal void Rename(string newName)
        {
            Name = newName;
        }
    }
}
