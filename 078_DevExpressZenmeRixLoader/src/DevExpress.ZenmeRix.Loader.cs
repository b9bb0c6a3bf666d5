namespace DevExpress.ZenmeRix.Loader {
	using System;
	using System.Resources;
	using System.Collections;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Xml;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Reflection;
	using System.Security;
	using System.Security.Permissions;
	using System.IO;
	using System.Runtime.Remoting;

	//----------------------------------------------------------------------
	public class DemandableItem : System.MarshalByRefObject, DevExpress.CodeRush.Common.IXmlStorable, DevExpress.CodeRush.Common.IDemandableItem {
		/// <summary>
		/// Element and attribute names shared by StoreToXml and LoadFromXml; changing one breaks
		/// reading of XML already saved.
		/// </summary>
		private const string XML_DemandableItem = "demandable_item";
		private const string XML_Type = "type";
		private const string XML_Name = "name";
		private const string XML_TriggersLoad = "triggers_load";

		private PlugInAssembly _Assembly;
		private DevExpress.CodeRush.Common.DemandType _Type;
		private string _Name;
		private bool _TriggersLoad;
		/// <summary>
		/// Reading constructor. _Type is set only when the element carries a type attribute;
		/// otherwise it keeps the enum's default value.
		/// </summary>
		protected internal DemandableItem(PlugInAssembly assembly, XmlReader reader, string version) {
			if (assembly == null)
				throw new ArgumentNullException("assembly");
			_Assembly = assembly;
			LoadFromXml(reader, version);
		}
		/// <summary>
		/// Constructor for items built in code. TriggersLoad is set to true before the item goes to
		/// UserDemandableItemData.SetTriggersLoadValue, so that call sees the default.
		/// </summary>
		protected internal DemandableItem(PlugInAssembly assembly, DevExpress.CodeRush.Common.DemandType type, string name) {
			if (assembly == null)
				throw new ArgumentNullException("assembly");
			_Assembly = assembly;
			if (name == null)
				throw new ArgumentNullException(XML_Name);
			if (name == String.Empty)
				throw new ArgumentNullException(XML_Name, @"Name cannot be empty.");
			_Type = type;
			_Name = name;
			_TriggersLoad = true; // default to true
			UserDemandableItemData.SetTriggersLoadValue(this);
		}
		/// <summary>
		/// Hooks called after the common elements and before the closing tag. A subclass must read
		/// in LoadData exactly what it writes in StoreData.
		/// </summary>
		protected virtual void LoadData(XmlReader reader, string version) { }
		protected virtual void StoreData(XmlWriter writer, string version) { }
		/// <summary>
		/// Gates two things: whether Create registers a proxy, and whether DemandableItemTable
		/// mirrors the item into GlobalItems.
		/// </summary>
		protected internal virtual bool AddToGlobalItems { get { return true; } }
		protected internal virtual string SectionName { get { return _Type.ToString(); } }
		public PlugInAssembly Assembly { get { return _Assembly; } }
		public DevExpress.CodeRush.Common.DemandType Type { get { return _Type; } }
		public string Name { get { return _Name; } }
		public bool TriggersLoad {
			get { return _TriggersLoad; }
			set {
				if (_TriggersLoad == value)
					return;
				_TriggersLoad = value;
			}
		}
		/// <summary>
		/// Produces &lt;demandable_item
		/// type="Action"&gt;&lt;name&gt;…&lt;/name&gt;&lt;triggers_load&gt;True&lt;/triggers_load&gt;…subclass
		/// data…&lt;/demandable_item&gt;. bool.ToString writes "True" or "False", which
		/// Boolean.TryParse reads back.
		/// </summary>
		public void StoreToXml(XmlWriter writer, string version) {
			if (writer == null)
				throw new ArgumentNullException("writer");
			writer.WriteStartElement(XML_DemandableItem);
			writer.WriteAttributeString(XML_Type, _Type.ToString());
			writer.WriteElementString(XML_Name, _Name);
			writer.WriteElementString(XML_TriggersLoad, _TriggersLoad.ToString());
			UserDemandableItemData.SetTriggersLoadValue(this);
			StoreData(writer, version);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Uses the same fixed version string as every other single-argument overload in this file.
		/// </summary>
		public void StoreToXml(XmlWriter writer) {
			StoreToXml(writer, "1.82");
		}
		/// <summary>
		/// The reader must be positioned on a demandable_item element. On return it sits just past
		/// the closing tag, which is what the loop in DemandableItemTable.LoadFromXml depends on.
		/// </summary>
		public void LoadFromXml(XmlReader reader, string version) {
			if (reader == null)
				throw new ArgumentNullException("reader");
			if (reader.MoveToAttribute(XML_Type))
				_Type = (DevExpress.CodeRush.Common.DemandType)Enum.Parse(typeof(DevExpress.CodeRush.Common.DemandType), reader.Value, true);
			// Moves back from the attribute to the element so that ReadStartElement can check the
			// element name.
			reader.MoveToElement();
			reader.ReadStartElement(XML_DemandableItem);
			_Name = reader.ReadElementString(XML_Name);
			var triggersLoadElement = reader.ReadElementString(XML_TriggersLoad);
			// Empty or unparsable text falls back to true. For example, "false" gives false, while
			// "" or "yes" gives true. The element itself must still be present for
			// ReadElementString.
			if (String.IsNullOrEmpty(triggersLoadElement) || !Boolean.TryParse(triggersLoadElement, out _TriggersLoad))
				_TriggersLoad = true;
			UserDemandableItemData.SetTriggersLoadValue(this);
			LoadData(reader, version);
			reader.ReadEndElement();
		}
		public void LoadFromXml(XmlReader reader) {
			LoadFromXml(reader, "1.82");
		}
		public virtual void RegisterProxy() { }
		/// <summary>
		/// Returns null when the element has no type attribute. Otherwise the type is read here to
		/// choose the subclass, and read again by that subclass's constructor through LoadFromXml.
		/// </summary>
		public static DemandableItem Create(PlugInAssembly assembly, XmlReader reader, string version) {
			if (reader == null)
				throw new ArgumentNullException("reader");
			if (!reader.MoveToAttribute(XML_Type))
				return null;
			DevExpress.CodeRush.Common.DemandType type = (DevExpress.CodeRush.Common.DemandType)Enum.Parse(typeof(DevExpress.CodeRush.Common.DemandType), reader.Value, true);
			reader.MoveToElement();
			DemandableItem item;
			switch (type) {
				case DevExpress.CodeRush.Common.DemandType.Action :
					item = new DemandableAction(assembly, reader, version);
					break;
				case DevExpress.CodeRush.Common.DemandType.TextCommand :
					item = new DemandableTextCommand(assembly, reader, version);
					break;
				case DevExpress.CodeRush.Common.DemandType.OptionsPage :
					item = new DemandableOptionsPage(assembly, reader, version);
					break;
				case DevExpress.CodeRush.Common.DemandType.ToolWindow :
					item = new DemandableToolWindow(assembly, reader, version);
					break;
				case DevExpress.CodeRush.Common.DemandType.PlugInExtension :
					item = new DemandablePlugInExtension(assembly, reader, version);
					break;
				case DevExpress.CodeRush.Common.DemandType.Event:
					item = new DemandableEvent(assembly, reader, version);
					break;
				case DevExpress.CodeRush.Common.DemandType.ViewPane:
					item = new DemandableViewPane(assembly, reader, version);
					break;
				// Types without a dedicated subclass get the base item, whose empty LoadData
				// expects no extra elements.
				default :
					item = new DemandableItem(assembly, reader, version);
					break;
			}
			// A proxy is registered only when the owning assembly asks for it and the item agrees
			// through AddToGlobalItems. For a DemandablePlugInExtension, that means the product
			// manager must permit the extension.
			if (assembly.RegisterDemandableProxy && item.AddToGlobalItems)
				item.RegisterProxy();
			return item;
		}
		/// <summary>
		/// Unlike the reader overload, this factory never calls RegisterProxy.
		/// </summary>
		public static DemandableItem Create(PlugInAssembly assembly, DevExpress.CodeRush.Common.DemandType type, string name) {
			switch (type) {
				case DevExpress.CodeRush.Common.DemandType.Action :
					return new DemandableAction(assembly, type, name);
				case DevExpress.CodeRush.Common.DemandType.TextCommand :
					return new DemandableTextCommand(assembly, type, name);
				case DevExpress.CodeRush.Common.DemandType.OptionsPage :
					return new DemandableOptionsPage(assembly, type, name);
				case DevExpress.CodeRush.Common.DemandType.ToolWindow :
					return new DemandableToolWindow(assembly, type, name);
				case DevExpress.CodeRush.Common.DemandType.PlugInExtension :
					return new DemandablePlugInExtension(assembly, type, name);
				case DevExpress.CodeRush.Common.DemandType.Event:
					return new DemandableEvent(assembly, type, name);
				case DevExpress.CodeRush.Common.DemandType.ViewPane:
					return new DemandableViewPane(assembly, type, name);
				default :
					return new DemandableItem(assembly, type, name);
			}
		}
	} // DemandableItem

	//----------------------------------------------------------------------
	public class DemandableItemTable : DemandableItemTableBase, DevExpress.CodeRush.Common.IXmlStorable {
		/// <summary>
		/// A single static table shared by every DemandableItemTable in the AppDomain. Each table
		/// adds and removes its own items here.
		/// </summary>
		public static readonly GlobalDemandableItemTable GlobalItems = new GlobalDemandableItemTable();
		private PlugInAssembly m_OwnerAssembly;
		/// <summary>
		/// While true, additions and removals in this table are mirrored into GlobalItems.
		/// </summary>
		private bool m_Enabled = true;
		public DemandableItemTable(PlugInAssembly ownerAssembly) {
			if (ownerAssembly == null)
				throw new ArgumentNullException("ownerAssembly");
			m_OwnerAssembly = ownerAssembly;
		}
		/// <summary>
		/// Copies every item of every type into GlobalItems. Items already present under the same
		/// type and name are rejected by AddItem, which logs the clash except for Event items.
		/// </summary>
		private void AddAllToGlobalItems() {
			foreach (DevExpress.CodeRush.Common.DemandType type in Enum.GetValues(typeof(DevExpress.CodeRush.Common.DemandType)))
				foreach (DemandableItem demandable in this[type])
					GlobalItems.Add(demandable);
		}
		/// <summary>
		/// Takes every local item out of GlobalItems by type and name. An item that is not there
		/// produces a logged error and nothing else.
		/// </summary>
		private void RemoveAllFromGlobalItems() {
			foreach (DevExpress.CodeRush.Common.DemandType type in Enum.GetValues(typeof(DevExpress.CodeRush.Common.DemandType)))
				foreach (DemandableItem demandable in this[type])
					GlobalItems.Remove(demandable);
		}
		/// <summary>
		/// Runs after the item is in the local list. The item is mirrored only when the assembly
		/// registers demandables, the table is enabled and the item allows it.
		/// </summary>
		protected override void OnAddComplete(DemandableItem item) {
			if (m_OwnerAssembly.RegisterDemandables && m_Enabled && item.AddToGlobalItems)
				GlobalItems.Add(item);
		}
		/// <summary>
		/// Runs before ClearList empties the local lists, so the items can still be listed and
		/// removed from GlobalItems.
		/// </summary>
		protected override void OnClear() {
			if (m_Enabled)
				RemoveAllFromGlobalItems();
		}
		/// <summary>
		/// Runs before the local list drops the item.
		/// </summary>
		protected override void OnRemove(DemandableItem item) {
			if (m_Enabled && item.AddToGlobalItems && m_OwnerAssembly.RegisterDemandables)
				GlobalItems.Remove(item);
		}
		/// <summary>
		/// Builds the item through the type/name factory, so no proxy is registered on this path.
		/// </summary>
		public void Add(DevExpress.CodeRush.Common.DemandType type, string name) {
			AddItem(DemandableItem.Create(m_OwnerAssembly, type, name));
		}
		public void Add(DemandableItem item) {
			AddItem(item);
		}
		/// <summary>
		/// Setting the current value again does nothing, so items are not pushed or withdrawn
		/// twice. Switching to true pushes every local item; switching to false withdraws them.
		/// </summary>
		public bool Enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (m_Enabled)
					AddAllToGlobalItems();
				else
					RemoveAllFromGlobalItems();
			}
		}
		/// <summary>
		/// Items are written grouped in DemandType enum order and, within each type, in the sorted
		/// name order of the list. The reader accepts any order.
		/// </summary>
		public void StoreToXml(XmlWriter writer, string version) {
			if (writer == null)
				throw new ArgumentNullException("writer");
			writer.WriteStartElement(@"demandable_items");
			foreach (DevExpress.CodeRush.Common.DemandType type in Enum.GetValues(typeof(DevExpress.CodeRush.Common.DemandType)))
				foreach (DemandableItem demandable in this[type])
					demandable.StoreToXml(writer, version);
			writer.WriteEndElement();
		}
		public void StoreToXml(XmlWriter writer) {
			StoreToXml(writer, "1.82");
		}
		/// <summary>
		/// The reader must be on the demandable_items element. Each loaded item goes through
		/// AddItem, so duplicates are dropped and the rest may be mirrored into GlobalItems.
		/// </summary>
		public void LoadFromXml(XmlReader reader, string version) {
			if (reader == null)
				throw new ArgumentNullException("reader");
			// For <demandable_items/>, ReadStartElement consumes the whole element and there is no
			// end tag to read.
			if (reader.IsEmptyElement) {
				reader.ReadStartElement(@"demandable_items");
				return;
			}
			reader.ReadStartElement(@"demandable_items");
			// Each Create call consumes one child element. The loop stops at the first node that
			// is not a demandable_item element, normally the closing tag that ReadEndElement then
			// expects.
			while (reader.NodeType == XmlNodeType.Element && reader.Name == @"demandable_item") {
				DemandableItem item = DemandableItem.Create(m_OwnerAssembly, reader, version);
				AddItem(item);
			}
			reader.ReadEndElement();
		}
		public void LoadFromXml(XmlReader reader) {
			LoadFromXml(reader, "1.82");
		}
	} // class DemandableItemTable

	//----------------------------------------------------------------------
	public abstract class DemandableItemTableBase : System.MarshalByRefObject, DevExpress.CodeRush.Common.IDemandableItemTable {
		/// <summary>
		/// One list per DemandType, indexed by the enum's integer value and keyed by item name. The
		/// same name may therefore appear once under each type.
		/// </summary>
		private SortedList[] m_NameListsByType;
		protected DemandableItemTableBase() {
			int count = Enum.GetValues(typeof(DevExpress.CodeRush.Common.DemandType)).Length;
			m_NameListsByType = new SortedList[count];
			for (int i = 0; i < count; i++)
				m_NameListsByType[i] = new SortedList();
		}
		/// <summary>
		/// A bad type is logged and gives null instead of throwing, and every caller treats null as
		/// "nothing there". For example, with five enum values, an index of 5 or -1 takes this
		/// path.
		/// </summary>
		private SortedList GetNameList(DevExpress.CodeRush.Common.DemandType type) {
			int index = (int)type;
			if (index < 0 || index >= m_NameListsByType.Length) {
				DevExpress.CodeRush.Diagnostics.Loader.Log.SendErrorWithStackTrace(@"Invalid 'type' parameter ({0}) pass to DemandableItemTableBase.GetNameList().", type);
				return null;
			}
			return m_NameListsByType[(int)type];
		}
		/// <summary>
		/// Adding runs in the order OnAdd, store, OnAddComplete. A null item, an invalid type or a
		/// duplicate name is logged and ignored; for duplicates the first item stays. Duplicate
		/// Event names are dropped without a log entry.
		/// </summary>
		protected void AddItem(DemandableItem item) {
			if (item == null) {
				DevExpress.CodeRush.Diagnostics.Loader.Log.SendErrorWithStackTrace(@"Null 'item' parameter passed to DemandableItemTableBase.AddItem().");
				return;
			}
			SortedList nameList = GetNameList(item.Type);
			if (nameList == null)
				return;
			if (nameList.ContainsKey(item.Name)) {
				if (item.Type != DevExpress.CodeRush.Common.DemandType.Event)
					DevExpress.CodeRush.Diagnostics.Loader.Log.SendErrorWithStackTrace(@"Attempted to add DemandableItem, {0} : '{1}' but it already exists.", item.Type, item.Name);
				return;
			}
			OnAdd(item);
			nameList.Add(item.Name, item);
			OnAddComplete(item);
		}
		/// <summary>
		/// The stored item is found by type and name, not by reference, so any item with matching
		/// type and name removes the stored one. The hooks run in the order OnRemove, remove,
		/// OnRemoveComplete.
		/// </summary>
		protected void RemoveItem(DemandableItem item) {
			if (item == null) {
				DevExpress.CodeRush.Diagnostics.Loader.Log.SendErrorWithStackTrace(@"Null 'item' parameter passed to DemandableItemTableBase.RemoveItem().");
				return;
			}
			SortedList nameList = GetNameList(item.Type);
			if (nameList == null)
				return;
			if (!nameList.ContainsKey(item.Name)) {
				DevExpress.CodeRush.Diagnostics.Loader.Log.SendErrorWithStackTrace(@"Attempted to remove DemandableItem, {0} : '{1}' but it doesn't exist.", item.Type, item.Name);
				return;
			}
			OnRemove(item);
			nameList.Remove(item.Name);
			OnRemoveComplete(item);
		}
		protected virtual void OnAdd(DemandableItem item) { }
		protected virtual void OnAddComplete(DemandableItem item) { }
		protected virtual void OnClear() { }
		protected virtual void OnClearComplete() { }
		protected virtual void OnRemove(DemandableItem item) { }
		protected virtual void OnRemoveComplete(DemandableItem item) { }
		/// <summary>
		/// OnClear runs before the lists are emptied and OnClearComplete after, so overrides can
		/// see the items in the first hook but not in the second.
		/// </summary>
		public void Clear() {
			OnClear();
			ClearList();
			OnClearComplete();
		}
		/// <summary>
		/// Unlike the indexer, this rejects a null or empty name with an exception.
		/// </summary>
		public bool Contains(DevExpress.CodeRush.Common.DemandType type, string name) {
			if (name == null)
				throw new ArgumentNullException("name");
			if (name.Length == 0)
				throw new ArgumentException("'name' is empty.", "name");
			SortedList nameList = GetNameList(type);
			if (nameList == null)
				return false;
			return nameList.ContainsKey(name);
		}
		/// <summary>
		/// Returns null when the type is invalid or the name is absent. A null name throws from
		/// SortedList.
		/// </summary>
		public DemandableItem this[DevExpress.CodeRush.Common.DemandType type, string name] {
			get {
				SortedList nameList = GetNameList(type);
				if (nameList == null)
					return null;
				return nameList[name] as DemandableItem;
			}
		}

		/// <summary>
		/// Returns a new array in sorted name order. Callers can therefore add or remove items
		/// while looping over it, as the Enabled setter and OnClear do.
		/// </summary>
		public DemandableItem[] this[DevExpress.CodeRush.Common.DemandType type] {
			get {
				SortedList nameList = GetNameList(type);
				if (nameList == null)
					return new DemandableItem[0];
				DemandableItem[] items = new DemandableItem[nameList.Count];
				nameList.Values.CopyTo(items, 0);
				return items;
			}
		}
		DevExpress.CodeRush.Common.IDemandableItem DevExpress.CodeRush.Common.IDemandableItemTable.this[DevExpress.CodeRush.Common.DemandType type, string name] {
			get { return this[type, name]; }
		}
		/// <summary>
		/// Builds a separate array typed as the interface for the IDemandableItemTable contract.
		/// </summary>
		DevExpress.CodeRush.Common.IDemandableItem[] DevExpress.CodeRush.Common.IDemandableItemTable.this[DevExpress.CodeRush.Common.DemandType type] {
			get {
				DemandableItem[] source = this[type];
				DevExpress.CodeRush.Common.IDemandableItem[] destination = new DevExpress.CodeRush.Common.IDemandableItem[source.Length];
				for (int i = 0; i < source.Length; i++)
					destination[i] = source[i];
				return destination;
			}
		}
		/// <summary>
		/// Empties the lists without calling any hooks. Called alone, it leaves the mirrored
		/// entries in GlobalItems untouched.
		/// </summary>
		public void ClearList() {
			foreach (var current in m_NameListsByType)
				current.Clear();
		}
	} // DemandableItemTableBase

	//----------------------------------------------------------------------
	public class DemandableOptionsPage : DemandableItem {
		private string _Category;
		private string _PageName;
		private CodeRush.Core.UserLevel _Level;
		private bool _SupportsQuickSettings;
		/// <summary>
		/// The item name is the page type's FullName, and the other fields are copied so the page
		/// can be registered without loading it.
		/// </summary>
		internal DemandableOptionsPage(PlugInAssembly assembly, CodeRush.Core.OptionsPageType pageType) : base(assembly, DevExpress.CodeRush.Common.DemandType.OptionsPage, pageType.FullName) {
			_Category = pageType.Category;
			_PageName = pageType.PageName;
			_Level = pageType.Level;
			_SupportsQuickSettings = pageType.SupportsQuickSettings;
		}
		protected internal DemandableOptionsPage(PlugInAssembly assembly, XmlReader reader, string version) : base(assembly, reader, version) { }
		protected internal DemandableOptionsPage(PlugInAssembly assembly, DevExpress.CodeRush.Common.DemandType type, string name) : base(assembly, type, name) { }
		/// <summary>
		/// Elements are read in the order category, pagename, level, supportsquicksettings; level
		/// is parsed case-insensitively. A missing or unparsable supportsquicksettings value
		/// becomes false instead of failing the load.
		/// </summary>
		protected override void LoadData(XmlReader reader, string version) {
			_Category = reader.ReadElementString(@"category");
			_PageName = reader.ReadElementString(@"pagename");
			_Level = (CodeRush.Core.UserLevel)Enum.Parse(typeof(CodeRush.Core.UserLevel), reader.ReadElementString(@"level"), true);
			try {
				_SupportsQuickSettings = Boolean.Parse(reader.ReadElementString(@"supportsquicksettings"));
			} catch {
				_SupportsQuickSettings = false;
			}
		}
		protected override void StoreData(XmlWriter writer, string version) {
			writer.WriteElementString(@"category", _Category);
			writer.WriteElementString(@"pagename", _PageName);
			writer.WriteElementString(@"level", _Level.ToString());
			writer.WriteElementString(@"supportsquicksettings", _SupportsQuickSettings.ToString());
		}
		/// <summary>
		/// Registers the page using only the stored fields.
		/// </summary>
		public override void RegisterProxy() {
			CodeRush.Core.CodeRush.Options.Register(_Category, _PageName, _Level, _SupportsQuickSettings);
		}
	} // DemandableOptionsPage

	//----------------------------------------------------------------------
	public class DemandablePlugInExtension : DemandableItem {
		private string _ExtensionName;
		private string _Category;
		private string _DisplayName;
		private string _Description;
		private CodeRush.Core.PropertyStore _Properties;
		/// <summary>
		/// The item name is the extension's FullName. The property set is copied through
		/// GetProperties so it can be saved and handed to the proxy.
		/// </summary>
		internal DemandablePlugInExtension(PlugInAssembly assembly, CodeRush.Core.PlugInExtension extension) : base(assembly, DevExpress.CodeRush.Common.DemandType.PlugInExtension, extension.FullName) {
			_ExtensionName = extension.Name;
			_Category = extension.Category;
			_DisplayName = extension.DisplayName;
			_Description = extension.Description;
			_Properties = extension.GetProperties();
		}
		protected internal DemandablePlugInExtension(PlugInAssembly assembly, XmlReader reader, string version) : base(assembly, reader, version) { }
		protected internal DemandablePlugInExtension(PlugInAssembly assembly, DevExpress.CodeRush.Common.DemandType type, string name) : base(assembly, type, name) { }
		/// <summary>
		/// The properties element is optional. Each child element becomes a name/value pair, so
		/// &lt;properties&gt;&lt;a&gt;1&lt;/a&gt;&lt;b&gt;2&lt;/b&gt;&lt;/properties&gt; gives a=1
		/// and b=2. An empty &lt;properties/&gt; is consumed and leaves _Properties null.
		/// </summary>
		protected override void LoadData(XmlReader reader, string version) {
			_ExtensionName = reader.ReadElementString(@"extensionname");
			_Category = reader.ReadElementString(@"category");
			_DisplayName = reader.ReadElementString(@"displayname");
			_Description = reader.ReadElementString(@"description");
			if (reader.Name == @"properties") {
				if (!reader.IsEmptyElement) {
					_Properties = new CodeRush.Core.PropertyStore();
					reader.ReadStartElement(@"properties");
					// Reads child elements until the closing properties tag.
					while (reader.Name != @"properties" && reader.NodeType != XmlNodeType.EndElement) {
						string name = reader.Name;
						string value = reader.ReadElementString(name);
						_Properties.Add(name, value);
					}
					reader.ReadEndElement();
				} else
					reader.ReadStartElement(@"properties");
			}
		}
		protected override void StoreData(XmlWriter writer, string version) {
			writer.WriteElementString(@"extensionname", _ExtensionName);
			writer.WriteElementString(@"category", _Category);
			writer.WriteElementString(@"displayname", _DisplayName);
			writer.WriteElementString(@"description", _Description);
			// Property names are written as element names, so each must be a valid XML name.
			// Nothing is written when _Properties is null.
			if (_Properties != null) {
				writer.WriteStartElement(@"properties");
				foreach (string name in _Properties.Names)
					writer.WriteElementString(name, _Properties[name]);
				writer.WriteEndElement();
			}
		}
		public override void RegisterProxy() {
			CodeRush.Core.CodeRush.PlugInExtensions.RegisterProxy(_ExtensionName, _Category, _DisplayName, _Description, _Properties);
		}
		/// <summary>
		/// The product manager decides, from the extension name and the owning assembly's
		/// ProductModuleKey, whether this item is mirrored into GlobalItems and gets a proxy.
		/// </summary>
		protected internal override bool AddToGlobalItems {
			get {
				if (Assembly == null)
					return base.AddToGlobalItems;
				return DevExpress.CodeRush.Common.ProductManager.CanLoadExtension(_ExtensionName, Assembly.ProductModuleKey);
			}
		}
	} // DemandablePlugInExtension

	//----------------------------------------------------------------------
	public class DemandableTextCommand : DemandableItem {
		private string _Description;
		private bool _Visible;
		/// <summary>
		/// The item name is the command name.
		/// </summary>
		internal DemandableTextCommand(PlugInAssembly assembly, CodeRush.Core.TextCommand textCommand) : base(assembly, DevExpress.CodeRush.Common.DemandType.TextCommand, textCommand.CommandName) {
			_Description = textCommand.Description;
			_Visible = textCommand.Visible;
		}
		protected internal DemandableTextCommand(PlugInAssembly assembly, XmlReader reader, string version) : base(assembly, reader, version) { }
		protected internal DemandableTextCommand(PlugInAssembly assembly, DevExpress.CodeRush.Common.DemandType type, string name) : base(assembly, type, name) { }

		/// <summary>
		/// Unlike triggers_load, visible gets no fallback: Convert.ToBoolean throws on text other
		/// than a boolean, including an empty string.
		/// </summary>
		protected override void LoadData(XmlReader reader, string version) {
			_Description = reader.ReadElementString(@"description");
			_Visible = Convert.ToBoolean(reader.ReadElementString(@"visible"));
		}
		protected override void StoreData(XmlWriter writer, string version) {
			writer.WriteElementString(@"description", _Description);
			writer.WriteElementString(@"visible", Convert.ToString(_Visible));
		}
		protected CodeRush.Core.TextCommandProxy ConstructProxy() {
			CodeRush.Core.TextCommandProxy proxy = new CodeRush.Core.TextCommandProxy();
			proxy.CommandName = Name;
			proxy.Description = _Description;
			proxy.Visible = _Visible;
			return proxy;
		}
		public override void RegisterProxy() {
			CodeRush.Core.CodeRush.TextCommands.RegisterTextCommandProxy(ConstructProxy());
		}
	} // class DemandableTextCommand

	//----------------------------------------------------------------------
	public class DemandableToolWindow : DemandableItem {
		private Guid _Guid;
		private CodeRush.Core.TransparentBitmap _Glyph;
		private string _Title;
		private string _SubMenu;
		private int _ImageIndex;
		/// <summary>
		/// These defaults are replaced by both the window constructor and LoadData, so only the
		/// type/name constructor keeps them.
		/// </summary>
		private bool _AddMenuButton = true;
		private bool _RestoreOnStartUp = true;
		/// <summary>
		/// The item name is the window GUID in "B" format, for example
		/// "{00000000-0000-0000-0000-000000000000}", and LoadData parses the same format back.
		/// </summary>
		internal DemandableToolWindow(PlugInAssembly assembly, CodeRush.Core.ToolWindow window) : base(assembly, DevExpress.CodeRush.Common.DemandType.ToolWindow, window.Guid.ToString(@"B")) {
			_Guid = window.Guid;
			_Glyph = window.Image;
			_Title = window.Title;
			_SubMenu = window.SubMenu;
			_ImageIndex = window.ImageIndex;
			_AddMenuButton = window.AddMenuButton;
			_RestoreOnStartUp = window.RestoreOnStartUp;
		}
		protected internal DemandableToolWindow(PlugInAssembly assembly, XmlReader reader, string version) : base(assembly, reader, version) { }
		protected internal DemandableToolWindow(PlugInAssembly assembly, DevExpress.CodeRush.Common.DemandType type, string name) : base(assembly, type, name) { }
		protected override void LoadData(XmlReader reader, string version) {
			_Guid = new Guid(reader.ReadElementString(@"guid"));
			_Title = reader.ReadElementString(@"title");
			_SubMenu = reader.ReadElementString(@"submenu");
			_AddMenuButton = Convert.ToBoolean(reader.ReadElementString(@"addmenubutton"));
			_RestoreOnStartUp = Convert.ToBoolean(reader.ReadElementString(@"restoreonstartup"));
			// Empty or non-numeric text gives -1 instead of failing.
			if (!Int32.TryParse(reader.ReadElementString(@"imageindex"), out _ImageIndex))
				_ImageIndex = -1;
			// A glyph that is absent or cannot be decoded leaves the window without an image
			// instead of failing the load.
			try {
				Color transparentColor = DevExpress.CodeRush.Drawing.GraphicUtilities.StringToColor(reader.ReadElementString(@"glyphbackcolor"));
				Bitmap bitmap = DevExpress.CodeRush.Drawing.GraphicUtilities.ImageFromBase64String(reader.ReadElementString(@"glyph"));
				_Glyph = new CodeRush.Core.TransparentBitmap(bitmap, transparentColor);
			} catch {
				_Glyph = null;
			}
		}
		protected override void StoreData(XmlWriter writer, string version) {
			writer.WriteElementString(@"guid", _Guid.ToString(@"B"));
			writer.WriteElementString(@"title", _Title);
			writer.WriteElementString(@"submenu", _SubMenu);
			writer.WriteElementString(@"addmenubutton", _AddMenuButton.ToString());
			writer.WriteElementString(@"restoreonstartup", _RestoreOnStartUp.ToString());
			writer.WriteElementString(@"imageindex", _ImageIndex.ToString());
			// Without a glyph, both glyph elements are left out; LoadData then falls into its
			// catch branch and sets the glyph to null.
			if (_Glyph == null)
				return;
			writer.WriteElementString(@"glyphbackcolor", DevExpress.CodeRush.Drawing.GraphicUtilities.ColorToString(_Glyph.TransparentColor));
			writer.WriteElementString(@"glyph", DevExpress.CodeRush.Drawing.GraphicUtilities.ImageToBase64String(_Glyph.Bitmap));
		}
		public override void RegisterProxy() {
			CodeRush.Core.CodeRush.ToolWindows.Register(_Guid, _Glyph, _ImageIndex, _SubMenu, _Title, _AddMenuButton, _RestoreOnStartUp);
		}
	} // class DemandableToolWindow

	//----------------------------------------------------------------------
	public class DemandableViewPane : DemandableItem {
		private string _PaneID;
		/// <summary>
		/// The pane ID is used both as the item name and as the stored field.
		/// </summary>
		internal DemandableViewPane(PlugInAssembly assembly, CodeRush.Core.ViewPaneType paneType) : base(assembly, DevExpress.CodeRush.Common.DemandType.ViewPane, paneType.PaneID) {
			_PaneID = paneType.PaneID;
		}
		protected internal DemandableViewPane(PlugInAssembly assembly, XmlReader reader, string version) : base(assembly, reader, version) { }
		protected internal DemandableViewPane(PlugInAssembly assembly, DevExpress.CodeRush.Common.DemandType type, string name) : base(assembly, type, name) { }
		/// <summary>
		/// Reads the single paneID element that StoreData writes.
		/// </summary>
		protected override void LoadData(XmlReader reader, string version) {
			_PaneID = reader.ReadElementString(@"paneID");
		}
		protected override void StoreData(XmlWriter writer, string version) {
			writer.WriteElementString(@"paneID", _PaneID);
		}
		public override void RegisterProxy() {
			CodeRush.Core.CodeRush.ViewPane.Register(_PaneID);
		}
	} // class DemandableViewPane

	//----------------------------------------------------------------------
	public class GlobalDemandableItemTable : DemandableItemTableBase {
		/// <summary>
		/// Overrides none of the hooks, so adding or removing here never affects other tables.
		/// </summary>
		public GlobalDemandableItemTable() : base() { }
		/// <summary>
		/// Public access to AddItem, so the duplicate and null rules of the base class apply here
		/// too.
		/// </summary>
		public void Add(DemandableItem item) {
			AddItem(item);
		}
		public void Remove(DemandableItem item) {
			RemoveItem(item);
		}
	} // class GlobalDemandableItemTable
}
