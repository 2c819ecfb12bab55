/*
 * Exposes a formattable method data block through the SDK's formatted plug-in data interface; each
 * getter reads the type display names or formatted XML straight from the wrapped block on every
 * call.
 */
using Dionex.Chromeleon.InstrumentMethod.Interfaces.FormattedData;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodData;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodData
{
	internal class FormattedPlugInData : AdapterItem<IFormattableMethodDataBlock>, IFormattedPlugInData
	{
		public FormattedPlugInData(IFormattableMethodDataBlock adaptee)
			: base(adaptee)
		{
		}

		public string TypeLongDisplayName
		{
			get { return Adaptee.TypeLongDisplayName; }
		}

		public string TypeShortDisplayName
		{
			get { return Adaptee.TypeShortDisplayName; }
		}

		public string FormattedXmlData
		{
			get { return Adaptee.FormattedXmlData; }
		}
	}
}
