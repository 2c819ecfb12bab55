using Dionex.Chromeleon.Data;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// Provides a concrete implementation of a generic data item
	/// </summary>
	internal class GenericDataItem : DataItem<IDataItem>
	{
	    public GenericDataItem(IDataItem adaptee)
	    {
            // Initialization goes through the base Initialize method rather than a base
            // constructor argument.
            base.Initialize(adaptee);
	    }
	}
}
