// Stand-in for the host's data layer (Dionex.Chromeleon.Data): the data items of an in-memory data vault
// server (data vaults, folders, sequences, injections, processing methods, workflows, queries and the
// items kept beside them), their child collections, locks, transactions, creation and update log entries
// and item audit trail. DataSourceManager (DataServer.cs) holds the servers and resolves item URLs.
namespace Dionex.Chromeleon.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Transactions;
    using Dionex.Chromeleon.Common.UserManagement.Data;
    using Dionex.Chromeleon.Common.UserManagement.Logon;

    public enum CopyOptions { CopyCurrentOnly, CopyDataPlusDescendants }

    public enum DisposeReason { Reload, Rollback, Revert, Shutdown }

    public enum ItemOperation { Unknown, Create, Modify, Rename, Move, Copy, Delete, Restore }

    public enum ParentChildRelationType { Static, Dynamic }

    /// <summary>A refusal of the data layer (a locked item, a name taken, an item that is gone).</summary>
    public class DataLayerException : Exception
    {
        public DataLayerException(string message) : base(message) { }
    }

    public class DisposeEventArgs : EventArgs
    {
        public DisposeEventArgs(DisposeReason reason) { Reason = reason; }

        public DisposeReason Reason { get; private set; }
    }

    public class DataItemCommittingEventArgs : EventArgs
    {
    }

    public interface ITransactionLogEntry
    {
        IIdentity User { get; }
        DateTime Time { get; }
        string Comment { get; }
    }

    public class TransactionLogEntry : ITransactionLogEntry
    {
        public TransactionLogEntry(IIdentity user, DateTime time, string comment)
        {
            User = user;
            Time = time;
            Comment = comment;
        }

        public IIdentity User { get; private set; }
        public DateTime Time { get; private set; }
        public string Comment { get; private set; }

        /// <summary>An entry for the logged-on user, now, with the comment of the ambient transaction.</summary>
        public static TransactionLogEntry Create()
        {
            var user = LogonData.IsLoggedOn ? LogonData.FindFullUserData(LogonData.LoggedOnUserName) : null;
            return new TransactionLogEntry(user, DateTime.UtcNow, TransactionComments.GetComment(Transaction.Current));
        }
    }

    public interface IItemAuditTrailEntry
    {
        int Number { get; }
        ITransactionLogEntry TransactionLogEntry { get; }
        ItemOperation Operation { get; }
        string Description { get; }
        Type ItemType { get; }
        string RelativePath { get; }
    }

    public class ItemAuditTrailEntry : IItemAuditTrailEntry
    {
        public int Number { get; set; }
        public ITransactionLogEntry TransactionLogEntry { get; set; }
        public ItemOperation Operation { get; set; }
        public string Description { get; set; }
        public Type ItemType { get; set; }
        public string RelativePath { get; set; }
    }

    public interface IRedirectInfo
    {
        Uri RedirectUrl { get; }
        Uri OriginalUrl { get; }
        IIdentity User { get; }
        Version OriginalDataVaultSchemaVersion { get; }
    }

    /// <summary>Comments given to transactions; changes made in a transaction log its comment.</summary>
    public static class TransactionComments
    {
        private static readonly Dictionary<string, string> s_Comments = new Dictionary<string, string>();

        public static void SetComment(Transaction transaction, string comment)
        {
            if (transaction == null) throw new ArgumentNullException("transaction");
            lock (s_Comments)
            {
                s_Comments[transaction.TransactionInformation.LocalIdentifier] = comment;
            }
        }

        public static string GetComment(Transaction transaction)
        {
            string comment = null;
            if (transaction != null)
            {
                lock (s_Comments)
                {
                    s_Comments.TryGetValue(transaction.TransactionInformation.LocalIdentifier, out comment);
                }
            }
            return comment;
        }
    }

    public interface IDataItem
    {
        Guid Id { get; }
        string Name { get; set; }
        Uri Url { get; }
        IParentItem Parent { get; set; }
        IDataSource DataSource { get; }
        bool Locked { get; set; }
        IDataItem TopLockingItem { get; }
        bool Deleted { get; }
        long VersionTransactionNumber { get; }
        ITransactionLogEntry CreationLogEntry { get; }
        ITransactionLogEntry LastUpdateLogEntry { get; }
        ReadOnlyCollection<IItemAuditTrailEntry> ItemAuditTrail { get; }
        IRedirectInfo RedirectInfo { get; }
        Transaction Transaction { get; }
        bool IsVersioned();
        void Reload();
        void Delete();
        void CopyTo(IParentItem parent, string name, CopyOptions options);
        event EventHandler<DisposeEventArgs> DataDisposing;
        event EventHandler<DisposeEventArgs> DataDisposed;
        event EventHandler<DataItemCommittingEventArgs> Committing;
    }

    public interface IParentItem : IDataItem
    {
        IChildCollection Children { get; }
    }

    /// <summary>Every kind of item a parent holds, in the parent's fixed order of typed lists.</summary>
    public interface IChildCollection : IList<IDataItem>
    {
    }

    public interface IItemList<T> : IEnumerable<T>
    {
        int Count { get; }
        T this[int index] { get; }
    }

    public abstract class ItemList
    {
        public abstract int Count { get; }

        public abstract Type ItemType { get; }

        internal abstract IEnumerable<DataItem> Items { get; }

        internal abstract void InsertItem(int index, DataItem item);

        internal abstract bool RemoveItem(DataItem item);
    }

    /// <summary>The children of one kind; adding or removing goes through the owner (parent, name, lock checks).</summary>
    public class ItemList<T> : ItemList, IItemList<T>, IList<T> where T : class, IDataItem
    {
        private readonly List<T> m_Items = new List<T>();

        public ItemList(DataItem owner)
        {
            Owner = owner;
        }

        public DataItem Owner { get; private set; }

        public override int Count { get { return m_Items.Count; } }

        public override Type ItemType { get { return typeof(T); } }

        internal override IEnumerable<DataItem> Items { get { return m_Items.Cast<DataItem>(); } }

        public T this[int index]
        {
            get { return m_Items[index]; }
            set
            {
                RemoveAt(index);
                Insert(index, value);
            }
        }

        public bool IsReadOnly { get { return Owner.Locked; } }

        public bool ContainsKey(string name)
        {
            return m_Items.Any(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public T this[string name]
        {
            get { return m_Items.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        internal override void InsertItem(int index, DataItem item) { m_Items.Insert(index, (T)(object)item); }

        internal override bool RemoveItem(DataItem item) { return m_Items.Remove((T)(object)item); }

        public void Add(T item) { Insert(m_Items.Count, item); }

        public void Insert(int index, T item) { Owner.AttachChild((DataItem)(object)item, this, index); }

        public bool Remove(T item)
        {
            if (!m_Items.Contains(item)) return false;
            ((DataItem)(object)item).Delete();
            return true;
        }

        public void RemoveAt(int index) { Remove(m_Items[index]); }

        public void Clear()
        {
            foreach (var item in m_Items.ToList()) Remove(item);
        }

        public bool Contains(T item) { return m_Items.Contains(item); }

        public int IndexOf(T item) { return m_Items.IndexOf(item); }

        public void CopyTo(T[] array, int arrayIndex) { m_Items.CopyTo(array, arrayIndex); }

        public IEnumerator<T> GetEnumerator() { return m_Items.ToList().GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>The typed lists of a parent seen as one flat list.</summary>
    public class ChildCollection : IChildCollection
    {
        private readonly DataItem m_Owner;

        public ChildCollection(DataItem owner, params ItemList[] lists)
        {
            m_Owner = owner;
            Lists = lists;
        }

        public IList<ItemList> Lists { get; private set; }

        public ItemList GetList(Type type, ParentChildRelationType relationType)
        {
            var interfaceType = Common.ItemTypeCollection.KnownTypes[type].InterfaceType;
            return Lists.FirstOrDefault(l => l.ItemType == interfaceType);
        }

        private ItemList ListFor(IDataItem item)
        {
            var list = Lists.FirstOrDefault(l => l.ItemType.IsInstanceOfType(item));
            if (list == null) throw new DataLayerException(string.Format("A {0} cannot hold a {1}.", m_Owner.GetType().Name, item.GetType().Name));
            return list;
        }

        private IEnumerable<DataItem> All { get { return Lists.SelectMany(l => l.Items); } }

        public int Count { get { return Lists.Sum(l => l.Count); } }

        public bool IsReadOnly { get { return m_Owner.Locked; } }

        public IDataItem this[int index]
        {
            get { return All.ElementAt(index); }
            set
            {
                RemoveAt(index);
                Insert(index, value);
            }
        }

        public int IndexOf(IDataItem item) { return All.ToList().IndexOf(item as DataItem); }

        public void Insert(int index, IDataItem item)
        {
            var list = ListFor(item);
            int before = 0;
            foreach (var l in Lists)
            {
                if (l == list) break;
                before += l.Count;
            }
            m_Owner.AttachChild((DataItem)item, list, Math.Max(0, Math.Min(index - before, list.Count)));
        }

        public void Add(IDataItem item) { m_Owner.AttachChild((DataItem)item, ListFor(item), ListFor(item).Count); }

        public void RemoveAt(int index) { Remove(this[index]); }

        public bool Remove(IDataItem item)
        {
            if (!Contains(item)) return false;
            item.Delete();
            return true;
        }

        public void Clear()
        {
            foreach (var item in All.ToList()) item.Delete();
        }

        public bool Contains(IDataItem item) { return All.Contains(item as DataItem); }

        public void CopyTo(IDataItem[] array, int arrayIndex) { All.Cast<IDataItem>().ToList().CopyTo(array, arrayIndex); }

        public IEnumerator<IDataItem> GetEnumerator() { return All.Cast<IDataItem>().ToList().GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// An item of the data vault server. Changes are kept at once; one made inside a System.Transactions
    /// transaction marks the item as in that transaction until it completes.
    /// </summary>
    public abstract partial class DataItem : IDataItem
    {
        private List<IItemAuditTrailEntry> m_AuditTrail = new List<IItemAuditTrailEntry>();
        private string m_Name;
        private bool m_Locked;
        private DataItem m_Parent;
        private Transaction m_Transaction;

        protected DataItem(string name)
        {
            Id = Guid.NewGuid();
            m_Name = name;
        }

        public Guid Id { get; internal set; }

        public string Name
        {
            get { return m_Name; }
            set
            {
                CheckName(value, m_Parent);
                var old = m_Name;
                Change(() => m_Name = value);
                Log(ItemOperation.Rename, string.Format("Renamed from {0} to {1}", old, value));
            }
        }

        public virtual Uri Url
        {
            get
            {
                var path = new List<string>();
                for (DataItem item = this; item != null && !(item is DataSourceHost); item = item.m_Parent)
                {
                    path.Insert(0, Uri.EscapeDataString(item.Name.ToUpperInvariant()));
                }
                var host = Host;
                return new Uri(string.Format("chrom://{0}/{1}", host == null ? string.Empty : host.Name.ToUpperInvariant(), string.Join("/", path)));
            }
        }

        public IParentItem Parent
        {
            get { return m_Parent as IParentItem; }
            set
            {
                var target = value as DataItem;
                if (target == null) throw new ArgumentNullException("value");
                var list = target.ListFor(this);
                target.AttachChild(this, list, list.Count);
            }
        }

        internal DataSourceHost Host
        {
            get
            {
                for (DataItem item = this; item != null; item = item.m_Parent)
                {
                    if (item is DataSourceHost) return (DataSourceHost)item;
                }
                return null;
            }
        }

        public IDataSource DataSource { get { return DataSourceInternal; } }

        /// <summary>The vault the item is stored in; null while it is not yet stored.</summary>
        public DataSource DataSourceInternal
        {
            get
            {
                for (DataItem item = this; item != null; item = item.m_Parent)
                {
                    if (item is DataSource) return (DataSource)item;
                }
                return null;
            }
        }

        /// <summary>The vault the item was stored in before it was deleted.</summary>
        public DataSource OldDataSource { get; private set; }

        public bool DataLoaded { get { return true; } }

        /// <summary>Items stored in a vault that keeps versions (a compliance vault) are versioned; the vault itself is not.</summary>
        public bool IsVersioned()
        {
            var source = DataSourceInternal ?? OldDataSource;
            return source != null && source != this && source.KeepsVersions;
        }

        public bool Locked
        {
            get { return TopLockingItem != null; }
            set
            {
                if (value == m_Locked) return;
                var top = TopLockingItem;
                if (top != null && top != this) throw new DataLayerException(string.Format("{0} is locked.", top.Name));
                m_Locked = value;
                Touch();
                Log(ItemOperation.Modify, value ? "Locked" : "Unlocked");
            }
        }

        public IDataItem TopLockingItem
        {
            get
            {
                DataItem top = null;
                for (DataItem item = this; item != null; item = item.m_Parent)
                {
                    if (item.m_Locked) top = item;
                }
                return top;
            }
        }

        public bool Deleted { get; private set; }

        public long VersionTransactionNumber { get; private set; }

        public ITransactionLogEntry CreationLogEntry { get; private set; }

        public ITransactionLogEntry LastUpdateLogEntry { get; private set; }

        public ReadOnlyCollection<IItemAuditTrailEntry> ItemAuditTrail { get { return m_AuditTrail.AsReadOnly(); } }

        public IRedirectInfo RedirectInfo { get { return null; } }

        public Transaction Transaction { get { return m_Transaction; } }

        public event EventHandler<DisposeEventArgs> DataDisposing;

        public event EventHandler<DisposeEventArgs> DataDisposed;

        public event EventHandler<DataItemCommittingEventArgs> Committing;

        /// <summary>The kinds of children the item holds, in their order; none for an item without children.</summary>
        internal virtual ChildCollection ChildLists { get { return null; } }

        public void Reload()
        {
            DataDisposing?.Invoke(this, new DisposeEventArgs(DisposeReason.Reload));
            DataDisposed?.Invoke(this, new DisposeEventArgs(DisposeReason.Reload));
        }

        public void Delete()
        {
            if (Deleted) return;
            if (m_Parent != null)
            {
                if (m_Parent.Locked) throw new DataLayerException(string.Format("{0} is locked.", m_Parent.Name));
                Log(ItemOperation.Delete, "Deleted");
                OldDataSource = DataSourceInternal;
                m_Parent.ListFor(this).RemoveItem(this);
                m_Parent.Touch();
                m_Parent = null;
            }
            Deleted = true;
        }

        public void CopyTo(IParentItem parent, string name, CopyOptions options)
        {
            var target = parent as DataItem;
            if (target == null) throw new ArgumentNullException("parent");
            var copy = Clone();
            copy.m_Name = name ?? Name;
            var list = target.ListFor(copy);
            target.AttachChild(copy, list, list.Count);
            copy.Log(ItemOperation.Copy, string.Format("Copied from {0}", Url));
        }

        public override string ToString() { return Name; }

        /// <summary>A new, not yet stored copy of the item and its children, with new IDs.</summary>
        protected DataItem Clone()
        {
            var copy = (DataItem)MemberwiseClone();
            copy.Id = Guid.NewGuid();
            copy.m_Parent = null;
            copy.m_Locked = false;
            copy.Deleted = false;
            copy.m_AuditTrail = new List<IItemAuditTrailEntry>();
            copy.CreationLogEntry = null;
            copy.LastUpdateLogEntry = null;
            copy.DataDisposing = null;
            copy.DataDisposed = null;
            copy.Committing = null;
            copy.CopyState(this);
            return copy;
        }

        /// <summary>Gives a fresh copy its own state (lists, values) in place of the ones it shares with the original.</summary>
        protected virtual void CopyState(DataItem original)
        {
        }

        internal ItemList ListFor(DataItem child)
        {
            var lists = ChildLists;
            var list = lists == null ? null : lists.Lists.FirstOrDefault(l => l.ItemType.IsInstanceOfType(child));
            if (list == null) throw new DataLayerException(string.Format("{0} cannot hold {1}.", Name, child.Name));
            return list;
        }

        /// <summary>Stores a child in one of this item's lists: moves it here if it is stored elsewhere.</summary>
        internal void AttachChild(DataItem child, ItemList list, int index)
        {
            if (child == null) throw new ArgumentNullException("child");
            if (Locked) throw new DataLayerException(string.Format("{0} is locked.", Name));
            if (child.Deleted) throw new DataLayerException(string.Format("{0} has been deleted.", child.Name));
            for (DataItem item = this; item != null; item = item.m_Parent)
            {
                if (item == child) throw new DataLayerException(string.Format("{0} cannot be moved into itself.", child.Name));
            }
            if (child.m_Parent == this)
            {
                list.RemoveItem(child);
                list.InsertItem(Math.Min(index, list.Count), child);
                return;
            }
            CheckName(child.Name, this);
            var oldParent = child.m_Parent;
            if (oldParent != null)
            {
                if (oldParent.Locked) throw new DataLayerException(string.Format("{0} is locked.", oldParent.Name));
                oldParent.ListFor(child).RemoveItem(child);
                oldParent.Touch();
            }
            list.InsertItem(Math.Min(index, list.Count), child);
            child.m_Parent = this;
            Touch();
            if (oldParent != null)
            {
                child.Log(ItemOperation.Move, string.Format("Moved from {0} to {1}", oldParent.Name, Name));
            }
            else
            {
                child.OnStored();
            }
        }

        /// <summary>Places an item read from the data folder under its parent (the parent's list already holds it).</summary>
        internal void AttachTo(DataItem parent)
        {
            m_Parent = parent;
        }

        private void OnStored()
        {
            if (CreationLogEntry == null)
            {
                Log(ItemOperation.Create, "Created");
                CreationLogEntry = LastUpdateLogEntry;
            }
            var lists = ChildLists;
            if (lists != null)
            {
                foreach (var child in lists.Lists.SelectMany(l => l.Items).ToList()) child.OnStored();
            }
        }

        private void CheckName(string name, DataItem parent)
        {
            if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny(new[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
            {
                throw new DataLayerException(string.Format("\"{0}\" is no valid name.", name));
            }
            if (parent == null || !(this is DataItem) || parent.ChildLists == null) return;
            if (parent.ChildLists.Lists.SelectMany(l => l.Items).Any(i => i != this && string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new DataLayerException(string.Format("{0} already holds an item named {1}.", parent.Name, name));
            }
        }

        /// <summary>Runs a change of the item's own data: refused while the item is locked (except unlocking).</summary>
        protected internal void Change(Action change)
        {
            if (Locked)
            {
                throw new DataLayerException(string.Format("{0} is locked.", Name));
            }
            Committing?.Invoke(this, new DataItemCommittingEventArgs());
            change();
            Touch();
        }

        /// <summary>Records the change of a stored item: version, last update and its transaction.</summary>
        protected internal void Touch()
        {
            if (DataSourceInternal == null) return;
            LastUpdateLogEntry = TransactionLogEntry.Create();
            if (IsVersioned()) VersionTransactionNumber++;
            var transaction = Transaction.Current;
            if (transaction != null && m_Transaction == null)
            {
                m_Transaction = transaction;
                transaction.TransactionCompleted += (s, e) => m_Transaction = null;
            }
        }

        /// <summary>Adds an entry to the item audit trail of a stored item when its vault keeps one.</summary>
        protected internal void Log(ItemOperation operation, string description)
        {
            var source = DataSourceInternal;
            if (source == null) return;
            var entry = TransactionLogEntry.Create();
            LastUpdateLogEntry = entry;
            if (!source.ItemAuditTrailEnabled) return;
            m_AuditTrail.Add(new ItemAuditTrailEntry
            {
                Number = m_AuditTrail.Count + 1,
                TransactionLogEntry = entry,
                Operation = operation,
                Description = description,
                ItemType = Common.ItemTypeCollection.KnownTypes[GetType()].InterfaceType,
                RelativePath = Url.AbsolutePath
            });
        }
    }

    /// <summary>The host's access checks: the logged-on user must be in an access group of the item's vault, and hold the privilege.</summary>
    public static class AccessCheck
    {
        public static bool HasAccess(IDataItem item)
        {
            if (!LogonData.IsLoggedOn) return false;
            var userName = LogonData.LoggedOnUserName;
            var groups = LogonData.AllAccessGroups.Where(g => g.Members.Contains(userName)).ToList();
            var source = item == null ? null : item.DataSource as DataSource;
            if (source == null || source.AccessGroups.Count == 0) return groups.Count > 0;
            return groups.Any(g => source.AccessGroups.Contains(g.Name, StringComparer.OrdinalIgnoreCase));
        }

        public static bool HasPrivilege(IDataItem item, string privilegeId)
        {
            return HasAccess(item) && LogonData.HasPrivilege(privilegeId);
        }
    }
}
