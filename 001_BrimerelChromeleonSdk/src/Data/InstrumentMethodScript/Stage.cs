/*
 * Wraps a Chromeleon stage node as an SDK stage. Its time steps come from a TimeStepList built
 * once over the node's children, with this stage passed in. Time can be changed through the script
 * action and its privilege check, while Duration, Name and the timetable flag are only read from
 * the node and its definition.
 */
namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;

   class Stage : ScriptElement, IStage, IScriptElement
   {
      public Stage(ScriptContext context, Dionex.Chromeleon.InstrumentMethod.Interfaces.IStageNode adaptee)
         : base(context, adaptee)
      {
         Elements = new TimeStepList(context, adaptee.Children, this);
      }

      /// <summary>
      /// Each read builds a new MethodTime from the node's current value, and each write converts
      /// through ScriptHelpers.CmMethodTime.
      /// </summary>
      public MethodTime Time
      {
         get { return new MethodTime(StageAdaptee.Time); }
         set { PerformScriptAction(() => StageAdaptee.Time = ScriptHelpers.CmMethodTime(value)); }
      }

      public MethodTime Duration
      {
         get { return new MethodTime(StageAdaptee.Duration); }
      }

      public bool IsTimeTableSection
      {
         get { return StageAdaptee.Definition.IsTimeTableSection; }
      }

      public ITimeStepList TimeSteps
      {
         get { return Elements as ITimeStepList; }
      }

      public string Name
      {
         get { return StageAdaptee.Definition.Name; }
      }

      #region Properties

      internal Dionex.Chromeleon.InstrumentMethod.Interfaces.IStageNode StageAdaptee
      {
         get 
         {
            return Adaptee as Dionex.Chromeleon.InstrumentMethod.Interfaces.IStageNode;
         }
      } 
      #endregion
   }
}
