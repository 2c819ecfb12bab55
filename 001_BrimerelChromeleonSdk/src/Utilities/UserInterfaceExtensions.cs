/*
 * Converts between the SDK's public picker and error types and the underlying UIA ones.
 * PerformAction runs a delegate and, for four exception types caught by their unqualified names,
 * logs the error and throws the SDK exception of the same name in its place. The other members are
 * extension conversions: an SDK item interface type becomes a picker ItemTypeId through a static
 * read-only table, and two pairs of mirror switches translate pick modes and views in each
 * direction. The logger and that table are the only shared state.
 */
using System;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.UserInterface;
using Dionex.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using log4net;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.Data.Common;
using Dionex.Chromeleon.Common.UserManagement.Core;
using ObjectPickerView = Dionex.Chromeleon.UserInterface.CommonControls.ObjectPicker.ObjectPickerView;

namespace Brimerel.Chromeleon.Sdk.Utilities
{
  static class UserInterfaceExtensions
  {
    /// <summary>
    /// Shared by every catch block in PerformAction, so each rethrown error is first recorded under
    /// this class's logger.
    /// </summary>
    private static readonly ILog s_Logger = LogManager.GetLogger(typeof(UserInterfaceExtensions));
    /// <summary>
    /// Performs a given action that makes calls into UIA.
    /// </summary>
    /// <param name="invoker">Action to invoke that makes calls to UIA.</param>
    /// <exception cref="Brimerel.Chromeleon.Sdk.Interfaces.Data.DataException">If method is not available.</exception>
    /// <exception cref="Brimerel.Chromeleon.Sdk.Interfaces.UserManagement.MissingPrivilegeException">If required privileges are not present.</exception>
    /// <exception cref="Brimerel.Chromeleon.Sdk.Interfaces.UserManagement.NotLoggedOnException">If user is not logged on.</exception>
    /// <exception cref="Brimerel.Chromeleon.Sdk.Interfaces.UserManagement.NotInAnyAccessGroupException">If user is not a member of atleast one access group.</exception>
    internal static void PerformAction(Action invoker)
    {
      // Only the four caught types are translated; an exception of any other type leaves this
      // method unchanged and unlogged.
      try
      {
        invoker();
      }
      catch (DataException e)
      {
        // The SDK exception is built from the original message and the caught exception, so both
        // reach the caller along with the logged entry.
        s_Logger.Error(e.Message, e);
        throw new Brimerel.Chromeleon.Sdk.Interfaces.Data.DataException(e.Message, e);
      }
      catch (MissingPrivilegeException e)
      {
        s_Logger.Error(e.Message, e);
        throw new Brimerel.Chromeleon.Sdk.Interfaces.UserManagement.MissingPrivilegeException(e.Message, e);
      }
      catch (NotInAnyAccessGroupException e)
      {
        s_Logger.Error(e.Message, e);
        throw new Brimerel.Chromeleon.Sdk.Interfaces.UserManagement.NotInAnyAccessGroupException(e.Message, e);
      }
      catch (NotLoggedOnException e)
      {
        s_Logger.Error(e.Message, e);
        throw new Brimerel.Chromeleon.Sdk.Interfaces.UserManagement.NotLoggedOnException(e.Message, e);
      }
    }

    /// <summary>
    /// Lookup uses the dictionary's default Type equality, so only these exact interface types
    /// match; an adapter class that implements one of them, or an interface derived from one, is
    /// not found. Some names differ between the two sides: IWorkflow maps to Procedure and
    /// IReportTemplate to ReportDefinition.
    /// </summary>
    private static readonly Dictionary<Type, ItemTypeId> s_ItemTypeIds = new Dictionary<Type, ItemTypeId>
    {
      { typeof(Interfaces.Data.IDataVault), ItemTypeId.DataVault },
      { typeof(Interfaces.Data.IFolder), ItemTypeId.Folder },
      { typeof(Interfaces.Data.ISequence), ItemTypeId.Sequence },
      { typeof(Interfaces.Data.IInjection), ItemTypeId.Injection },
      { typeof(Interfaces.Data.IProcessingMethod), ItemTypeId.ProcessingMethod },
      { typeof(Interfaces.Data.IWorkflow), ItemTypeId.Procedure },
      { typeof(Interfaces.Data.IInjectionQuery), ItemTypeId.InjectionQuery },
      { typeof(Interfaces.Data.IReportTemplate), ItemTypeId.ReportDefinition },
      { typeof(Interfaces.Data.IDataPresentationLayout), ItemTypeId.DataPresentationLayout },
      { typeof(Interfaces.Data.IAssociatedFile), ItemTypeId.AssociatedFile },
      { typeof(Interfaces.Data.IElectronicReport), ItemTypeId.ElectronicReport },
      { typeof(Interfaces.Data.ISignal), ItemTypeId.Signal },
      { typeof(Interfaces.Data.ISpectralField), ItemTypeId.SpectralField },
      { typeof(Interfaces.Data.IInstrumentMethod), ItemTypeId.InstrumentMethod },
    };

    /// <summary>
    /// The picker's item type id of an SDK item interface; UndefinedItemType for any other type.
    /// </summary>
    public static ItemTypeId GetInternalTypeId(this Type itemType)
    {
      ItemTypeId id;
      // The null check comes first because Dictionary.TryGetValue throws on a null key. For
      // example, typeof(IFolder) gives Folder, while null or typeof(string) gives
      // UndefinedItemType.
      return itemType != null && s_ItemTypeIds.TryGetValue(itemType, out id) ? id : ItemTypeId.UndefinedItemType;
    }

    /// <summary>
    /// GetSdkMode is the inverse of this switch, so a mode added to one method needs a matching
    /// case in the other.
    /// </summary>
    public static PickMode GetInternalMode(this ObjectPickerMode objectPickerMode)
    {
      switch (objectPickerMode)
      {
        case ObjectPickerMode.Open:
          return PickMode.OpenObject;
        case ObjectPickerMode.OpenParent:
          return PickMode.OpenParent;
        case ObjectPickerMode.Save:
          return PickMode.SaveObject;
        case ObjectPickerMode.SaveParent:
          return PickMode.SaveParent;
      }
      // Reached for any value not listed above, such as an integer cast to the enum.
      throw new ArgumentOutOfRangeException("objectPickerMode");
    }

    /// <summary>
    /// Mirrors GetInternalMode, so OpenParent maps to OpenParent in both directions and SaveObject
    /// maps back to Save.
    /// </summary>
    public static ObjectPickerMode GetSdkMode(this PickMode internalPickerMode)
    {
      switch (internalPickerMode)
      {
        case PickMode.OpenObject:
          return ObjectPickerMode.Open;
        case PickMode.OpenParent:
          return ObjectPickerMode.OpenParent;
        case PickMode.SaveObject:
          return ObjectPickerMode.Save;
        case PickMode.SaveParent:
          return ObjectPickerMode.SaveParent;
      }
      throw new ArgumentOutOfRangeException("internalPickerMode");
    }

    /// <summary>
    /// The alias at the top of the file makes the short name ObjectPickerView mean the internal
    /// view, so the SDK enum of the same name has to be written fully qualified.
    /// </summary>
    public static ObjectPickerView GetInternalView(this Brimerel.Chromeleon.Sdk.Interfaces.UserInterface.ObjectPickerView objectPickerView)
    {
      switch (objectPickerView)
      {
        case Brimerel.Chromeleon.Sdk.Interfaces.UserInterface.ObjectPickerView.List:
          return ObjectPickerView.List;
        case Brimerel.Chromeleon.Sdk.Interfaces.UserInterface.ObjectPickerView.Details:
          return ObjectPickerView.Details;
        case Brimerel.Chromeleon.Sdk.Interfaces.UserInterface.ObjectPickerView.Thumbnails:
          return ObjectPickerView.Thumbnails;
      }
      throw new ArgumentOutOfRangeException("objectPickerView");
    }

    /// <summary>
    /// Inverse of GetInternalView: List, Details and Thumbnails each come back unchanged after a
    /// round trip, and any other value throws.
    /// </summary>
    public static Brimerel.Chromeleon.Sdk.Interfaces.UserInterface.ObjectPickerView GetSdkView(this ObjectPickerView internalPickerView)
    {
      switch (internalPickerView)
      {
        case ObjectPickerView.List:
          return Brimerel.Chromeleon.Sdk.Interfaces.UserInterface.ObjectPickerView.List;
        case ObjectPickerView.Details:
          return Brimerel.Chromeleon.Sdk.Interfaces.UserInterface.ObjectPickerView.Details;
        case ObjectPickerView.Thumbnails:
          return Brimerel.Chromeleon.Sdk.Interfaces.UserInterface.ObjectPickerView.Thumbnails;
      }
      throw new ArgumentOutOfRangeException("internalPickerView");
    }
  }
}
