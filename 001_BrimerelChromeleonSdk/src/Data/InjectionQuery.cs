using System;
using System.Collections.Generic;
using System.Linq;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.Common;
using Dionex.Chromeleon.Common.InjectionQuery;
using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Utilities;
using IAssociatedFile = Dionex.Chromeleon.Data.IAssociatedFile;
using IDataPresentationLayout = Dionex.Chromeleon.Data.IDataPresentationLayout;
using ChildCollection = Brimerel.Chromeleon.Sdk.Data.Collections.ChildCollection;

namespace Brimerel.Chromeleon.Sdk.Data
{
  using Brimerel.Chromeleon.Sdk.Common;

  /// <summary>
  /// Adapter class used to wrap Dionex.Chromeleon.Data.IInjectionQueryDataItem
  /// </summary>
  internal class InjectionQuery :
    ParentItem<IInjectionQueryDataItem>, IInjectionQuery
  {
    #region Member variables

    // Weak reference used to facilitate garbage collection of our Adaptee's child collections.

    WeakReference<ChildCollectionObserver<IAssociatedFileList, IAssociatedFile, Interfaces.Data.IAssociatedFile>> m_AssociatedFiles;
    WeakReference<ChildCollectionObserver<IDataPresentationLayoutList, IDataPresentationLayout, Interfaces.Data.IDataPresentationLayout>> m_DataPresentationLayouts;
    WeakReference<ChildCollectionObserver<IReportDefinitionList, IReportDefinition, IReportTemplate>> m_ReportTemplates;

    // For executing this injection query
    Dionex.Chromeleon.Data.InjectionQuery m_Query;

    #endregion

    #region Constructors and Destructor

    public InjectionQuery(IInjectionQueryDataItem adaptee)
    {
      Initialize(adaptee);
    }

    #endregion Constructors and Destructor

    #region IInjectionQuery Members

    public IList<Interfaces.Data.IAssociatedFile> AssociatedFiles
    {
      get
      {
        // The observers need the concrete ChildCollection to report changes to, so any other
        // Children type is an internal error.
        ChildCollection childCollection = Children as ChildCollection;
        if (childCollection == null)
        {
          throw new SdkException(Resources.InternalError);
        }

        // The observer is rebuilt only when none exists or the last one has been collected, and is
        // held in a local until it is returned. While the caller holds the list, repeated reads
        // return the same instance.
        var associatedFiles = m_AssociatedFiles?.Target;
        if (associatedFiles == null)
        {
          associatedFiles = new ChildCollectionObserver<IAssociatedFileList,
            IAssociatedFile, Interfaces.Data.IAssociatedFile>(Adaptee.AssociatedFiles, Adaptee, childCollection);
          m_AssociatedFiles = new
            WeakReference<ChildCollectionObserver<IAssociatedFileList, IAssociatedFile,
            Interfaces.Data.IAssociatedFile>>(associatedFiles);
        }

        return associatedFiles;
      }
    }

    public IList<Interfaces.Data.IDataPresentationLayout> DataPresentationLayouts
    {
      get
      {
        ChildCollection childCollection = Children as ChildCollection;
        if (childCollection == null)
        {
          throw new SdkException(Resources.InternalError);
        }

        var dataPresentationLayouts = m_DataPresentationLayouts?.Target;
        if (dataPresentationLayouts == null)
        {
          dataPresentationLayouts = new ChildCollectionObserver<IDataPresentationLayoutList, IDataPresentationLayout,
            Interfaces.Data.IDataPresentationLayout>(Adaptee.DataPresentationLayouts, Adaptee, childCollection);
          m_DataPresentationLayouts = new
            WeakReference<ChildCollectionObserver<IDataPresentationLayoutList,
            IDataPresentationLayout, Interfaces.Data.IDataPresentationLayout>>(dataPresentationLayouts);
        }

        return dataPresentationLayouts;
      }
    }

    public IList<IReportTemplate> ReportTemplates
    {
      get
      {
        ChildCollection childCollection = Children as ChildCollection;
        if (childCollection == null)
        {
          throw new SdkException(Resources.InternalError);
        }

        var reportTemplates = m_ReportTemplates?.Target;
        if (reportTemplates == null)
        {
          reportTemplates = new ChildCollectionObserver<IReportDefinitionList, IReportDefinition,
            IReportTemplate>(Adaptee.ReportDefinitions, Adaptee, childCollection);
          m_ReportTemplates = new
            WeakReference<ChildCollectionObserver<IReportDefinitionList, IReportDefinition,
            IReportTemplate>>(reportTemplates);
        }

        return reportTemplates;
      }
    }

    public IEnumerable<Interfaces.Data.IInjection> Execute()
    {
      // Runs against the vault that holds this query. Use the overload to query a different vault.
      return Execute(DataVault);
    }

    /// <summary>
    /// Executes this injection query against the given data vault and returns the
    /// resulting collection of <code>Interfaces.Data.IInjection</code>.
    /// </summary>
    /// <returns>The resulting collection of wrapped <code>Interfaces.Data.IInjection</code></returns>
    public IEnumerable<Interfaces.Data.IInjection> Execute(IDataVault dataVault)
    {
      if (dataVault == null)
        throw new ArgumentNullException("dataVault");

      // Check the user's privileges for running the query
      dataVault.CheckPrivilege("ExecuteQuery"); // For the source data vault
      this.CheckPrivilege("ExecuteQuery"); // For this query

      // Only SDK-created vaults wrap an internal data source. Any other IDataVault implementation
      // gets InternalError instead of running the query.
      var dataItemAdapter = dataVault as IDataItemAdapter;
      if (dataItemAdapter == null)
        throw new SdkException(Resources.InternalError);

      var internalSource = dataItemAdapter.Adaptee as IDataSource;
      if (internalSource == null)
        throw new SdkException(Resources.InternalError);

      IInjectionQueryDataModel injectionQuery, instrumentQuery;
      // The stored XML is parsed on every call, so changes to the query definition are picked up
      // by the next Execute without rebuilding any cached state.
      InjectionQueryDataModel.LoadInjectionQueryFromXml(Adaptee.XmlData, out injectionQuery, out instrumentQuery);

      // Per PM, injection/instrument queries (which are not part of the SDK at present) should not be allowed
      // to use the source data base if it doesn't support query, such as Excel data source or a broken data vault
      if (injectionQuery != null)
        injectionQuery.QueryDataSource = internalSource as ISupportDataBaseQuery;

      if (instrumentQuery != null)
        instrumentQuery.QueryDataSource = internalSource as ISupportDataBaseQuery;

      // Both models are written back to XML so that the data-source binding set above is part of
      // the definition that actually runs.
      string xmlData = InjectionQueryDataModel.SaveInjectionQueryToXml(injectionQuery, instrumentQuery);

      // A throwaway data item holds the rebound XML. The adaptee's own XmlData is never changed,
      // so running a query against another vault does not alter the saved query.
      var query = new InjectionQueryDataItem("temp", xmlData);

      IEnumerable<Dionex.Chromeleon.Data.IInjection> chromInjections =
        Query.Execute(query, internalSource);

      // Select is lazy: each injection is wrapped only as the caller enumerates. Items that are
      // not SDK injection wrappers come through as null rather than throwing.
      return chromInjections.Select(internalInjection => internalInjection.GetSdkWrapper() as Interfaces.Data.IInjection);
    }

    public string DefaultChannel
    {
      get { return Adaptee.PreferredChannel; }
      set 
      {
        SetPropertyValue(value, () => DefaultChannel,
          (newValue) =>
            {
              Adaptee.PreferredChannel = newValue;
            }
        );
      }
    }

    public Interfaces.Data.IDataPresentationLayout DefaultDataPresentationLayout
    {
      get
      {
        // Returns null unless the preferred name is set, still names an existing layout, and the
        // adaptee resolves it. This keeps a stale name from returning a layout that has since been
        // removed.
        if (String.IsNullOrEmpty(DefaultDataPresentationLayoutName) ||
          !Adaptee.DataPresentationLayouts.ContainsKey(
          DefaultDataPresentationLayoutName) ||
          Adaptee.PreferredDataPresentationLayout == null)
          return null;

        return Adaptee.PreferredDataPresentationLayout.GetSdkWrapper() as Interfaces.Data.IDataPresentationLayout;
      }
      set
      {
        SetPropertyValue(value, () => DefaultDataPresentationLayout,
          (newValue) =>
            {
              IDataPresentationLayout internalNewValue = null;
              if (newValue != null)
              {
                // Only layouts wrapped by this SDK can be stored. Passing null clears the
                // preference.
                var adapter = newValue as IDataItemAdapter;
                if (adapter == null)
                  throw new SdkException(Resources.InternalError);

                internalNewValue = adapter.Adaptee as IDataPresentationLayout;
              }
              
              Adaptee.PreferredDataPresentationLayout = internalNewValue;
            }
        );
      }
    }

    public string DefaultDataPresentationLayoutName
    {
      get { return Adaptee.PreferredDataPresentationLayoutName; }
      set 
      {
        SetPropertyValue(value, () => DefaultDataPresentationLayoutName,
          (newValue) =>
            {
              Adaptee.PreferredDataPresentationLayoutName = newValue;
            }
        );
      }
    }

    public IReportTemplate DefaultReportTemplate
    {
      get
      {
        // Same rule as the default layout: a name that is empty or no longer present in
        // ReportDefinitions gives null.
        if (String.IsNullOrEmpty(DefaultReportTemplateName) ||
          !Adaptee.ReportDefinitions.ContainsKey(
          DefaultReportTemplateName) ||
          Adaptee.PreferredReportDefinition == null)
          return null;

        return Adaptee.PreferredReportDefinition.GetSdkWrapper() as IReportTemplate;
      }
      set
      {
        SetPropertyValue(value, () => DefaultReportTemplate,
          (newValue) =>
            {
              IReportDefinition internalNewValue = null;
              if (newValue != null)
              {
                // Only SDK-wrapped report templates are accepted. Passing null clears the
                // preferred report definition.
                IDataItemAdapter adapter = newValue as IDataItemAdapter;
                if (adapter == null)
                  throw new SdkException(Resources.InternalError);

                internalNewValue = adapter.Adaptee as IReportDefinition;
              }

              Adaptee.PreferredReportDefinition = internalNewValue;
            }
        );
      }
    }

    public string DefaultReportTemplateName
    {
      get 
      { 
        return Adaptee.PreferredReportDefinitionName; 
      }
      set 
      {
        SetPropertyValue(value, () => DefaultReportTemplateName,
          (newValue) =>
            {
              Adaptee.PreferredReportDefinitionName = newValue;
            }
        );
      }
    }

    #endregion IInjectionQuery Members

    #region Protected Members

    // Property for lazy initialization raw Dionex.Chromeleon.Data.InjectionQuery
    private Dionex.Chromeleon.Data.InjectionQuery Query
    {
      get
      {
        // Created on first Execute and reused for every later call on this wrapper.
        if (m_Query == null)
          m_Query = new Dionex.Chromeleon.Data.InjectionQuery();

        return m_Query;
      }
    }

    /// <summary>
    /// Hook up a weak reference to the <code>InjectionQuery.Adaptee</code>.
    /// </summary>
    /// <param name="childCollection">The childCollection to observe for changes.</param>
    protected override void HookUpChildCollectionObserver(ChildCollection childCollection)
    {
      // The base hookup runs first. Each observer below is then created only if it is absent or
      // has been collected, so the property getters and this hook share one instance.
      base.HookUpChildCollectionObserver(childCollection);

      if (m_AssociatedFiles == null || !m_AssociatedFiles.IsAlive)
      {
        m_AssociatedFiles = new
          WeakReference<ChildCollectionObserver<IAssociatedFileList, IAssociatedFile,
          Interfaces.Data.IAssociatedFile>>(new ChildCollectionObserver<IAssociatedFileList,
          IAssociatedFile, Interfaces.Data.IAssociatedFile>(Adaptee.AssociatedFiles, Adaptee, childCollection));
      }

      if (m_DataPresentationLayouts == null || !m_DataPresentationLayouts.IsAlive)
      {
        m_DataPresentationLayouts = new
          WeakReference<ChildCollectionObserver<IDataPresentationLayoutList,
          IDataPresentationLayout, Interfaces.Data.IDataPresentationLayout>>(
          new ChildCollectionObserver<IDataPresentationLayoutList, IDataPresentationLayout,
          Interfaces.Data.IDataPresentationLayout>(Adaptee.DataPresentationLayouts, Adaptee, childCollection));
      }

      if (m_ReportTemplates == null || !m_ReportTemplates.IsAlive)
      {
        m_ReportTemplates = new
          WeakReference<ChildCollectionObserver<IReportDefinitionList, IReportDefinition,
          IReportTemplate>>(new ChildCollectionObserver<IReportDefinitionList, IReportDefinition,
          IReportTemplate>(Adaptee.ReportDefinitions, Adaptee, childCollection));
      }
    }

    /// <summary>
    /// The override instance should return an array of valid privilege IDs mapped to this
    /// <see cref="Brimerel.Chromeleon.Sdk.Interfaces.Data.PrivilegedOperation"/>
    /// for the wrapped data item.
    /// </summary>
    /// <param name="operation">A value specifying a <see cref="Brimerel.Chromeleon.Sdk.Interfaces.Data.PrivilegedOperation"/>.</param>
    /// <returns>An array of valid privilege IDs mapped to this <see cref="Brimerel.Chromeleon.Sdk.Interfaces.Data.PrivilegedOperation"/>
    /// for this wrapped data item.</returns>
    protected override IEnumerable<string> OnGetPrivilegeIds(PrivilegedOperation operation)
    {
      // The base privilege IDs are kept, and a query-specific ID is added for each known
      // operation. Operations not listed here get only the base IDs.
      List<String> result = new List<string>(base.OnGetPrivilegeIds(operation));

      switch (operation)
      {
        case PrivilegedOperation.Create:
          result.Add("CreateQuery");
          break;

        case PrivilegedOperation.Copy:
          result.Add("CopyQuery");
          break;

        case PrivilegedOperation.Move:
          result.Add("MoveQuery");
          break;

        case PrivilegedOperation.Delete:
          result.Add("DeleteQuery");
          break;

        case PrivilegedOperation.Rename:
          result.Add("RenameQuery");
          break;

        case PrivilegedOperation.Modify:
          result.Add("ModifyQuery");
          break;
      }

      return result;
    }

    /// <summary>
    /// This method explicitly removes references to all adaptees wrapped by the SDK wrapper.<para />
    /// NOTE: This method should ONLY be called by the data vault.  If it happens at any other time then
    /// the opaque wrappers will contain a null Adaptee and will throw a null reference exception when members are evaluated.
    /// </summary>
    protected override void ResetAdapters()
    {
      base.ResetAdapters();

      // Dropping the weak references makes the next access build new observers over the new
      // adaptee, not reuse observers over the old one.
      m_AssociatedFiles = null;
      m_DataPresentationLayouts = null;
      m_ReportTemplates = null;
    }

    #endregion protected Members
  }
}
