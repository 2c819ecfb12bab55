using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using CmTypes = Dionex.Chromeleon.Common.DataTypes;

namespace Brimerel.Chromeleon.Sdk.Types
{
    /// <summary>
    /// A class representing a Chromeleon client SDK ITypeString object for a Chromeleon client symbol.
    /// </summary>
    /// <seealso cref="ITypeString" />
    /// <remarks>
    /// Method overview:
    /// 1.     TypeName.
    /// </remarks>
    /// <seealso cref="AdapterItem{T}" />
    /// <seealso cref="ITypeString" />
    internal class TypeString : TypeAll, ITypeString
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TypeString" /> class.
        /// </summary>
        /// <param name="typeString">The CM adaptee.</param>
        public TypeString(CmTypes.ITypeString typeString) :
            base(typeString)
        {
        }

        /// <summary>
        /// Gets the type name.
        /// </summary>
        /// <value>The type name.</value>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        public override string TypeName
        {
            get
            {
                return Adaptee.TypeName;
            }
        }

        /// <summary>
        /// This is just a simple typesafe cast helper that works if object is an instance of ITypeString or if object is an instance of Symbol/StringProperty/StringParam and their Type-Member is an instance of ITypeString.
        /// </summary>
        /// <param name="obj">The object to cast.</param>
        /// <returns>The ITypeString object.</returns>
        internal static ITypeString GetType(object obj)
        {
            // Resolution is delegated to TypeAll. Objects whose type is not a string type give
            // null.
            var typeAll = TypeAll.GetType(obj);
            return typeAll as ITypeString;
        }
    }
}
