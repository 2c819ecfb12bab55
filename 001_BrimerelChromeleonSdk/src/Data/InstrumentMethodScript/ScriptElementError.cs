/*
 * Turns syntax node errors into script element errors, keeping only those whose node property maps
 * to a known location in the step.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using IMSyntaxError = Dionex.Chromeleon.InstrumentMethod.Interfaces.SyntaxNodeError;  
using IMSyntaxProperty = Dionex.Chromeleon.InstrumentMethod.Interfaces.SyntaxNodeProperty;
using ErrorLocation = Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript.ScriptElementErrorLocation;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
	/// <summary>
	/// As a struct, its default value has a null ScriptElement, which is how an unmapped error is
	/// marked invalid.
	/// </summary>
	internal struct ScriptElementError : IScriptElementError
	{
		public ScriptElementError(IScriptElement scriptElement, ErrorLocation location, string errorMessage)
			:this()
		{
			this.ScriptElement = scriptElement;
			this.Location = location;
			this.ErrorMessage = errorMessage;
		}

        internal bool IsValid
        {
            get { return ScriptElement != null; }
        }

		public IScriptElement ScriptElement { get; private set; }

		public ErrorLocation Location { get; private set; }

		public string ErrorMessage { get; private set; }

        private static ErrorLocation MapPropertyToErrorLocation(IMSyntaxProperty property)
        {
            switch (property)
            {
                // Block id and comment text errors map to Unknown and so are dropped by
                // CreateError.
                case IMSyntaxProperty.BlockID:
                case IMSyntaxProperty.CommentText:
                    return ErrorLocation.Unknown;
                // Errors on the parameter, its expression or the comment property are all reported
                // at the step parameter location.
                case IMSyntaxProperty.StepParameter:
                case IMSyntaxProperty.Expression:
                case IMSyntaxProperty.Comment:
                    return ErrorLocation.StepParameter;
                case IMSyntaxProperty.ScriptElement:
                    return ErrorLocation.SymbolPath;
                case IMSyntaxProperty.StepBegin:
                case IMSyntaxProperty.StepEnd:
                    return ErrorLocation.Time;
            default:
                return ErrorLocation.Unknown;
            }
        }

        public static ScriptElementError CreateError(IScriptElement element, IMSyntaxError cmError)
        {
            // For example, a StepEnd error maps to Time and yields a valid error with the node's
            // message, while a BlockID error yields the invalid default value.
            var location = MapPropertyToErrorLocation(cmError.Property);
            // Only return valid errors
            return location != ErrorLocation.Unknown
                            ? new ScriptElementError(element, location, cmError.Message)
                            : new ScriptElementError();
		}
	}
}
