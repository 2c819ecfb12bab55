/*
 * Base for adapter items that raise PropertyChanging and PropertyChanged and pass on a child
 * object's changes as changes of the property holding it. The hook methods subscribe to a child's
 * list or property events and record a NotifyHelper that maps that child to a property name taken
 * from a lambda such as () => Foo. When a child raises an event, the handler finds the sender in
 * NotifyHelpers and raises this item's own event under the recorded name. SetPropertyValue raises
 * changing, runs the setter and then raises changed, but only when the value really differs. An
 * unhook call with the same item and expression detaches the handlers and drops the matching
 * helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Permissions;
using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Common
{
    internal abstract class NotificationAdapterItem<T> : AdapterItem<T>, IPropertyNotifications
    {
        /// <summary>
        /// Pairs each hooked child with the owning property name; created on first use by
        /// NotifyHelpers.
        /// </summary>
        private List<NotifyHelper> m_NotifyHelpers;

        protected NotificationAdapterItem(T adaptee)
            : base(adaptee)
        {
        }

        protected NotificationAdapterItem()
        {
        }

        protected List<NotifyHelper> NotifyHelpers
        {
            get
            {
                if (m_NotifyHelpers == null)
                {
                    m_NotifyHelpers = new List<NotifyHelper>();
                }
                return m_NotifyHelpers;
            }
        }

        /// <summary>
        /// The expression must be a plain member access, such as () =&gt; Samples, or an
        /// SdkException is thrown. A child that does not implement IListNotifications is silently
        /// ignored.
        /// </summary>
        protected void HookChildListNotification<TValue, TProp>(TValue item, Expression<Func<TProp>> expression)
        {
            var memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new SdkException(Resources.InternalError);
            }
            var propName = memberExpression.Member.Name;
            var notification = item as IListNotifications;
            if (notification != null)
            {
                notification.ListChanging += OnChildListChanging;
                notification.ListChanged += OnChildListChanged;
                // Names are matched case-insensitively and regardless of notification type. If a
                // helper with this name already exists, the list is left as it is, but the
                // handlers are still subscribed.
                var helper = NotifyHelpers.FirstOrDefault(h => String.Equals(propName, h.PropertyName, StringComparison.InvariantCultureIgnoreCase));
                if (helper == null)
                {
                    helper = new NotifyHelper
                    {
                        Item = item,
                        PropertyName = propName,
                        Type = NotificationType.List
                    };
                    NotifyHelpers.Add(helper);
                }
            }
        }

        /// <summary>
        /// Needs the same item instance that was hooked, because delegate removal and the later
        /// sender lookup both rely on that object.
        /// </summary>
        protected void UnHookChildListNotification<TValue, TProp>(TValue item, Expression<Func<TProp>> expression)
        {
            var memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new SdkException(Resources.InternalError);
            }
            var propName = memberExpression.Member.Name;
            var notification = item as IListNotifications;
            if (notification != null)
            {
                notification.ListChanging -= OnChildListChanging;
                notification.ListChanged -= OnChildListChanged;
                // Only a helper that was recorded as a list helper is removed; a property helper
                // with the same name stays.
                var helper = NotifyHelpers.FirstOrDefault(h => String.Equals(propName, h.PropertyName, StringComparison.InvariantCultureIgnoreCase)
                    && h.Type == NotificationType.List);
                if (helper != null)
                {
                    NotifyHelpers.Remove(helper);
                }
            }
        }

        /// <summary>
        /// Lets a handler test whether a reported name refers to a given property. A null or empty
        /// name gives false, and the comparison ignores case.
        /// </summary>
        protected bool CheckPropertyName<TProp>(string propertyName, Expression<Func<TProp>> expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }
            if (String.IsNullOrEmpty(propertyName))
            {
                return false;
            }
            var memberExpression = expression.Body as MemberExpression;
            var propName = memberExpression.Member.Name;
            return String.Equals(propName, propertyName, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Works like HookChildListNotification but for children that implement
        /// IPropertyNotifications. The helper is marked as a property helper so that
        /// UnHookChildPropertyNotification removes only helpers of that type.
        /// </summary>
        protected void HookChildPropertyNotification<TValue>(TValue item, Expression<Func<TValue>> expression)
        {
            var memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new SdkException(Resources.InternalError);
            }
            var propName = memberExpression.Member.Name;
            var notification = item as IPropertyNotifications;
            if (notification != null)
            {
                notification.PropertyChanging += OnChildPropertyChanging;
                notification.PropertyChanged += OnChildPropertyChanged;
                var helper = NotifyHelpers.FirstOrDefault(h => String.Equals(propName, h.PropertyName, StringComparison.InvariantCultureIgnoreCase));
                if (helper == null)
                {
                    helper = new NotifyHelper
                    {
                        Item = item,
                        PropertyName = propName,
                        Type = NotificationType.Property
                    };
                    NotifyHelpers.Add(helper);
                }
            }
        }

        protected void UnHookChildPropertyNotification<TValue>(TValue item, Expression<Func<TValue>> expression)
        {
            var memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new SdkException(Resources.InternalError);
            }
            var propName = memberExpression.Member.Name;
            var notification = item as IPropertyNotifications;
            if (notification != null)
            {
                notification.PropertyChanging -= OnChildPropertyChanging;
                notification.PropertyChanged -= OnChildPropertyChanged;
                var helper = NotifyHelpers.FirstOrDefault(h => String.Equals(propName, h.PropertyName, StringComparison.InvariantCultureIgnoreCase)
                    && h.Type == NotificationType.Property);
                if (helper != null)
                {
                    NotifyHelpers.Remove(helper);
                }
            }
        }

        /// <summary>
        /// The expression is compiled on every call to read the current value, and its member name
        /// becomes the notified property name. For example, if the old value is 3 and the new value
        /// is 5, the steps are PropertyChanging("Foo"), setter(5) and PropertyChanged("Foo"). If
        /// both values are 3, or both are null, nothing is raised and the setter is not called.
        /// </summary>
        protected void SetPropertyValue<TValue>(TValue newValue, Expression<Func<TValue>> oldValueExpression, Action<TValue> setter)
        {
            var oldValueFunc = oldValueExpression.Compile();
            var oldValue = oldValueFunc();
            // Consider null values equal.
            if ((Equals(oldValue, default(TValue)) && Equals(newValue, default(TValue)))
                || Equals(oldValue, newValue))
            {
                // Don't notify if nothing has changed
                return;
            }
            // The member-access check runs only after the equality test. An expression that is not
            // a member access therefore throws only when the value actually changes.
            var memberExpression = oldValueExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new SdkException(Resources.InternalError);
            }
            var propName = memberExpression.Member.Name;
            NotifyPropertyChanging(propName);
            setter(newValue);
            NotifyPropertyChanged(propName);
        }

        /// <summary>
        /// The sender is matched to a helper by reference, and the first match wins. The child's
        /// event arguments are not passed on; listeners see only the owning property name.
        /// </summary>
        protected virtual void OnChildListChanged(object sender, ListChangedEventArgs e)
        {
            var notifyHelper = NotifyHelpers.FirstOrDefault(helper => helper.Item == sender);
            if (notifyHelper != null)
            {
                NotifyPropertyChanged(notifyHelper.PropertyName);
            }
        }

        /// <summary>
        /// The changing handlers mirror the changed handlers. A parent listener therefore gets
        /// Changing before the child's change and Changed after it, both under the same property
        /// name.
        /// </summary>
        protected virtual void OnChildListChanging(object sender, ListChangingEventArgs e)
        {
            var notifyHelper = NotifyHelpers.FirstOrDefault(helper => helper.Item == sender);
            if (notifyHelper != null)
            {
                NotifyPropertyChanging(notifyHelper.PropertyName);
            }
        }

        protected virtual void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var notifyHelper = NotifyHelpers.FirstOrDefault(helper => helper.Item == sender);
            if (notifyHelper != null)
            {
                NotifyPropertyChanged(notifyHelper.PropertyName);
            }
        }

        protected virtual void OnChildPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            var notifyHelper = NotifyHelpers.FirstOrDefault(helper => helper.Item == sender);
            if (notifyHelper != null)
            {
                NotifyPropertyChanging(notifyHelper.PropertyName);
            }
        }

        #region IPropertyNotifications Members

        /// <summary>
        /// The event's backing field is excluded from serialization, so subscribers are not
        /// serialized together with the item.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged(String info)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }

        [field: NonSerialized]
        public event PropertyChangingEventHandler PropertyChanging;

        protected virtual void NotifyPropertyChanging(String info)
        {
            var handler = PropertyChanging;
            if (handler != null)
            {
                handler(this, new PropertyChangingEventArgs(info));
            }
        }

        #endregion
    }
}
