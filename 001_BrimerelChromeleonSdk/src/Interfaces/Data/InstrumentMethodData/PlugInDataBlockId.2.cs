using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodData
{
	/// <summary>
	/// The unique identifier of a plug-in data block.
	/// </summary>
	public class PlugInDataBlockId
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PlugInDataBlockId"/> class.
		/// </summary>
		/// <param name="driverId">The id of the driver or jindex.</param>
		/// <param name="symbolName">The name of the next higher data block.</param>
		/// <param name="dataTypeId">Identification of the data type of this block.</param>
		public PlugInDataBlockId(string driverId, string symbolName, string dataTypeId)
		{
			DataTypeId = dataTypeId;
			SymbolName = symbolName;
			DriverId = driverId;
		}

		/// <summary>
		/// Gets the driver id or jindex of the data block.
		/// </summary>
		public string DriverId { get; private set; }

		/// <summary>
		/// Gets the data type of the data block.
		/// </summary>
		public string DataTypeId { get; private set; }

		/// <summary>
		/// Gets the method symbol of the data block.
		/// </summary>
		public string SymbolName { get; private set; }

		/// <summary>
		/// Returns the name/value representation of the current object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Format("DriverId={0}; DataTypeId={1}; SymbolName={2}", DriverId, DataTypeId, SymbolName);
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// Strings are compared with the invariant-culture comparer, not ordinal; nulls in
			// matching positions count as equal.
			var blockId = obj as PlugInDataBlockId;
			if (blockId == null) return false;

			var comparer = StringComparer.InvariantCulture;
			return comparer.Equals(DriverId, blockId.DriverId) && comparer.Equals(SymbolName, blockId.SymbolName) &&
				   comparer.Equals(DataTypeId, blockId.DataTypeId);
		}

		/// <summary>
		/// The hash function.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Null parts contribute zero, and addition makes the hash independent of which field
			// holds which value, which is allowed since equality still checks each field.
			var hash = 0;
			if (DriverId != null)
			{
				hash += DriverId.GetHashCode();
			}
			if (DataTypeId != null)
			{
				hash += DataTypeId.GetHashCode();
			}
			if (SymbolName != null)
			{
				hash += SymbolName.GetHashCode();
			}
			return hash;
		}
	}
}
