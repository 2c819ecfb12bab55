using System;
using System.Collections.Generic;
using System.ComponentModel;

using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Types;



namespace Brimerel.Chromeleon.Sdk.Data
{
  /// <summary>
  /// Implementation of <see cref="IProcessingMethod"/> .
  /// </summary>
  internal class ProcessingMethod :
    DataItem<Dionex.Chromeleon.Data.IProcessingMethod>,
    IProcessingMethod
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ProcessingMethod"/> class.
    /// </summary>
    /// <param name="adaptee">The adaptee.</param>
    public ProcessingMethod(Dionex.Chromeleon.Data.IProcessingMethod adaptee)
    {
      Initialize(adaptee);
    }

    #region IPrivilegedSdkObject

    /// <summary>
    /// The base privilege ids come first, and each operation adds one processing-method id. Other
    /// operations get only the base ids.
    /// </summary>
    protected override IEnumerable<String> OnGetPrivilegeIds(PrivilegedOperation operation)
    {
      var idList = new List<String>(base.OnGetPrivilegeIds(operation));

      // Add any operation specific ids here
      switch (operation)
      {
        case PrivilegedOperation.Create:
          idList.Add("CreateProcessingMethod");
          break;
        case PrivilegedOperation.Copy:
          idList.Add("CopyProcessingMethod");
          break;
        case PrivilegedOperation.Move:
          idList.Add("MoveProcessingMethod");
          break;
        case PrivilegedOperation.Delete:
          idList.Add("DeleteProcessingMethod");
          break;
        case PrivilegedOperation.Rename:
          idList.Add("RenameProcessingMethod");
          break;
        case PrivilegedOperation.Modify:
          idList.Add("ModifyProcessingMethod");
          break;
      }
      return idList;
    }
    

    #endregion

    /// <summary>
    /// Resets adapted collections.
    /// </summary>
    protected override void ResetAdapters()
    {
      //
      // Reset the adapters of owned objects.
      // - unhook event handlers
      // - set the adapter to null
      //
      base.ResetAdapters();
      //First adapter of the owned objects (chain of composite pattern
      //with parent-> child relationsip) is destroyed first.If the child and parent
      //adapter objects point to the same instance, it is necessary that
      //the parent adapter is removed first(before the child child)
      //to prevent a re-creation due to the parent still having a reference.
      //Otherwise the child event handler might be destroyed ,but not the parent event handler.
      // The notification handler is unhooked from the cached adapter before the reference is
      // dropped. Otherwise the old adapter would still raise change events for Description.
      if (m_DescriptionAdapter != null)
      {

        UnHookChildPropertyNotification<IStringValue>(
          m_DescriptionAdapter,
          () => Description);
        m_DescriptionAdapter= null;
      }
      
      // The list adapter needs both its property and list notifications removed, matching what was
      // hooked when it was created.
      if (m_ComponentListAdapter != null)
      {
        UnHookChildPropertyNotification<IComponentList>(
          m_ComponentListAdapter,
          () => Components);
      
        UnHookChildListNotification<ComponentList, IComponentList>(
          m_ComponentListAdapter,
          () => Components);
        m_ComponentListAdapter = null;
      }
      

    }

    #region options

    /// <summary>
    /// Gets the component list of this processing method.
    /// </summary>
    public IComponentList Components
    {
      get
      {
        if (m_ComponentListAdapter == null)
        {
          // The adapter wraps Adaptee.Components with this method as owner. It is created on first
          // access and cached until ResetAdapters clears it.
          m_ComponentListAdapter = new ComponentList(this, Adaptee.Components);
          
          // Changes inside the component list are reported as changes of the Components property.
          HookChildPropertyNotification<IComponentList>(
            m_ComponentListAdapter,
            () => Components);

          HookChildListNotification<ComponentList, IComponentList>(
            m_ComponentListAdapter,
            () => Components);
          
        }
        
        return m_ComponentListAdapter;
      }
    }

    private ComponentList m_ComponentListAdapter;

    #endregion


    #region IProcessingMethod Members


    /// <summary>
    /// Gets the title of the processing method. 
    /// Same as <see cref="IDataItem.Description"/>
    /// </summary>
    /// <value>The title.</value>
    public IStringValue Description
    {
      get 
      {
        if (m_DescriptionAdapter == null) //typically not changed during lifetime
        {
          // The title is copied once on first access. Later changes to Adaptee.Title show only
          // after ResetAdapters clears this cache.
          m_DescriptionAdapter = new StringValue(Adaptee.Title);
          
          // Edits to the string value are reported as a change of the Description property.
          HookChildPropertyNotification<IStringValue>(
            m_DescriptionAdapter,
            () => Description);
        }
        return m_DescriptionAdapter; 
      }
    }
    private StringValue m_DescriptionAdapter;

    #endregion


  }
}
