using Dionex.Chromeleon.Data;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// Provides a concrete implementation of a generic data item
	/// </summary>
	internal class GenericDataItem : DataItem<Dionex.Chromeleon.Data.IDataItem>
	{
	    public GenericDataItem(Dionex.Chromeleon.Data.IDataItem adaptee)
	    {
            // Initialization goes through the base Initialize method rather than a base
            // constructor argument.
            base.Initialize(adaptee);
	    }
	}
}
