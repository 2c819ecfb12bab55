using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Interface for a single component. Component instances are always owned by their channel.
    /// </summary>
    public interface IComponent
    {
        /// <summary>
        /// A unique identifier of type <see cref="Guid"/> to identify this <see cref="IComponent"/> 
        /// within the defining processing method.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Gets the <see cref="IComponent"/> name.
        /// </summary>
        IStringValue Name { get; }

        /// <summary>
        /// Gets the associated comment of this <see cref="IComponent"/>.
        /// </summary>
        IStringValue Comment { get; }

        /// <summary>
        /// Gets the channel the component belongs to.
        /// </summary>
        IStringValue Channel { get; }

        /// <summary>
        /// Gets the <see cref="IRetentionTimeSettings"/> instance of this component.
        /// </summary>
        IRetentionTimeSettings RetentionTimeSettings { get; }

        /// <summary>
        /// Gets the custom fields read-only collection.
        /// </summary>
        /// <remarks>
        /// NOTE: Custom fields are writable, but its collection is readonly.
        /// You cannot remove, add nor replace any item of this collection.
        /// Thus, you may change property 'Value' of individual fields only.
        /// </remarks>
        ICustomFieldCollection CustomFields { get; }

        /// <summary>
        /// Gets the concentration levels.
        /// </summary>
        IConcentrationLevelCollection ConcentrationLevels { get; }
    }
}
