using System.Xml.Serialization;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    /// <summary>
    /// None is zero, so it is the value an unassigned ScriptType field holds.
    /// </summary>
    public enum ScriptType
    {
        /// <summary>
        /// No script is attached to the project
        /// </summary>
        None = 0,

        /// <summary>
        /// A separation method is attached to the project
        /// </summary>
        SeparationMethod = 1,

        /// <summary>
        /// An online control is attached to the project 
        /// </summary>
        OnlineControl = 2
    }

    /// <summary>
    /// Location of an error within a script element
    /// </summary>
    public enum ScriptElementErrorLocation
    {
        /// <summary>
        /// Error location unknown, e.g. unknown command
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The error refers to a script step parameter
        /// </summary>
        StepParameter = 1,

        /// <summary>
        /// The error refers to the path of the symbol of a script step
        /// </summary>
        SymbolPath = 2,

        /// <summary>
        /// The error refers to the time of a script element
        /// </summary>
        Time = 3
    }
    
    ///  <summary>
    /// Name of the separation method stage
    /// </summary>
    public static class SeparationMethodStage
    {
        /// <summary>
        /// The Instrument Setup stage as it is displayed in the method designer
        /// </summary>
        public const string InstrumentSetup = "InstrumentSetup";

        /// <summary>
        /// The Equilibration stage as it is displayed in the method designer
        /// </summary>
        public const string Equilibration = "Equilibration";

        /// <summary>
        /// The inject preparation stage as it is displayed in the method designer
        /// </summary>
        public const string InjectPreparation = "InjectPreparation";

        /// <summary>
        /// The Inject stage as it is displayed in the method designer
        /// </summary>
        public const string Inject = "Inject";

        /// <summary>
        ///  The Start Run stage as it is displayed in the method designer
        /// </summary>
        public const string StartRun = "StartRun";

        /// <summary>
        /// The Run stage as it is displayed in the method designer
        /// </summary>
        public const string Run = "Run";

        /// <summary>
        /// The Stop Run stage as it is displayed in the method designer
        /// </summary>
        public const string StopRun = "StopRun";

        /// <summary>
        /// The Post Run stage as it is displayed in the method designer
        /// </summary>
        public const string PostRun = "PostRun";
    }

    /// <summary>
    /// Stage names for online control scripts, the counterpart of SeparationMethodStage.
    /// </summary>
    public static class OnlineControlStage
    {
        public const string ImmediateCommands = "ImmediateCommands";

        /// <summary>
        /// The string value is TimeTableCommands, without the d of the member name; compare with
        /// this constant rather than with a literal built from the name.
        /// </summary>
        public const string TimeTabledCommands = "TimeTableCommands";
    }

    /// <summary>
    /// Members take implicit values from zero by position, so inserting or reordering renumbers
    /// those that follow. IfBlock, If, ElseIf, Else and While hold nested steps in IStep.Steps.
    /// </summary>
    public enum StepType
    {
        PropertyStep,
        CommandStep,
        UnresolvedStep,
        Comment,
        IfBlock,
        If,
        ElseIf,
        Else,
        While,
        Trigger
    }
}
