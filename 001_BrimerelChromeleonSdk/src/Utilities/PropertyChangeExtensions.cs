using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace Brimerel.Chromeleon.Sdk.Utilities
{
	/// <summary>
	/// Extension methods for <see cref="PropertyChanged"/> and <see cref="PropertyChanging"/> events.
	/// </summary>
	internal static class PropertyChangeExtensions
	{		
		/// <summary>
		/// Sets a property and raises the appropriate events if the value is different.
		/// </summary>
		/// <typeparam name="T">The property type.</typeparam>
		/// <param name="postHandler">The property changed event.</param>
		/// <param name="preHandler">The property changing event.</param>		
		/// <param name="newValue">The new value.</param>
		/// <param name="oldValueExpression">The old value. This is an expression.</param>
		/// <param name="setter">The delegate to set the value.</param>
		public static T SetPropertyValue<T>(this PropertyChangedEventHandler postHandler, PropertyChangingEventHandler preHandler, T newValue, Expression<Func<T>> oldValueExpression, Action<T> setter)
		{
			Func<T> oldValueCompiled = oldValueExpression.Compile();
			var oldValue = oldValueCompiled();
			// Equal values raise no events and skip the setter; two default values also count as
			// unchanged, so null to null is silent.
			if (((Equals(oldValue, default(T)) && Equals(newValue, default(T))) || (Equals(oldValue, newValue))))
				return newValue;

			// oldValueExpression must be a field or property read on a captured instance, as in ()
			// => m_Name; for a static member me.Expression is null and constValue.Value then
			// throws.
			var me = oldValueExpression.Body as MemberExpression;
			string propertyName = me.Member.Name;
			ConstantExpression constValue = me.Expression as ConstantExpression;
			// The event sender is the captured closure constant, taken from the expression rather
			// than passed in.
			object ownerInstance = constValue.Value;

			// Copying the handler to a local means a concurrent unsubscribe between the null check
			// and the call cannot cause a null call.
			var preChange = preHandler;
			if (preChange != null)
				preChange(ownerInstance, new PropertyChangingEventArgs(propertyName));

			// The order is changing event, then setter, then changed event, so handlers of the
			// changing event still see the old value.
			setter(newValue);
			
			var postChange = postHandler;
			if (postChange != null)
				postChange(ownerInstance, new PropertyChangedEventArgs(propertyName));

			return newValue;
		}

		public delegate void PropertyChangedHandler<T>(T sender);

		/// <summary>
		///	Subscribes to property change event notifications.
		/// </summary>
		internal static void SubscribeToChange<T>(this T objectThatNotifies, Expression<Func<object>> property, PropertyChangedHandler<T> handler) where T : INotifyPropertyChanged
		{
			// The expression is parsed each time the event fires, not once at subscription; the
			// handler stays attached for the life of objectThatNotifies.
			objectThatNotifies.PropertyChanged += delegate(object s, PropertyChangedEventArgs e)
			{
				var lambda = property as LambdaExpression;
				// A property of value type is boxed to object, which wraps the member access in a
				// Convert node; unwrapping it finds the MemberExpression.
				var memberExpression = lambda.Body is UnaryExpression ? (lambda.Body as UnaryExpression).Operand as MemberExpression : lambda.Body as MemberExpression;
				var propertyInfo = memberExpression.Member as PropertyInfo;
				// The match is case sensitive, unlike CheckProperty, and a null PropertyName
				// means all properties changed, so it always matches.
				if (e.PropertyName == null || e.PropertyName.Equals(propertyInfo.Name))
					handler(objectThatNotifies);
			};
		}

		/// <summary>
		/// Checks if the specified property has been notified changed.
		/// </summary>
		/// <typeparam name="T">Type of the property.</typeparam>
		/// <param name="args">PropertyChanging event args.</param>
		/// <param name="expression">Property to check.</param>
		/// <returns>Boolean value</returns>
		public static bool CheckProperty<T>(this PropertyChangingEventArgs args, Expression<Func<T>> expression)
		{
			if (expression == null)
				throw new ArgumentNullException("expression");

			// A body that is not a plain member access leaves me null and throws; the name match
			// ignores case.
			var me = expression.Body as MemberExpression;
			return string.Equals(args.PropertyName, me.Member.Name, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Checks if the specified property has been notified changed.
		/// </summary>
		/// <typeparam name="T">Type of the property.</typeparam>
		/// <param name="args">PropertyChanged event args.</param>
		/// <param name="expression">Property to check.</param>
		/// <returns>Boolean value</returns>
		public static bool CheckProperty<T>(this PropertyChangedEventArgs args, Expression<Func<T>> expression)
		{
			if (expression == null)
				throw new ArgumentNullException("expression");

			// A body that is not a plain member access leaves me null and throws; the name match
			// ignores case.
			var me = expression.Body as MemberExpression;
			return string.Equals(args.PropertyName, me.Member.Name, StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
