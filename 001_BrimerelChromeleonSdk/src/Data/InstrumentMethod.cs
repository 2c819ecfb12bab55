using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using log4net;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodData;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

namespace Brimerel.Chromeleon.Sdk.Data
{
  /// <summary>
  ///   Contains Chromeleon 6.8/7 and (optionally) CM6 methods.
  ///   <c>InstrumentMethod</c> implements the
  ///   <see cref="IInstrumentMethod" /> interface which is the SDK's
  ///   representation of C6 and CM6 methods.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     C6/CM7-methods are stored persistently in the SDK data source, which
  ///     is typically the database.  Objects of this class represent a C6/CM7 method
  ///     only for as long as there is a client connection.  The
  ///     method object remains valid to read data from even after the client
  ///     connection has been terminated. However manipulating a C6/CM7 method object
  ///     without being connected seriously breaks the data consistency.
  ///     Object refresh must no longer be called and reconnecting will
  ///     raise unpredictable errors.
  ///   </para>
  ///   <para>
  ///     CM6-methods are available either from within C6 or CM6 client.  It
  ///     is not possible to manipulate the method on the database.
  ///   </para>
  ///   <para>
  ///     This class does not provide an instrument method audit trail.
  ///   </para>
  /// </remarks>
  /// <seealso cref="InstrumentMethodCollection" />
  internal class InstrumentMethod :
    DataItem<Dionex.Chromeleon.Data.IInstrumentMethod>,
    IInstrumentMethod
  {
    #region members

    internal const string SerializationMemberName = "InstrumentMethod";

    private IScript m_Script;

    private IPlugInData m_PlugInData;

    private IInstrument m_ConnectedInstrument;

    /// <summary>
    ///   Creates a novel Instrument Method from the given API object.
    /// </summary>
    /// <param name="adaptee">
    /// </param>
    public InstrumentMethod(Dionex.Chromeleon.Data.IInstrumentMethod adaptee)
    {
      Initialize(adaptee);
    }

    /// <summary>
    ///   Creates a novel Instrument Method from the given instrument
    ///   with a new script of the given type.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="instrument"></param>
    /// <param name="scriptType"></param>
    public InstrumentMethod(string name, IInstrument instrument, ScriptType scriptType)
    {
      // The cast assumes the SDK's own Instrument adapter. A null ClientSymbols means the
      // instrument has no live connection, so no script can be built against its symbols.
      var instrumentAdapter = instrument as Instrument;

      if (instrumentAdapter.ClientSymbols == null)
      {
        throw new SdkException("Instrument is not connected. Cannot obtain symbols.");
      }

      // The script is bound to the chosen script type and the live client symbols.
      // DoScriptModificationPrivilegeCheck is handed over so that script edits are checked for
      // "ModifyInstrumentMethodScript".
      var scriptContext = new InstrumentMethodScript.ScriptContext(
        scriptType,
        instrumentAdapter.ClientSymbols,
        DoScriptModificationPrivilegeCheck);

      var script = new InstrumentMethodScript.Script(scriptContext);
      // The stored method takes the new script's underlying method object and the instrument's
      // ApplicationUri. The second argument is empty.
      var adaptee = new Dionex.Chromeleon.Data.InstrumentMethod(
        name,
        string.Empty,
        instrument.ApplicationUri,
        script.Adaptee as Dionex.Chromeleon.InstrumentMethod.Interfaces.IMethod);

      // m_Script is assigned before Initialize, so the Script getter returns this script instead
      // of building one from Adaptee.Method.
      m_Script = script;

      Initialize(adaptee);
    }

    #endregion

    #region public implementation

    #region IInstrumentMethod

    private static readonly ILog s_Logger = LogManager.GetLogger(typeof(InstrumentMethod));

    #region IPrivilegedSdkObject

    /// <summary>
    /// The base privilege ids come first, and each operation adds one method-specific id.
    /// Operations not listed in the switch get only the base ids.
    /// </summary>
    protected override IEnumerable<String> OnGetPrivilegeIds(PrivilegedOperation operation)
    {
      var idList = new List<String>(base.OnGetPrivilegeIds(operation));

      // Add any operation specific ids here
      switch (operation)
      {
        case PrivilegedOperation.Create:
          idList.Add("CreateInstrumentMethod");
          break;
        case PrivilegedOperation.Copy:
          idList.Add("CopyInstrumentMethod");
          break;
        case PrivilegedOperation.Move:
          idList.Add("MoveInstrumentMethod");
          break;
        case PrivilegedOperation.Delete:
          idList.Add("DeleteInstrumentMethod");
          break;
        case PrivilegedOperation.Rename:
          idList.Add("RenameInstrumentMethod");
          break;
        case PrivilegedOperation.Modify:
          idList.Add("ModifyInstrumentMethod");
          break;
      }

      return idList;
    }

    #endregion

    /// <seealso cref="IDataItem.Description"/>
    public string Description
    {
      get { return Adaptee.Title; }
      set
      {
        SetPropertyValue(value, () => Description, (newValue) => { Adaptee.Title = newValue; });
      }
    }

    /// <seealso cref="IInstrumentMethod.Instrument" />
    public string Instrument
    {
      get { return Adaptee.Instrument; }
      set
      {
        SetPropertyValue(value, () => Instrument, (newValue) => { Adaptee.Instrument = newValue; });
      }
    }

    /// <seealso cref="IInstrumentMethod.Server" />
    public string Server
    {
      get { return Adaptee.Server; }
      set
      {
        SetPropertyValue(value, () => Server, (newValue) => { Adaptee.Server = newValue; });
      }
    }

    /// <seealso cref="IInstrumentMethod.InstrumentUri" />
    public Uri InstrumentUri
    {
      get { return Adaptee.InstrumentUri; }
      set
      {
        SetPropertyValue(value, () => InstrumentUri, (newValue) => { Adaptee.InstrumentUri = newValue; });
      }
    }

    /// <seealso cref="IInstrumentMethod.Script" />
    public IScript Script
    {
      get
      {
        // The script is built lazily from the stored method and then cached. CM6 methods have no
        // script, so for them this always returns null.
        if (m_Script == null && !Adaptee.IsCm6Method)
        {
          var scriptContext = new InstrumentMethodScript.ScriptContext(
            Adaptee.Method,
            DoScriptModificationPrivilegeCheck);

          m_Script = scriptContext.RootElement;
        }

        return m_Script;
      }
    }

    /// <seealso cref="IInstrumentMethod.PlugInData" />
    public IPlugInData PlugInData
    {
      get
      {
        if (m_PlugInData == null)
        {
          // Plug-in data is created once per object from Adaptee.Method and reused on later calls.
          m_PlugInData = new InstrumentMethodData.PlugInData(Adaptee.Method);
        }

        return m_PlugInData;
      }
    }

    #region UpdateInstrumentSymbols

    /// <seealso cref="IInstrumentMethod.BeginUpdateInstrumentSymbols(AsyncCallback,Object)" />
    public IAsyncResult BeginUpdateInstrumentSymbols(AsyncCallback callback, object state)
    {
      // The instrument can only be looked up by its URI, so a missing URI fails at once, before
      // any asynchronous work starts.
      if (InstrumentUri == null)
      {
        throw new SdkException(Properties.Resources.InstrumentConnectNoInstrumentUri);
      }
      var instrumentAccess = CmSdk.GetInstrumentAccess();
      IInstrument instrument;
      // If the lookup fails, instrument stays null. The worker then throws, and the error reaches
      // the caller through EndUpdateInstrumentSymbols.
      instrumentAccess.TryFindInstrument(InstrumentUri, out instrument); //it does not matter if we can't find it here.
      return BeginConnectToInstrumentInternal(instrument, callback, state);
    }

    /// <seealso cref="IInstrumentMethod.EndUpdateInstrumentSymbols(IAsyncResult)" />
    public bool EndUpdateInstrumentSymbols(IAsyncResult asyncResult)
    {
      return EndConnectToInstrumentInternal(asyncResult);
    }

    /// <seealso cref="IInstrumentMethod.ConnectedInstrument" />
    public IInstrument ConnectedInstrument
    {
      // ConnectedInstrument records the instrument whose symbols were last applied. It is used to
      // skip reconnecting to the same instrument.
      get { return m_ConnectedInstrument; }
      private set
      {
        if (m_ConnectedInstrument != value)
        {
          m_ConnectedInstrument = value;
        }
      }
    }

    #endregion

    /// <seealso cref="IInstrumentMethod.WriteTo(Stream)" />
    public void WriteTo(Stream stream)
    {
      if (stream == null)
      {
        throw new ArgumentNullException("stream");
      }

      // The writer is flushed but not disposed, so the caller's stream stays open and remains
      // owned by the caller.
      var xmlWriter = XmlWriter.Create(stream);
      WriteTo(xmlWriter);
      // Without Flush, buffered XML may never reach the stream.
      xmlWriter.Flush();
    }

    /// <seealso cref="IInstrumentMethod.WriteTo(XmlWriter)" />
    public void WriteTo(XmlWriter xmlWriter)
    {
      try
      {
        var instrumentMethod = (Adaptee as Dionex.Chromeleon.Data.InstrumentMethod);

        var dataWriter = new Dionex.Common.Serialization.CmDataWriter();
        // The method is serialized under the element name "InstrumentMethod". An import has to
        // read the same member name.
        dataWriter.Target.WriteObject(SerializationMemberName, instrumentMethod);
        dataWriter.XmlDocument.WriteTo(xmlWriter);
      }
      catch (Dionex.Common.Serialization.CmSerializationException ex)
      {
        // Only serialization failures are wrapped. The message carries the method URL and the
        // original exception, and the exception is logged before it is thrown.
        ThrowSdkException(String.Format(Properties.Resources.FailedToExportInstrumentMethod, Url, ex), ex);
      }
    }

    /// <seealso cref="IInstrumentMethod.WriteTextReportTo(TextWriter,TextReportSettings,InstrumentMethodTextReportSettings)"/>
    public void WriteTextReportTo(
      TextWriter writer,
      TextReportSettings reportSettings,
      InstrumentMethodTextReportSettings instrumentMethodReportSettings)
    {
      // All three arguments are required. A single ArgumentNullException without a parameter name
      // covers any of them.
      if (writer == null ||
        reportSettings == null ||
        instrumentMethodReportSettings == null)
      {
        throw new ArgumentNullException();
      }

      var instrumentMethodReport =
        new Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.InstrumentMethod.
        InstrumentMethodReport(Adaptee, instrumentMethodReportSettings.Adaptee);

      Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.TextReportWriter.WriteReport(
        writer,
        reportSettings.Adaptee,
        instrumentMethodReport);
    }

    #endregion

    #endregion

    #region private implementation

    #region methods

    private void DoScriptModificationPrivilegeCheck()
    {
      CheckPrivilege("ModifyInstrumentMethodScript");
    }

    private IAsyncResult BeginConnectToInstrumentInternal(IInstrument instrument, AsyncCallback callback, object state)
    {
      // BeginInvoke runs the connect on a thread-pool thread. The matching EndInvoke must be
      // called on the same delegate to get the result or to rethrow the worker's exception.
      Func<IInstrument, bool> worker = ConnectToInstrumentInternal;
      return worker.BeginInvoke(instrument, callback, state);
    }

    private bool EndConnectToInstrumentInternal(IAsyncResult result)
    {
      // The delegate is recovered from the remoting AsyncResult, so only an IAsyncResult returned
      // by BeginUpdateInstrumentSymbols works here.
      var aResult = result as System.Runtime.Remoting.Messaging.AsyncResult;
      var asyncDelegate = aResult.AsyncDelegate as Func<IInstrument, bool>;

      return asyncDelegate.EndInvoke(result);
    }

    private bool ConnectToInstrumentInternal(IInstrument instrument)
    {
      if (instrument == null)
      {
        string message;
        if (InstrumentUri == null)
        {
          message = Properties.Resources.InvalidInstrumentReference;
        }
        else
        {
          message = String.Format(Properties.Resources.InstrumentNotAvailable, InstrumentUri.ToString());
        }
        ThrowSdkException(message);
      }

      //Only connect if not already connected
      bool doConnect = (instrument.Connection != Progress.Completed) || (instrument != ConnectedInstrument);

      if (doConnect)
      {
        // The connect is synchronous inside the worker thread, so the symbols are applied only
        // after the connection finishes.
        IAsyncResult result = instrument.BeginConnect(null, null);
        instrument.EndConnect(result);
        ApplySymbols(instrument);
      }

      // This is set even when no connect happened, so the next call compares against this
      // instrument.
      ConnectedInstrument = instrument;

      // True means a connect happened and the symbols were replaced. False means nothing changed.
      return doConnect;
    }

    private void ThrowSdkException(string message)
    {
      s_Logger.Error(message);
      throw new SdkException(message);
    }

    /// <summary>
    /// The exception is logged as an object so the inner exception is recorded too.
    /// </summary>
    private void ThrowSdkException(string message, Exception inner)
    {
      var exception = new SdkException(message, inner);
      s_Logger.Error(exception);
      throw exception;
    }

    private void ApplySymbols(IInstrument instrument)
    {
      // The cast assumes the instrument adapter exposes the client instrument as its Adaptee.
      var instrumentAdapter = instrument as IAdapterItem<Dionex.Chromeleon.Instruments.Client.IInstrument>;
      var symbolTable = instrumentAdapter.Adaptee.SymbolTable;

      if (symbolTable == null)
      {
        ThrowSdkException(String.Format(Properties.Resources.InstrumentConnectNoSymbols, InstrumentUri.ToString()));
      }

      // An offline symbol table is built from the instrument's XML symbol table, and its root
      // replaces the method's symbol table.
      var offlineSymbolTable = symbolTable.XmlSymbolTable.CreateOfflineSymbolTable(true);
      Adaptee.Method.SymbolTable = offlineSymbolTable.RootSymbol;
    }

    #endregion

    #endregion
  }
}
