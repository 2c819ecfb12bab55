using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// The expected retention time of a component and the window it is looked for in
	/// </summary>
	internal class RetentionTimeSettings : NotificationAdapterItem<Dionex.Chromeleon.Data.IRetention>, IRetentionTimeSettings
	{
		public RetentionTimeSettings(Component component, Dionex.Chromeleon.Data.IRetention adaptee)
			: base(adaptee)
		{
			Component = component;
		}

		/// <summary>
		/// Gets the component whose settings these are
		/// </summary>
		internal Component Component { get; private set; }

		public double? RetentionTime
		{
			get { return Adaptee.RetentionTime; }
			set { SetPropertyValue(value, () => RetentionTime, newValue => Adaptee.RetentionTime = newValue); }
		}

		public double? WindowWidth
		{
			get { return Adaptee.WindowWidth; }
			set { SetPropertyValue(value, () => WindowWidth, newValue => Adaptee.WindowWidth = newValue); }
		}
	}
}
