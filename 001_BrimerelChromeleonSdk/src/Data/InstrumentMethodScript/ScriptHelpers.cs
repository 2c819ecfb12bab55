/*
 * Converts times and method types between their SDK and Chromeleon forms. CmMethodType returns
 * unsupported script types as (MethodType)int.MaxValue, which the ScriptContext constructor tests
 * for.
 */
using Dionex.Chromeleon.InstrumentMethod.Implementation;
using Dionex.Chromeleon.InstrumentMethod.Interfaces;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;


namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
   static class ScriptHelpers
   {
      /// <summary>
      /// An invalid time becomes a default-constructed Chromeleon time, and an initial time becomes
      /// MethodTime.Initial. Otherwise the minutes carry over, so 2.5 minutes gives
      /// FromMinutes(2.5).
      /// </summary>
      public static Dionex.Chromeleon.Common.DataTypes.MethodTime CmMethodTime(MethodTime sdkTime)
      {
         if (!sdkTime.IsValid)
            return new Dionex.Chromeleon.Common.DataTypes.MethodTime();

         if (sdkTime.IsInitial)
            return Dionex.Chromeleon.Common.DataTypes.MethodTime.Initial;

         return Dionex.Chromeleon.Common.DataTypes.MethodTime.FromMinutes(sdkTime.Minutes);
      }

      /// <summary>
      /// Any method type other than these two maps to ScriptType.None.
      /// </summary>
      public static ScriptType SdkScriptType(MethodType methodType)
      {
         switch (methodType)
         {
            case MethodType.SeparationMethod: return ScriptType.SeparationMethod;
            case MethodType.OnlineControl: return ScriptType.OnlineControl;
            default: return ScriptType.None;
         }
      }

      public static MethodType CmMethodType(ScriptType scriptType)
      {
         switch (scriptType)
         {
            case ScriptType.SeparationMethod: return MethodType.SeparationMethod;
            case ScriptType.OnlineControl: return MethodType.OnlineControl;
            default: return (MethodType)int.MaxValue;
         }
      }
   }
}
