namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Defines the names of the stages of the separation part of an instrument method script.
    /// </summary>
    [ComVisible(true)]
    [Guid("3BD0FA90-AF2A-4FA8-A4EA-9A321F38ED1D")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static class SeparationStage
    {
        /// <summary>
        /// The name of the instrument setup stage.
        /// </summary>
        public const string InstrumentSetup = "InstrumentSetup";
    }
}
