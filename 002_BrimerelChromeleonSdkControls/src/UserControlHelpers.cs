/*
 * Shared helpers for the SDK user controls. One method fetches SDK services from the current scope
 * and surfaces wrapped SdkExceptions directly. Four extension methods convert the instrument
 * view's tab and toolbar visibility flags to and from the host's enums. The conversions use
 * Enum.ToObject on the int value, so every bit is kept as is and both enums must share the same
 * bit layout.
 */
using System;
using Dionex.Chromeleon.UserInterface.InstrumentControls;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.SdkControls.Instruments;

namespace Brimerel.Chromeleon.SdkControls
{
  internal static class UserControlHelpers
  {
    public static void InitializeSdkUserControl(bool needInstrumentAccess)
    {
      try
      {
        // Without a current scope nothing is requested and the method returns without error.
        if (CmSdk.HasCurrentScope)
        {
          // Access some common SDK services
          CmSdk.CurrentScope.GetService<IItemFactory>();

          if (needInstrumentAccess)
          {
            CmSdk.CurrentScope.GetService<IInstrumentAccess>();
          }
        }
      }
      catch (Exception ex)
      {
        // When the failure wraps an SdkException, that inner exception is thrown in its place so
        // callers see the SDK error itself; any other failure is rethrown unchanged.
        var sdkException = ex.InnerException as SdkException;
        if (sdkException != null)
        {
          throw sdkException;
        }
        throw;
      }
    }

    public static InstrumentViewTabVisibilityOptions GetAdaptee(this InstrumentViewControl.TabVisibilityOptions tabVisibilityOptions)
    {
      return (InstrumentViewTabVisibilityOptions)Enum.ToObject(typeof(InstrumentViewTabVisibilityOptions), (int)tabVisibilityOptions);
    }

    public static InstrumentViewToolbarVisibilityOptions GetAdaptee(this InstrumentViewControl.ToolbarVisibilityOptions toolbarVisibilityOptions)
    {
      return (InstrumentViewToolbarVisibilityOptions)Enum.ToObject(typeof(InstrumentViewToolbarVisibilityOptions), (int)toolbarVisibilityOptions);
    }

    public static InstrumentViewControl.TabVisibilityOptions GetAdapter(this InstrumentViewTabVisibilityOptions tabVisibilityOptions)
    {
      return (InstrumentViewControl.TabVisibilityOptions)Enum.ToObject(typeof(InstrumentViewControl.TabVisibilityOptions), (int)tabVisibilityOptions);
    }

    public static InstrumentViewControl.ToolbarVisibilityOptions GetAdapter(this InstrumentViewToolbarVisibilityOptions toolbarVisibilityOptions)
    {
      return (InstrumentViewControl.ToolbarVisibilityOptions)Enum.ToObject(typeof(InstrumentViewControl.ToolbarVisibilityOptions), (int)toolbarVisibilityOptions);
    }
  }
}
