using System;
using System.Linq.Expressions;

namespace Brimerel.Chromeleon.Sdk.Utilities
{
	/// <summary>
	/// Helper for property changed and property changing events.
	/// </summary>
	internal class NotifyHelper
	{
		/// <summary>
		/// Gets or sets notification type, which is either <see cref="NotificationType.PropertyChanging"/>
		/// or <see cref="NotificationType.PropertyChanged"/>.
		/// </summary>
		public NotificationType Type { get; set; }

		/// <summary>
		/// Gets or sets the item involved in notification, which is the modified or modifying item.
		/// </summary>
		public object Item { get; set; }

		/// <summary>
		/// Gets or sets the name of the property changing.
		/// </summary>
		public string PropertyName { get; set; }

		/// <summary>
		/// Checks if the specified property has been notified changed.
		/// </summary>
		/// <typeparam name="T">Type of the property.</typeparam>
		/// <param name="expression">Property to check.</param>
		/// <returns>Boolean value</returns>
		public bool CheckProperty<T>(Expression<Func<T>> expression)
		{
			if (expression == null)
				throw new ArgumentNullException("expression");

			// Only a direct member access such as () => Name is supported; a method call or other
			// body leaves me null and the next line throws.
			var me = expression.Body as MemberExpression;
			// The match ignores case, so "name" and "Name" both count as the notified property.
			return string.Equals(PropertyName, me.Member.Name, StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
