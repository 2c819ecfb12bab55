using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Dionex.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Dionex.Common.Controls;
using Dionex.Common.Controls.SpreadsheetControl;
using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;
using Brimerel.Chromeleon.Sdk.Utilities;
using IReportDefinition=Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;
using BatchReportingUtilities=Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting.Utilities;
using IElectronicReport=Brimerel.Chromeleon.Sdk.Interfaces.Data.IElectronicReport;
using IInjection=Brimerel.Chromeleon.Sdk.Interfaces.Data.IInjection;
using ISequence=Brimerel.Chromeleon.Sdk.Interfaces.Data.ISequence;

namespace Brimerel.Chromeleon.Sdk.Data
{
  /// <summary>
  /// Implementation of IReportTemplate 
  /// </summary>
  internal class ReportTemplate : DataItem<Dionex.Chromeleon.Data.IReportDefinition>, IReportTemplate
  {
    private FormulaOneSpreadsheet m_FormulaOneSpreadSheet;
    private FormulaOneSpreadsheet m_BatchReportingFormulaOneSpreadsheet;
    private ISheetCollection m_SheetsAdapter;
    private IReportDefinition m_InternalReportDefinition;
    private bool m_Disposed;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="adaptee">The adaptee to wrap.</param>
    public ReportTemplate(Dionex.Chromeleon.Data.IReportDefinition adaptee)
    {
      Initialize(adaptee);
    }

    /// <summary>
    /// Gets the InternalReportDefinition.
    /// </summary>
    /// <remarks>
    /// The CreateInternalReportDefinition performs a lot, to improve performance 
    /// of the Sdk the creation is delayed until the InternalReportDefinition is 
    /// actually accessed.
    /// </remarks>
    private IReportDefinition InternalReportDefinition
    {
      get
      {
        if (m_InternalReportDefinition == null)
        {
          m_InternalReportDefinition = CreateInternalReportDefinition(Adaptee);
        }

        return m_InternalReportDefinition;
      }
    }

    /// <summary>
    /// Gets the privileges corresponding to the privileged operation.
    /// </summary>
    /// <param name="operation">The operation to convert.</param>
    /// <returns>A list with the privilege IDs.</returns>
    protected override IEnumerable<string> OnGetPrivilegeIds(PrivilegedOperation operation)
    {
      // The base privileges are kept and one template-specific privilege is appended. Operations
      // not listed here add nothing extra.
      List<string> privilegeIds = new List<string>(base.OnGetPrivilegeIds(operation));

      switch (operation)
      {
        case PrivilegedOperation.Create:
          privilegeIds.Add("CreateReportTemplate");
          break;
        case PrivilegedOperation.Copy:
          privilegeIds.Add("CopyReportTemplate");
          break;
        case PrivilegedOperation.Move:
          privilegeIds.Add("MoveReportTemplate");
          break;
        case PrivilegedOperation.Delete:
          privilegeIds.Add("DeleteReportTemplate");
          break;
        case PrivilegedOperation.Rename:
          privilegeIds.Add("RenameReportTemplate");
          break;
        case PrivilegedOperation.Modify:
          privilegeIds.Add("ModifyReportTemplate");
          break;
      }

      return privilegeIds;
    }

    /// <summary>
    /// Reset the adapters.
    /// </summary>
    protected override void ResetAdapters()
    {
      base.ResetAdapters();

      // Resetting drops the cached definition and the sheet adapter built on it. The next access
      // to Sheets or InternalReportDefinition rebuilds them from the current adaptee.
      DisposeInternalReportDefinition();
      m_SheetsAdapter = null;
    }

    /// <summary>
    /// Releases the unmanaged resources used by the Chromeleon.Sdk.Data.ReportTemplate 
    /// and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing"><b>true</b> to release both managed and unmanaged 
    /// resources; <b>false</b> to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
      // The guard keeps repeated Dispose calls from releasing the definition twice. The base class
      // is still called every time.
      if (!m_Disposed)
      {
        if (disposing)
        {
          DisposeInternalReportDefinition();
        }

        m_Disposed = true;
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Occurs when the underlying adaptee is about to be committed.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event arguments.</param>
    protected override void OnAdapteeCommitting(object sender, DataItemCommittingEventArgs e)
    {
      base.OnAdapteeCommitting(sender, e);

      // Write any modification into the cache as ReportDefinition.CommitToCache will
      // overwrite any modification with the data in the cache.
      if (IsModified)
      {
        InternalReportDefinition.SaveToCache();
      }
    }

    /// <summary>
    /// Gets the ISheetCollection that is part of the report template.
    /// </summary>
    public ISheetCollection Sheets
    {
      get 
      {
        if (m_SheetsAdapter == null)
        {
          // The adapter wraps the definition's sheet collection and is cached until ResetAdapters
          // clears it.
          m_SheetsAdapter = new SheetCollection(InternalReportDefinition.SheetCollection, this);
        }

        return m_SheetsAdapter; 
      }
    }
    
    /// <summary>
    /// Gets a value indicating whether the report template is modified.
    /// </summary>
    public bool IsModified
    {
      get
      {
        // Check for internalReportDefinition != null to avoid the creation of
        // the internalReportDefinition.
        return (m_InternalReportDefinition != null) ? m_InternalReportDefinition.IsModified : false;
      }
    }

    /// <summary>
    /// Renders the report based on a channel and injection.
    /// </summary>
    /// <param name="injection">The injection used to render the report.</param>
    /// <param name="channel">The channel used to render the report.</param>
    public void Render(IInjection injection, string channel)
    {
      DataPresentationContextHelper helper = new DataPresentationContextHelper(InternalReportDefinition.Environment.Context);

      Dionex.Chromeleon.Data.IInjection injectionAdaptee = GetItemAdaptee(injection);
      // The sample list comes from the template's parent: all injections of a sequence, or the
      // executed results of an injection query. With any other parent only the current sample and
      // channel are set.
      if (Parent is ISequence)
      {
        helper.CurrentSequence = (Parent as ISequence).GetAdaptee();
        helper.CurrentSampleList = (IList<Dionex.Chromeleon.Data.IInjection>)(Parent as ISequence).GetAdaptee().Injections;
      }
      else if (Parent is IInjectionQuery)
      {
        helper.CurrentInjectionQuery = (Parent as IInjectionQuery).GetAdaptee();

        IList<Dionex.Chromeleon.Data.IInjection> injections = new List<Dionex.Chromeleon.Data.IInjection>();
        foreach (IInjection injectionItr in (Parent as IInjectionQuery).Execute())
        {
          injections.Add(injectionItr.GetAdaptee());
        }

        helper.CurrentSampleList = injections;
      }
      
      helper.CurrentSample = injectionAdaptee;
      helper.CurrentChannelName = channel;

      // FormulaOne calls are wrapped in its side-by-side activation context. This covers the
      // spreadsheets created in CreateInternalReportDefinition as well.
      using (new FormulaOneSideBySideActivationContextScope())
      {
        // Exact combined with ForceRefresh makes the engine re-render rather than reuse a cached
        // result.
        InternalReportDefinition.Render(Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.RenderOptions.Exact | Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.RenderOptions.ForceRefresh);
      }
    }

    /// <summary>
    /// Prints the report of multiple injections based on a channel using printersettings from application settings.
    /// </summary>
    /// <param name="injections">The injections that are used to print the report.</param>
    /// <param name="channel">The channel used to print the report.</param>
    /// <returns>The ReportLog of the Print engine.</returns>
    /// <exception cref="System.ArgumentNullException">The injections or channel parameter is null.</exception>
    /// <exception cref="MissingPrivilegeException">Thrown when the current user doesn't have the corresponding privilege.</exception> 
    public IPrintReportResult Print(IEnumerable<IInjection> injections, string channel)
    {
      return Print(injections, channel, InternalReportDefinition.PrintSettings.ReadPrinterSettings(), null);
    }

    
    /// <summary>
    /// Prints the report of multiple injections based on a channel using custom printersettings.
    /// </summary>
    /// <param name="injections">The injections that are used to print the report.</param>
    /// <param name="channel">The channel used to print the report.</param>
    /// <param name="printerSettings">The printer settings used to print the report.</param>
    /// <param name="sheetsToReportDelegate">The delegate that is queried for a given injection if a sheet is to be printed.</param>
    /// <returns>The ReportLog of the Print engine.</returns>
    /// <exception cref="System.ArgumentNullException">The injections or channel parameter is null.</exception>
    /// <exception cref="MissingPrivilegeException">Thrown when the current user doesn't have the corresponding privilege.</exception> 
    public IPrintReportResult Print(IEnumerable<IInjection> injections, string channel, PrinterSettings printerSettings, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToReportDelegate)
    {
      if (injections == null)
      {
        throw new ArgumentNullException("injections");
      }

      if (String.IsNullOrEmpty(channel))
      {
        throw new ArgumentNullException("channel");
      }

      // GeneralPrint is checked first. The unsaved-data check then fails if the template or any
      // injection's parent sequence has unsaved changes and the user lacks PrintExportUnsavedData.
      CheckPrivilege("GeneralPrint");
      CheckPrintExportUnsavedDataPrivilege(injections);

      // The template's print settings are cloned, so caller-supplied printer settings apply to
      // this run only.
      IPrintSettings printSettings = InternalReportDefinition.PrintSettings.Clone() as IPrintSettings;
      if (printerSettings != null)
      {
        // Overwrite or settings inside printSettings with the settings from the printerSettings.
        printSettings.WritePrinterSettings(printerSettings);
      }

      SheetsToReportDelegateAdapter sheetsToReportAdapter = null;
      if (sheetsToReportDelegate != null)
      {
        sheetsToReportAdapter = new SheetsToReportDelegateAdapter(this, sheetsToReportDelegate);
      }

      // Printing, exporting and freezing render a disposable clone on the separate batch workbook.
      // The template's own definition and its interactive workbook stay untouched, and the clone
      // is disposed after each run. InternalReportDefinition is read before this line, so the
      // batch spreadsheet field has already been created by the lazy getter.
      using (IReportDefinition workingClone = InternalReportDefinition.Clone() as IReportDefinition)
      {
        // Create a FormulaOneWorkbook and associate it with the workingClone.
        workingClone.Renderer = m_BatchReportingFormulaOneSpreadsheet.Workbook;

        BatchPrintEngine printEngine;
        if (sheetsToReportAdapter != null)
        {
          printEngine = new BatchPrintEngine(sheetsToReportAdapter.GetSheetsToReport);
        }
        else
        {
          printEngine = new BatchPrintEngine();
        }

        printEngine.Print(workingClone, new BatchReportInjectionCollection(ConvertToInternalInjections(injections)), channel,
          printSettings, Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings.BatchMode.Custom);

        return new PrintReportResult(printEngine.Log);
      }
    }

    /// <summary>
    /// Exports the report of multiple injections based on a channel.
    /// </summary>
    /// <param name="injections">The injections that are used to export the report.</param>
    /// <param name="channel">The channel used to export the report.</param>
    /// <returns>The ReportLog of the Export engine.</returns>
    /// <exception cref="System.ArgumentNullException">The injections or channel parameter is null.</exception>
    /// <exception cref="MissingPrivilegeException">Thrown when the current user doesn't have the corresponding privilege.</exception> 
    public IExportReportResult Export(IEnumerable<IInjection> injections, string channel)
    {
      // The whole export, including the argument checks, runs inside the exporting activation
      // context scope. The scope is disposed even when validation throws.
      using (new ExportingSideBySideActivationContextScope())
      {
        if (injections == null)
        {
          throw new ArgumentNullException("injections");
        }

        if (String.IsNullOrEmpty(channel))
        {
          throw new ArgumentNullException("channel");
        }

        IExportSettings exportSettings = InternalReportDefinition.ExportSettings.Clone() as IExportSettings;

        // Check privileges.
        if (exportSettings.ExportRawDataToText || exportSettings.ExportResultsToText)
        {
          CheckPrivilege("ExportText");
        }

        if (exportSettings.ExportResultsToPDF)
        {
          CheckPrivilege("ExportPDF");
        }

        if (exportSettings.ExportResultsToExcel)
        {
          CheckPrivilege("ExportXLS");
        }

        if (exportSettings.ExportResultsToGAML)
        {
          CheckPrivilege("ExportGAML");
        }

        if (exportSettings.ExportResultsToAnDI)
        {
          CheckPrivilege("ExportAnDI");
        }

        if (exportSettings.ExportDataToRaw)
        {
          CheckPrivilege("ExportRAW");
        }

        if (exportSettings.ExportResultsToCmbx)
        {
          CheckPrivilege("ExportChromeleonData");
        }

        if (exportSettings.CallExternalProgram)
        {
          CheckPrivilege("CallExternalProgram");
        }

        CheckPrintExportUnsavedDataPrivilege(injections);

        using (IReportDefinition workingClone = InternalReportDefinition.Clone() as IReportDefinition)
        {
          // Create a FormulaOneWorkbook and associate it with the workingClone.
          workingClone.Renderer = m_BatchReportingFormulaOneSpreadsheet.Workbook;

          BatchExportEngine exportEngine = new BatchExportEngine();
          exportEngine.Export(workingClone, new BatchReportInjectionCollection(ConvertToInternalInjections(injections)), channel, exportSettings, BatchMode.Custom);

          return new ExportReportResult(exportEngine.Log);
        }
      }
    }

    /// <summary>
    /// Exports the report of multiple injections based on a channel to an Excel file.
    /// </summary>
    /// <param name="injections">The injections that are used to export the report.</param>
    /// <param name="channel">The channel used to export the report.</param>
    /// <param name="fileName">The name of the Excel file.</param>
    /// <param name="sheetsToExportToExcelDelegate">The delegate that is queried for a given injection if a sheet is to be exported to Excel.</param>
    /// <returns>The ReportLog of the Export engine.</returns>
    /// <exception cref="System.ArgumentNullException">The injections or channel parameter is null.</exception>
    /// <exception cref="MissingPrivilegeException">Thrown when the current user doesn't have the corresponding privilege.</exception> 
    public IExportReportResult ExportToExcel(IEnumerable<IInjection> injections, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToExcelDelegate)
    {
      CheckPrivilege("ExportXLS");
      return Export(ExportFormat.Excel, injections, channel, fileName, sheetsToExportToExcelDelegate);
    }

    /// <summary>
    /// Exports the report of multiple injections based on a channel to a Pdf file.
    /// </summary>
    /// <param name="injections">The injections that are used to export the report.</param>
    /// <param name="channel">The channel used to export the report.</param>
    /// <param name="fileName">The name of the Pdf file.</param>
    /// <param name="sheetsToExportToPdfDelegate">The delegate that is queried for a given injection if a sheet is to be exported to Pdf.</param>
    /// <returns>The ReportLog of the Export engine.</returns>
    /// <exception cref="System.ArgumentNullException">The injections or channel parameter is null.</exception>
    /// <exception cref="MissingPrivilegeException">Thrown when the current user doesn't have the corresponding privilege.</exception>
    public IExportReportResult ExportToPdf(IEnumerable<IInjection> injections, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToPdfDelegate)
    {
      CheckPrivilege("ExportPDF");
      return Export(ExportFormat.Pdf, injections, channel, fileName, sheetsToExportToPdfDelegate);
    }

    /// <summary>
    /// Exports the report of multiple injections based on a channel to a Text file.
    /// </summary>
    /// <param name="injections">The injections that are used to export the report.</param>
    /// <param name="channel">The channel used to export the report.</param>
    /// <param name="fileName">The name of the Text file.</param>
    /// <param name="sheetsToExportToTextDelegate">The delegate that is queried for a given injection if a sheet is to be exported to Text.</param>
    /// <returns>The ReportLog of the Export engine.</returns>
    /// <exception cref="System.ArgumentNullException">The injections or channel parameter is null.</exception>
    /// <exception cref="MissingPrivilegeException">Thrown when the current user doesn't have the corresponding privilege.</exception>
    public IExportReportResult ExportToText(IEnumerable<IInjection> injections, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToTextDelegate)
    {
      CheckPrivilege("ExportText");
      return Export(ExportFormat.Text, injections, channel, fileName, sheetsToExportToTextDelegate);
    }

    /// <summary>
    /// Exports the report of multiple injections based on a channel to a GAML file.
    /// </summary>
    /// <param name="injections">The injections that are used to export the report.</param>
    /// <param name="channel">The channel used to export the report.</param>
    /// <param name="fileName">The name of the GAML file.</param>
    /// <param name="sheetsToExportToGamlDelegate">The delegate that is queried for a given injection if a sheet is to be exported to GAML.</param>
    /// <returns>The ReportLog of the Export engine.</returns>
    /// <exception cref="System.ArgumentNullException">The injections or channel parameter is null.</exception>
    /// <exception cref="MissingPrivilegeException">Thrown when the current user doesn't have the corresponding privilege.</exception>    
    public IExportReportResult ExportToGaml(IEnumerable<IInjection> injections, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToGamlDelegate)
    {
      CheckPrivilege("ExportGAML");
      // Gaml and Andi exports additionally run inside the exporting activation context, which the
      // other single-format exports do not enter.
      using (new ExportingSideBySideActivationContextScope())
      {
        return Export(ExportFormat.Gaml, injections, channel, fileName, sheetsToExportToGamlDelegate);
      }
    }

    /// <summary>
    /// Exports the report of multiple injections based on a channel to a ANDI file.
    /// </summary>
    /// <param name="injections">The injections that are used to export the report.</param>
    /// <param name="channel">The channel used to export the report.</param>
    /// <param name="fileName">The name of the ANDI file.</param>
    /// <param name="sheetsToExportToAndiDelegate">The delegate that is queried for a given injection if a sheet is to be exported to ANDI.</param>
    /// <returns>The ReportLog of the Export engine.</returns>
    /// <exception cref="System.ArgumentNullException">The injections or channel parameter is null.</exception>
    /// <exception cref="MissingPrivilegeException">Thrown when the current user doesn't have the corresponding privilege.</exception>    
    public IExportReportResult ExportToAndi(IEnumerable<IInjection> injections, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToAndiDelegate)
    {
      CheckPrivilege("ExportAnDI");
      using (new ExportingSideBySideActivationContextScope())
      {
        return Export(ExportFormat.Andi, injections, channel, fileName, sheetsToExportToAndiDelegate);
      }
    }

    /// <summary>
    /// Exports the report of multiple injections based on a channel to a Raw file.
    /// </summary>
    /// <param name="injections">The injections that are used to export the report.</param>
    /// <param name="channel">The channel used to export the report.</param>
    /// <param name="fileName">The name of the Raw file.</param>
    /// <param name="sheetsToExportToRawDelegate">The delegate that is queried for a given injection if a sheet is to be exported to Raw.</param>
    /// <returns>The ReportLog of the Export engine.</returns>
    /// <exception cref="System.ArgumentNullException">The injections or channel parameter is null.</exception>
    /// <exception cref="MissingPrivilegeException">Thrown when the current user doesn't have the corresponding privilege.</exception>    
    public IExportReportResult ExportToRaw(IEnumerable<IInjection> injections, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToRawDelegate)
    {
      CheckPrivilege("ExportRAW");
      return Export(ExportFormat.Raw, injections, channel, fileName, sheetsToExportToRawDelegate);
    }

    /// <summary>
    /// Exports the report of multiple injections based on a channel to a Cmbx file.
    /// </summary>
    /// <param name="injections">The injections that are used to export the report.</param>
    /// <param name="channel">The channel used to export the report.</param>
    /// <param name="fileName">The name of the Cmbx file.</param>
    /// <param name="sheetsToExportToCmbxDelegate">The delegate that is queried for a given injection if a sheet is to be exported to Cmbx.</param>
    /// <returns>The ReportLog of the Export engine.</returns>
    /// <exception cref="System.ArgumentNullException">The injections or channel parameter is null.</exception>
    /// <exception cref="MissingPrivilegeException">Thrown when the current user doesn't have the corresponding privilege.</exception>    
    public IExportReportResult ExportToCmbx(IEnumerable<IInjection> injections, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToCmbxDelegate)
    {
      CheckPrivilege("ExportChromeleonData");
      return Export(ExportFormat.Cmbx, injections, channel, fileName, sheetsToExportToCmbxDelegate);
    }

    private IExportReportResult Export(ExportFormat exportFormat, IEnumerable<IInjection> injections, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportDelegate)
    {
      // Unlike the multi-format Export, injections is not null-checked here. A null list fails
      // later, in the unsaved-data check or the parent lookup, instead of with
      // ArgumentNullException.
      if (String.IsNullOrEmpty(channel))
      {
        throw new ArgumentNullException("channel");
      }

      if (String.IsNullOrEmpty(fileName))
      {
        throw new ArgumentNullException("fileName");
      }

      CheckPrintExportUnsavedDataPrivilege(injections);

      // Create a copy of the report templates ExportSettings to not modified the report templates 
      // ExportSettings.
      IExportSettings exportSettings = InternalReportDefinition.ExportSettings.Clone() as IExportSettings;

      // Reset all export functionalities.
      exportSettings.ExportRawDataToText = false;
      exportSettings.ExportResultsToExcel = false;
      exportSettings.ExportResultsToPDF = false;
      exportSettings.ExportResultsToText = false;
      exportSettings.ExportResultsToAnDI = false;
      exportSettings.ExportResultsToGAML = false;
      exportSettings.ExportDataToRaw = false;
      exportSettings.ExportResultsToCmbx = false;
      exportSettings.CallExternalProgram = false;

      exportSettings.Location = String.Empty;
      exportSettings.DirectoryFormula = String.Empty;

      // Switch on the correct export functionality and initialize the file name.
      if (exportFormat == ExportFormat.Excel)
      {
        exportSettings.ExportResultsToExcel = true;
        exportSettings.ExcelResultParameters.FileNameFormula = fileName;
      }

      if (exportFormat == ExportFormat.Pdf)
      {
        exportSettings.ExportResultsToPDF = true;
        exportSettings.PDFResultParameters.FileNameFormula = fileName;
      }

      if (exportFormat == ExportFormat.Text)
      {
        exportSettings.ExportResultsToText = true;
        exportSettings.TextResultParameters.FileNameFormula = fileName;
      }

      if (exportFormat == ExportFormat.Gaml)
      {
        exportSettings.ExportResultsToGAML = true;
        exportSettings.GAMLExportParameters.FileNameFormula = fileName;
      }

      if (exportFormat == ExportFormat.Andi)
      {
        exportSettings.ExportResultsToAnDI = true;
        exportSettings.AnDIExportParameters.FileNameFormula = fileName;
      }
       
      if (exportFormat == ExportFormat.Raw)
      {
        exportSettings.ExportDataToRaw = true;
        exportSettings.RawFormatExportParameters.FileNameFormula = fileName;
      }

      if (exportFormat == ExportFormat.Cmbx)
      {
        exportSettings.ExportResultsToCmbx = true;
        exportSettings.CmbxExportParameters.FileNameFormula = fileName;
      }

      SheetsToReportDelegateAdapter sheetsToExportAdapter = null;
      if (sheetsToExportDelegate != null)
      {
        sheetsToExportAdapter = new SheetsToReportDelegateAdapter(this, sheetsToExportDelegate);
      }
      
      using (IReportDefinition workingClone = InternalReportDefinition.Clone() as IReportDefinition)
      {
        // Create a FormulaOneWorkbook and associate it with the workingClone.
        workingClone.Renderer = m_BatchReportingFormulaOneSpreadsheet.Workbook;

        BatchExportEngine exportEngine;
        if (sheetsToExportAdapter == null)
        {
          exportEngine = new BatchExportEngine();
        }
        else // There is a delegate specified that determines for a given injection which sheets to export with the given file format.
        {
          // The engine takes one sheet-selection callback per format, in the order Pdf, Excel,
          // Text, Gaml, Andi, Raw, Cmbx. The callback must sit in the slot for the requested
          // format or it is never queried. If a format is added to ExportFormat, a branch must be
          // added here, otherwise it reaches the ArgumentException.
          if (exportFormat == ExportFormat.Pdf)
          {
            exportEngine = new BatchExportEngine(sheetsToExportAdapter.GetSheetsToReport, null, null, null, null, null, null);
          }
          else if (exportFormat == ExportFormat.Excel)
          {
            exportEngine = new BatchExportEngine(null, sheetsToExportAdapter.GetSheetsToReport, null, null, null, null, null);
          }
          else if (exportFormat == ExportFormat.Text)
          {
            exportEngine = new BatchExportEngine(null, null, sheetsToExportAdapter.GetSheetsToReport, null, null, null, null);
          }
          else if (exportFormat == ExportFormat.Gaml)
          {
            exportEngine = new BatchExportEngine(null, null, null, sheetsToExportAdapter.GetSheetsToReport, null, null, null);
          }
          else if (exportFormat == ExportFormat.Andi)
          {
            exportEngine = new BatchExportEngine(null, null, null, null, sheetsToExportAdapter.GetSheetsToReport, null, null);
          }
          else if (exportFormat == ExportFormat.Raw)
          {
            exportEngine = new BatchExportEngine(null, null, null, null, null, sheetsToExportAdapter.GetSheetsToReport, null);
          }
          else if (exportFormat == ExportFormat.Cmbx)
          {
            exportEngine = new BatchExportEngine(null, null, null, null, null, null, sheetsToExportAdapter.GetSheetsToReport);
          }
          else
          {
            throw new ArgumentException(String.Format("Invalid file format '{0}'", exportFormat));
          }
        }

        // Check if one of the given injections does have a sequence-parent. If yes try to determine
        // if a BatchReportInjectionCollection can be used for more optimal device communication.
        BatchReportInjectionCollection batchReportInjections = null;
        // When every injection shares one sequence parent, the sequence-aware collection is built
        // for more efficient device communication; mixed parents, no parents or a non-sequence
        // parent fall back to the plain collection below. An empty injection list also takes the
        // fallback, because FirstOrDefault returns null.
        IInjection injection = injections.FirstOrDefault(inj => inj.Parent != null);
        if (injection != null)
        {
          ISequence seq = injection.Parent as ISequence;
          // The sequence parent is taken from the first injection that has any parent. Any
          // injection whose parent differs from it, including one with no parent, means the
          // sequence-aware collection is not used.
          if (seq != null && injections.All(inj => inj.Parent == seq)) // All injection belong to the same sequence.
          {
            batchReportInjections = new BatchReportInjectionCollection(seq.GetAdaptee(), ConvertToInternalInjections(injections));
          }
        }

        // No batchReportInjections created yet. Do it now.
        if (batchReportInjections == null)
        {
          batchReportInjections = new BatchReportInjectionCollection(ConvertToInternalInjections(injections));
        }

        exportEngine.Export(workingClone, batchReportInjections, channel, exportSettings, BatchMode.Custom);

        return new ExportReportResult(exportEngine.Log);
      }
    }

    internal IElectronicReport CreateElectronicReport(ISequence sequence, string channel, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToFreezeDelegate, out PrintLog printLog)
    {
      CheckPrivilege("CreateElectronicReport");

      Dionex.Chromeleon.Data.ISequence sequenceAdaptee = sequence.GetAdaptee();
      try
      {
        // The sequence stays locked for the whole freeze, so its injections cannot change while
        // the electronic report is built. The finally block releases the lock even when the
        // privilege-free steps below throw.
        sequenceAdaptee.LockRecursive();

        // Override the CreateElectronicReport with true as it needed by the underlying framework.
        IPrintSettings printSettings = InternalReportDefinition.PrintSettings.Clone() as IPrintSettings;
        // Work on a clone of the print settings so that forcing this flag does not change the
        // template's stored settings.
        printSettings.CreateElectronicReport = true;

        SheetsToReportDelegateAdapter sheetsToFreezeAdapter = null;
        if (sheetsToFreezeDelegate != null)
        {
          sheetsToFreezeAdapter = new SheetsToReportDelegateAdapter(this, sheetsToFreezeDelegate);
        }

        using (IReportDefinition workingClone = InternalReportDefinition.Clone() as IReportDefinition)
        {
          // Create a FormulaOneWorkbook and associate it with the workingClone.
          workingClone.Renderer = m_BatchReportingFormulaOneSpreadsheet.Workbook;

          BatchPrintEngine printEngine;
          if (sheetsToFreezeAdapter != null)
          {
            printEngine = new BatchPrintEngine(sheetsToFreezeAdapter.GetSheetsToReport);
          }
          else
          {
            printEngine = new BatchPrintEngine();
          }

          var temp = printEngine.CreateElectronicReport(workingClone, new BatchReportInjectionCollection(sequenceAdaptee), 
            channel, sequenceAdaptee, printSettings, BatchMode.Custom);

          // CreateElectronicReport can return null, make sure that null is returned then.
          Dionex.Chromeleon.Data.ElectronicReport adaptee = temp as Dionex.Chromeleon.Data.ElectronicReport;

          // Provide the printLog back to the caller.
          printLog = printEngine.Log;

          if (adaptee == null)
          {
            return null;
          }

          // The new report is attached to the sequence it was frozen from before it is wrapped.
          adaptee.Parent = sequenceAdaptee;
          return new ElectronicReport(adaptee);
        }
      }
      finally
      {
        sequenceAdaptee.TryReleaseRecursiveLock();
      }
    }

    /// <summary>
    /// Both spreadsheets are created together with the definition. The first backs the template's
    /// interactive definition; the second is handed to the working clones used for batch print and
    /// export. They are released together in DisposeInternalReportDefinition.
    /// </summary>
    private IReportDefinition CreateInternalReportDefinition(Dionex.Chromeleon.Data.IReportDefinition adaptee)
    {
      IReportDefinition reportDefinition;
      using (new FormulaOneSideBySideActivationContextScope())
      {
        m_FormulaOneSpreadSheet = new FormulaOneSpreadsheet();
        m_BatchReportingFormulaOneSpreadsheet = new FormulaOneSpreadsheet();

        reportDefinition = ReportDefinitionFactory.CreateReportDefinition(adaptee, BatchReportingUtilities.CreateEnvironment(), null, m_FormulaOneSpreadSheet.Workbook);
      }

      return reportDefinition;
    }

    /// <summary>
    /// The definition is disposed before the workbooks that render it, and every field is set to
    /// null. Calling this again, or after ResetAdapters, does nothing, and the next access
    /// recreates everything lazily.
    /// </summary>
    private void DisposeInternalReportDefinition()
    {
      IDisposable lastDispose = m_InternalReportDefinition;

      if (lastDispose != null)
      {
        lastDispose.Dispose();
        m_InternalReportDefinition = null;
      }

      if (m_FormulaOneSpreadSheet != null)
      {
        m_FormulaOneSpreadSheet.Dispose();
        m_FormulaOneSpreadSheet = null;
      }

      if (m_BatchReportingFormulaOneSpreadsheet != null)
      {
        m_BatchReportingFormulaOneSpreadsheet.Dispose();
        m_BatchReportingFormulaOneSpreadsheet = null;
      }
    }

    private void CheckPrintExportUnsavedDataPrivilege(IEnumerable<IInjection> injections)
    {
      if (!HasPrivilege("PrintExportUnsavedData"))
      {
        // PrintExportUnsavedData privilege not given. Check if the modified
        // data is used to print/export the report. If yes forbid executing the
        // operation.
        if (IsModified)
        {
          throw MissingPrivilegeException.CreateException("PrintExportUnsavedData");
        }

        // Each parent sequence is checked once. Injections without a sequence parent add no check.
        IEnumerable<ISequence> sequences = GetSequencesOfInjections(injections);
        foreach (ISequence sequence in sequences)
        {
          if (sequence.IsModified)
          {
            throw MissingPrivilegeException.CreateException("PrintExportUnsavedData");
          }
        }
      }
    }

    private IEnumerable<ISequence> GetSequencesOfInjections(IEnumerable<IInjection> injections)
    {
      IList<ISequence> sequences = new List<ISequence>(); 
      foreach (IInjection injection in injections)
      {
        ISequence sequence = injection.Parent as ISequence;
        // Contains keeps the list free of duplicates when many injections share a sequence. This
        // is a linear scan per injection.
        if (sequence != null && sequences.Contains(sequence) == false)
        {
          sequences.Add(sequence);
        }
      }

      return sequences;
    }

    private static Dionex.Chromeleon.Data.IInjection GetItemAdaptee(IInjection adapter)
    {
      IDataItemAdapter dataItemAdapter = adapter as IDataItemAdapter;
      if (dataItemAdapter != null)
      {
        return dataItemAdapter.Adaptee as Dionex.Chromeleon.Data.IInjection;
      }

      return null;
    }

    private static IEnumerable<Dionex.Chromeleon.Data.IInjection> ConvertToInternalInjections(IEnumerable<IInjection> injections)
    {
      IList<Dionex.Chromeleon.Data.IInjection> result = new List<Dionex.Chromeleon.Data.IInjection>(); 
      foreach (IInjection injection in injections)
      {
        // An injection that is not an IDataItemAdapter is added as null rather than skipped, so
        // the result keeps the same count and order as the input.
        result.Add(ReportTemplate.GetItemAdaptee(injection));
      }

      return result;
    }

    /// <summary>
    /// Creates a SdkException from the specified ReportLog.
    /// </summary>
    /// <param name="reportLog">The ReportLog.</param>
    /// <returns>Null when no errors existed in the log otherwise a SdkException.</returns>
    public static SdkException CreateException(ReportLog reportLog)
    {
      // Only a FatalError entry produces an exception. A log flagged HasError without a fatal item
      // returns null, as does a log with no errors.
      if (reportLog.HasError)
      {
        var errorLogItem = reportLog.LogItems.FirstOrDefault(l => l.LogItemType == LogItemType.FatalError);
        if (errorLogItem != null)
        {
          return new SdkException(errorLogItem.Message);
        }
      }

      return null;
    }

    private enum ExportFormat
    {
      Excel,
      Pdf,
      Text,
      Gaml,
      Andi,
      Raw,
      Cmbx
    }
  }
}
