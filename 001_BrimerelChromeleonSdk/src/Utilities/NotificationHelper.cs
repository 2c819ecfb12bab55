using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Properties;

namespace Brimerel.Chromeleon.Sdk.Utilities
{
    /// <summary>
    /// Class to help implement INotifyPropertyChanged implementations and notifications
    /// of child and list properties
    /// </summary>
    internal class NotificationHelper : IPropertyNotifications
    {
        #region Fields
        /// <summary>
        /// Each entry links a hooked child or list to the parent property name its notices are
        /// forwarded as. The list is created on first use.
        /// </summary>
        private List<NotifyHelper> m_NotifyHelpers;
        #endregion
        #region Constructors
        /// <summary>
        /// Constructor for the NotificationHelper class
        /// </summary>
        public NotificationHelper()
        {
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gets the list of NotifyHelpers
        /// </summary>
        private List<NotifyHelper> NotifyHelpers
        {
            get
            {
                // Created lazily, so a helper that never hooks a child never allocates the list.
                if (m_NotifyHelpers == null)
                {
                    m_NotifyHelpers = new List<NotifyHelper>();
                }
                return m_NotifyHelpers;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Hooks up notification on a child item
        /// </summary>
        /// <typeparam name="TValue">The type of value</typeparam>
        /// <param name="item">The child item that will notify</param>
        /// <param name="expression">The name of the child property. This parameter is just used for look up.</param>
        public void HookChildPropertyNotification<TValue>(TValue item, Expression<Func<TValue>> expression)
        {
            // The expression must be a plain member access such as () => Child. Anything else
            // throws SdkException. Only the member name is read; the lambda is never compiled or
            // run.
            MemberExpression memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new SdkException(Resources.InternalError);
            }
            string propName = memberExpression.Member.Name;
            // A null item, or one without IPropertyNotifications, is skipped silently: nothing is
            // subscribed and nothing is recorded.
            IPropertyNotifications childNotify = item as IPropertyNotifications;
            if (childNotify != null)
            {
                childNotify.PropertyChanging += OnChildPropertyChanging;
                childNotify.PropertyChanged += OnChildPropertyChanged;
                // Names match ignoring case, so "Child" and "child" share one entry. If an entry
                // already exists, it and its item are kept.
                NotifyHelper notifyHelper = NotifyHelpers.FirstOrDefault(helper => string.Equals(propName, helper.PropertyName, StringComparison.InvariantCultureIgnoreCase));
                if (notifyHelper == null)
                {
                    NotifyHelper helper = new NotifyHelper { Item = item, PropertyName = propName };
                    NotifyHelpers.Add(helper);
                }
            }
        }
        /// <summary>
        /// Unhooks notification on a child item
        /// </summary>
        /// <typeparam name="TValue">The type of value</typeparam>
        /// <param name="item">The child item that will notify</param>
        /// <param name="expression">The name of the child property. This parameter is just used for look up.</param>
        public void UnHookChildPropertyNotification<TValue>(TValue item, Expression<Func<TValue>> expression)
        {
            MemberExpression memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new SdkException(Resources.InternalError);
            }
            string propName = memberExpression.Member.Name;
            // Only items that implement IPropertyNotifications reach the removal below.
            IPropertyNotifications childNotify = item as IPropertyNotifications;
            if (childNotify != null)
            {
                childNotify.PropertyChanging -= OnChildPropertyChanging;
                childNotify.PropertyChanged -= OnChildPropertyChanged;
                // The entry is found by name, not by item, so the entry for this name is removed
                // whatever item it holds.
                NotifyHelper notifyHelper = NotifyHelpers.FirstOrDefault(helper => string.Equals(propName, helper.PropertyName, StringComparison.InvariantCultureIgnoreCase));
                if (notifyHelper != null)
                {
                    NotifyHelpers.Remove(notifyHelper);
                }
            }
        }
        /// <summary>
        /// Hooks up list notification on a child item
        /// </summary>
        /// <typeparam name="TValue">The type of value</typeparam>
        /// <param name="item">The child item that will notify</param>
        /// <param name="expression">The name of the child property. This parameter is just used for look up.</param>
        public void HookListNotification<TValue, TProp>(TValue item, Expression<Func<TProp>> expression)
        {
            // Only the member name is used, which is why the list type TValue and the property
            // type TProp may differ.
            MemberExpression memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new SdkException(Resources.InternalError);
            }
            string propName = memberExpression.Member.Name;
            // The item must implement IListNotifications to be hooked; otherwise the call does
            // nothing.
            IListNotifications listNotify = item as IListNotifications;
            if (listNotify != null)
            {
                listNotify.ListChanging += OnListChanging;
                listNotify.ListChanged += OnListChanged;
                NotifyHelper notifyHelper = NotifyHelpers.FirstOrDefault(helper => string.Equals(propName, helper.PropertyName, StringComparison.InvariantCultureIgnoreCase));
                if (notifyHelper == null)
                {
                    NotifyHelper helper = new NotifyHelper { Item = item, PropertyName = propName };
                    NotifyHelpers.Add(helper);
                }
            }
        }
        /// <summary>
        /// Unhooks list notification on a child item
        /// </summary>
        /// <typeparam name="TValue">The type of value</typeparam>
        /// <param name="item">The child item that will notify</param>
        /// <param name="expression">The name of the child property. This parameter is just used for look up.</param>
        public void UnHookListNotification<TValue, TProp>(TValue item, Expression<Func<TProp>> expression)
        {
            MemberExpression memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new SdkException(Resources.InternalError);
            }
            string propName = memberExpression.Member.Name;
            IListNotifications listNotify = item as IListNotifications;
            if (listNotify != null)
            {
                listNotify.ListChanging -= OnListChanging;
                listNotify.ListChanged -= OnListChanged;
                // As with child properties, the entry is removed by name only.
                NotifyHelper notifyHelper = NotifyHelpers.FirstOrDefault(helper => string.Equals(propName, helper.PropertyName, StringComparison.InvariantCultureIgnoreCase));
                if (notifyHelper != null)
                {
                    NotifyHelpers.Remove(notifyHelper);
                }
            }
        }

        /// <summary>
        /// Invokes the PropertyChanged event
        /// </summary>
        protected virtual void NotifyPropertyChanged(string info)
        {
            // With no subscribers, no event args are created.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Invokes the PropertyChanging event
        /// </summary>
        protected virtual void NotifyPropertyChanging(string info)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(info));
            }
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            // The sender is matched by reference (object ==), and the first entry holding that
            // same instance wins. Notices from senders with no entry are dropped.
            NotifyHelper notifyHelper = NotifyHelpers.FirstOrDefault(helper => (helper.Item == sender));
            if (notifyHelper != null)
            {
                // The list's change details are not passed on. Listeners see a change of the
                // parent property as a whole, raised with this helper as sender.
                NotifyPropertyChanged(notifyHelper.PropertyName);
            }
        }

        private void OnListChanging(object sender, ListChangingEventArgs e)
        {
            NotifyHelper notifyHelper = NotifyHelpers.FirstOrDefault(helper => (helper.Item == sender));
            if (notifyHelper != null)
            {
                NotifyPropertyChanging(notifyHelper.PropertyName);
            }
        }

        /// <summary>
        /// The child's own PropertyName is ignored. Any change inside the child is reported as a
        /// change of the parent property that holds it.
        /// </summary>
        private void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyHelper notifyHelper = NotifyHelpers.FirstOrDefault(helper => (helper.Item == sender));
            if (notifyHelper != null)
            {
                NotifyPropertyChanged(notifyHelper.PropertyName);
            }
        }

        private void OnChildPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Forwarded before the child changes, so parent listeners can still read the old
            // value.
            NotifyHelper notifyHelper = NotifyHelpers.FirstOrDefault(helper => (helper.Item == sender));
            if (notifyHelper != null)
            {
                NotifyPropertyChanging(notifyHelper.PropertyName);
            }
        }
        #endregion

        #region IPropertyNotifications Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Occurs when a property is changing.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        #endregion
    }
}
