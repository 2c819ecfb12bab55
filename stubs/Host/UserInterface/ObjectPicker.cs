// Stand-in for the host's object picker (Dionex.Chromeleon.UserInterface.CommonControls.ObjectPicker) and
// its item type ids (Dionex.Chromeleon.Data.Common.ItemTypeId): a plain form with the data vaults and
// folders of the data layer stand-in on the left and the items of the chosen folder on the right,
// filtered by item type, that returns the URLs the user picked.
namespace Dionex.Chromeleon.Data.Common
{
    /// <summary>The kinds of data items that the picker filters for.</summary>
    public enum ItemTypeId
    {
        UndefinedItemType, DataVault, Folder, Sequence, Injection, ProcessingMethod, Procedure, InjectionQuery,
        ReportDefinition, DataPresentationLayout, AssociatedFile, ElectronicReport, Signal, SpectralField, InstrumentMethod
    }
}

namespace Dionex.Chromeleon.UserInterface.CommonControls.ObjectPicker
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Dionex.Chromeleon.Data;
    using Dionex.Chromeleon.Data.Common;

    public enum PickMode { OpenObject, OpenParent, SaveObject, SaveParent }

    public enum ObjectPickerView { List, Details, Thumbnails }

    public class ObjectPickerDialog : Form
    {
        private static readonly Dictionary<ItemTypeId, Type> s_ItemTypes = new Dictionary<ItemTypeId, Type>
        {
            { ItemTypeId.DataVault, typeof(IDataSource) }, { ItemTypeId.Folder, typeof(IFolder) }, { ItemTypeId.Sequence, typeof(ISequence) },
            { ItemTypeId.Injection, typeof(IInjection) }, { ItemTypeId.ProcessingMethod, typeof(IProcessingMethod) },
            { ItemTypeId.Procedure, typeof(IProcedure) }, { ItemTypeId.InjectionQuery, typeof(IInjectionQueryDataItem) },
            { ItemTypeId.ReportDefinition, typeof(IReportDefinition) }, { ItemTypeId.DataPresentationLayout, typeof(IDataPresentationLayout) },
            { ItemTypeId.AssociatedFile, typeof(IAssociatedFile) }, { ItemTypeId.ElectronicReport, typeof(IElectronicReport) },
            { ItemTypeId.Signal, typeof(ISignal) }, { ItemTypeId.SpectralField, typeof(ISpectralField) },
            { ItemTypeId.InstrumentMethod, typeof(IInstrumentMethod) }
        };

        private readonly List<ItemTypeId> m_Filters = new List<ItemTypeId>();
        private readonly TreeView m_Folders = new TreeView { Name = "Folders", Dock = DockStyle.Left, Width = 220, HideSelection = false };
        private readonly ListView m_Items = new ListView { Name = "Items", Dock = DockStyle.Fill, HideSelection = false, MultiSelect = false };
        private readonly TextBox m_ItemName = new TextBox { Name = "ItemName", Left = 60, Top = 10, Width = 300 };
        private readonly Button m_Pick = new Button { Name = "Pick", Left = 380, Top = 8 };
        private List<Uri> m_SelectedUrls = new List<Uri>();
        private PickMode m_PickMode;

        public ObjectPickerDialog()
        {
            ClientSize = new System.Drawing.Size(640, 400);
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            Title = "Object Picker";
            m_Items.Columns.Add("Name", 200);
            m_Items.Columns.Add("Type", 120);
            m_Items.Columns.Add("Locked", 60);
            var bottom = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            var cancel = new Button { Name = "Cancel", Text = "Cancel", Left = 465, Top = 8, DialogResult = DialogResult.Cancel };
            bottom.Controls.AddRange(new Control[] { new Label { Text = "Name", Left = 10, Top = 13, Width = 45 }, m_ItemName, m_Pick, cancel });
            Controls.AddRange(new Control[] { m_Items, m_Folders, bottom });
            AcceptButton = m_Pick;
            CancelButton = cancel;
            m_Folders.AfterSelect += (s, e) => FillItems();
            m_Items.SelectedIndexChanged += (s, e) =>
            {
                if (m_Items.SelectedItems.Count == 1 && m_PickMode == PickMode.SaveObject) m_ItemName.Text = m_Items.SelectedItems[0].Text;
            };
            m_Items.ItemActivate += (s, e) => m_Pick.PerformClick();
            m_Pick.Click += OnPick;
            PickMode = PickMode.OpenObject;
            DefaultView = ObjectPickerView.List;
        }

        public string Title { get { return Text; } set { Text = value; } }
        public Uri InitialUrl { get; set; }
        public bool HideLegacyDataVaults { get; set; }
        public bool HideLockedObjects { get; set; }
        /// <summary>The data layer stand-in's vaults are all writable, so this hides none.</summary>
        public bool HideReadOnlyDataVaults { get; set; }
        public bool MultiSelect { get { return m_Items.MultiSelect; } set { m_Items.MultiSelect = value; } }
        public bool OverwritePrompt { get; set; }
        public string PickButtonText { get { return m_Pick.Text; } set { m_Pick.Text = value; } }

        public PickMode PickMode
        {
            get { return m_PickMode; }
            set
            {
                m_PickMode = value;
                m_ItemName.Enabled = value == PickMode.SaveObject;
                m_Pick.Text = value == PickMode.SaveObject || value == PickMode.SaveParent ? "Save" : "Open";
            }
        }

        public ObjectPickerView DefaultView
        {
            get { return m_Items.View == View.Details ? ObjectPickerView.Details : m_Items.View == View.LargeIcon ? ObjectPickerView.Thumbnails : ObjectPickerView.List; }
            set { m_Items.View = value == ObjectPickerView.Details ? View.Details : value == ObjectPickerView.Thumbnails ? View.LargeIcon : View.List; }
        }

        public void AddFilter(ItemTypeId itemType)
        {
            if (!m_Filters.Contains(itemType)) m_Filters.Add(itemType);
        }

        public IEnumerable<Uri> SelectedUrls { get { return m_SelectedUrls; } }
        public Uri SelectedParentUrl { get; private set; }
        /// <summary>The channel of a picked signal (a stream); empty for every other item.</summary>
        public string SelectedChannel { get; private set; } = string.Empty;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_SelectedUrls = new List<Uri>();
            SelectedParentUrl = null;
            SelectedChannel = string.Empty;
            m_Folders.Nodes.Clear();
            foreach (var host in DataSourceManager.Instance.Hosts)
            {
                var hostNode = m_Folders.Nodes.Add(host.Name);
                hostNode.Tag = host;
                foreach (var vault in host.DataSources)
                {
                    if (HideLegacyDataVaults && vault.PresentSchemaVersion < vault.RecentSchemaVersion) continue;
                    AddFolder(hostNode.Nodes, vault);
                }
                hostNode.Expand();
            }
            var initial = InitialUrl == null ? null : DataSourceManager.Instance.GetItem(InitialUrl);
            var node = Find(m_Folders.Nodes, initial) ?? (initial == null ? null : Find(m_Folders.Nodes, initial.Parent));
            m_Folders.SelectedNode = node ?? (m_Folders.Nodes.Count > 0 && m_Folders.Nodes[0].Nodes.Count > 0 ? m_Folders.Nodes[0].Nodes[0] : null);
            foreach (ListViewItem item in m_Items.Items)
            {
                item.Selected = item.Tag == initial;
            }
        }

        private static bool IsContainer(IDataItem item)
        {
            return item is IDataSource || item is IFolder || item is IProcedure;
        }

        private void AddFolder(TreeNodeCollection nodes, IParentItem folder)
        {
            var node = nodes.Add(folder.Name);
            node.Tag = folder;
            foreach (var child in folder.Children.OfType<IParentItem>().Where(IsContainer))
            {
                AddFolder(node.Nodes, child);
            }
        }

        private static TreeNode Find(TreeNodeCollection nodes, IDataItem item)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Tag == item) return node;
                var found = Find(node.Nodes, item);
                if (found != null) return found;
            }
            return null;
        }

        private bool Shows(IDataItem item)
        {
            if (HideLockedObjects && item.Locked) return false;
            if (m_PickMode == PickMode.OpenParent || m_PickMode == PickMode.SaveParent) return IsContainer(item);
            return m_Filters.Count == 0 || m_Filters.Any(f => s_ItemTypes.ContainsKey(f) && s_ItemTypes[f].IsInstanceOfType(item));
        }

        private void FillItems()
        {
            m_Items.Items.Clear();
            var folder = m_Folders.SelectedNode == null ? null : m_Folders.SelectedNode.Tag as IParentItem;
            if (folder == null || folder is IDataSourceHost) return;
            // Items of the folder, and those of its sequences (their injections), where the filter asks for them.
            var items = folder.Children.Concat(folder.Children.OfType<ISequence>().SelectMany(s => s.Children));
            foreach (var item in items.Where(Shows))
            {
                var kind = ItemTypeCollection.KnownTypes[item.GetType()].Name;
                m_Items.Items.Add(new ListViewItem(new[] { item.Parent == folder ? item.Name : item.Parent.Name + "/" + item.Name, kind, item.Locked ? "yes" : string.Empty }) { Tag = item });
            }
        }

        private void OnPick(object sender, EventArgs e)
        {
            var folder = m_Folders.SelectedNode == null ? null : m_Folders.SelectedNode.Tag as IParentItem;
            var picked = m_Items.SelectedItems.Cast<ListViewItem>().Select(i => (IDataItem)i.Tag).ToList();
            switch (m_PickMode)
            {
                case PickMode.OpenObject:
                    if (picked.Count == 0) return;
                    m_SelectedUrls = picked.Select(i => i.Url).ToList();
                    SelectedParentUrl = picked[0].Parent.Url;
                    SelectedChannel = picked[0] is ISignal ? picked[0].Name : string.Empty;
                    break;
                case PickMode.SaveObject:
                    if (folder == null || folder is IDataSourceHost || m_ItemName.Text.Trim().Length == 0) return;
                    var name = m_ItemName.Text.Trim();
                    if (OverwritePrompt && folder.Children.Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)) &&
                        MessageBox.Show(this, name + " already exists. Do you want to replace it?", Text, MessageBoxButtons.YesNo) != DialogResult.Yes)
                    {
                        return;
                    }
                    m_SelectedUrls = new List<Uri> { new Uri(folder.Url.ToString().TrimEnd('/') + "/" + Uri.EscapeDataString(name)) };
                    SelectedParentUrl = folder.Url;
                    break;
                default:
                    var parent = picked.FirstOrDefault() as IParentItem ?? folder;
                    if (parent == null || parent is IDataSourceHost) return;
                    m_SelectedUrls = new List<Uri> { parent.Url };
                    SelectedParentUrl = parent.Url;
                    break;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
