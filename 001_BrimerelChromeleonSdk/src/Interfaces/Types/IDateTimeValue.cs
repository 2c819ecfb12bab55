using System;
namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// Value of a DateTime 
    /// </summary>
    public interface IDateTimeValue
    {
        /// <summary>
        /// A plain DateTime carries no offset; use IDateTimeOffsetValue where the offset matters.
        /// </summary>
        DateTime? Value { get; set; }

        ITypeDateTime CmType { get; }

        IValidationResult Validate(DateTime? value);
    }
}
