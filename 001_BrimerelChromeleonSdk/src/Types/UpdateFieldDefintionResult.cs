/*
 * Records whether a field-definition update succeeded; it starts as a success, and each SetError
 * call overwrites both properties.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Types;

namespace Brimerel.Chromeleon.Sdk.Types
{
    internal class UpdateFieldDefintionResult : IUpdateFieldDefinitionResult
    {
        public UpdateFieldDefintionResult()
        {
            Successful = true;
            ErrorMessage = null;
        }

        public void SetError(string errorMessage)
        {
            // A null or empty message resets the result to success, so SetError("") clears an
            // earlier failure.
            if (string.IsNullOrEmpty(errorMessage))
            {
                Successful = true;
                ErrorMessage = null;
            }
            else
            {
                Successful = false;
                ErrorMessage = errorMessage;
            }
        }

        public bool Successful { get; private set; }

        public string ErrorMessage { get; private set; }
    }
}
