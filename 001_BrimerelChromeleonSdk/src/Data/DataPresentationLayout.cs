using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// A data presentation layout (a view setting) kept in a data vault, folder, sequence or query
	/// </summary>
	internal class DataPresentationLayout : DataItem<Dionex.Chromeleon.Data.IDataPresentationLayout>, IDataPresentationLayout
	{
		public DataPresentationLayout(Dionex.Chromeleon.Data.IDataPresentationLayout adaptee)
		{
			Initialize(adaptee);
		}
	}
}
