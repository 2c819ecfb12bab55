using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodData
{
    /// <summary>
    /// Uniquely identifies a plug-in data block.
    /// </summary>
    public class PlugInDataBlockId
    {
        /// <summary>
        /// Initializes an instance of PlugInDataBlockId with the given parameter.
        /// </summary>
        /// <param name="driverId">Unique plug-in identifier</param>
        /// <param name="symbolName">Method script symbol name</param>
        /// <param name="dataTypeId">Method script data type identifier</param>
        public PlugInDataBlockId(string driverId, string symbolName, string dataTypeId)
        {
            // None of the three parts is checked; null parts are allowed, and Equals and
            // GetHashCode handle them.
            DataTypeId = dataTypeId;
            SymbolName = symbolName;
            DriverId = driverId;
        }

        /// <summary>
        /// Initializes an instance of PlugInDataBlockId from the host's id of a plug-in data block.
        /// </summary>
        /// <param name="cmId">The host's data block id.</param>
        internal PlugInDataBlockId(Dionex.Chromeleon.InstrumentMethod.Interfaces.DataBlocks.DataBlockId cmId)
            : this(cmId.DriverId, cmId.SymbolName, cmId.DataTypeId)
        {
        }

        /// <summary>
        /// Creates the host's id of the plug-in data block.
        /// </summary>
        /// <returns>The host's data block id with the same parts.</returns>
        internal Dionex.Chromeleon.InstrumentMethod.Interfaces.DataBlocks.DataBlockId CreateCmId()
        {
            return new Dionex.Chromeleon.InstrumentMethod.Interfaces.DataBlocks.DataBlockId(DriverId, SymbolName, DataTypeId);
        }

        /// <summary>
        /// Gets the unique plug-in identifier.
        /// </summary>
        public string DriverId { get; private set; }

        /// <summary>
        /// Gets the data type identifier.
        /// </summary>
        public string DataTypeId { get; private set; }

        /// <summary>
        /// Gets the method script symbol name.
        /// </summary>
        public string SymbolName { get; private set; }

        /// <summary>
        /// Returns a text representation of the PlugInDataBlockId.
        /// </summary>
        /// <returns>A string containing the properties of the PlugInDataBlockId.</returns>
        public override string ToString()
        {
            // Writes the fields in a fixed order: DriverId, DataTypeId, SymbolName.
            return string.Format("DriverId=" + DriverId + "; DataTypeId=" + DataTypeId + "; SymbolName=" + SymbolName);
        }

        /// <summary>
        /// Determines whether two PlugInDataBlockId objects have the same value.
        /// </summary>
        /// <param name="obj">The object to compare against.</param>
        /// <returns>true if the objects are equal, false otherwise.</returns>
        public override bool Equals(Object obj)
        {
            PlugInDataBlockId objToCompareTo = obj as PlugInDataBlockId;

            // False for null and for objects that are not PlugInDataBlockId or a subclass of it.
            if (objToCompareTo == null)
            {
                return false;
            }
            // All three parts must match under invariant-culture comparison; two null parts count
            // as equal.
            return StringComparer.InvariantCulture.Equals(DriverId, objToCompareTo.DriverId)
                && StringComparer.InvariantCulture.Equals(SymbolName, objToCompareTo.SymbolName)
                && StringComparer.InvariantCulture.Equals(DataTypeId, objToCompareTo.DataTypeId);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // Sums the parts' hash codes, so equal strings in swapped fields give the same hash;
            // null parts add nothing, and the sum wraps on overflow in an unchecked context.
            int hash = 0;

            if (DriverId != null)
                hash += DriverId.GetHashCode();

            if (DataTypeId != null)
                hash += DataTypeId.GetHashCode();

            if (SymbolName != null)
                hash += SymbolName.GetHashCode();

            return hash;
        }
    }
}
