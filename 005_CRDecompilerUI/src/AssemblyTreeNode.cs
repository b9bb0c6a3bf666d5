namespace CR_DecompilerUI {

	using System.Collections.Generic;

	using DevExpress.ZenmeRix.Decompiler;
	using DevExpress.ZenmeRix.MetaData;
	using DevExpress.CodeRush.StructuralParser;


	internal class AssemblyTreeNode : DetailsTreeNode {
		string _AssemblyPath;

		DetailsTreeNode _ReferencesNode;
		DetailsTreeNode _ResourcesNode;
		AssemblyItem _AssemblyItem;
		IAssemblyInfo _Assembly;

		public AssemblyTreeNode(AssemblyItem assemblyItem, string assemblyPath)
			: base(assemblyItem.AssemblyName, 82, new ChildCollector(AssemblyChildCollector)) {
			_AssemblyItem = assemblyItem;
			_Assembly = assemblyItem.Assembly;
			_AssemblyPath = assemblyPath;
			// Sorting stays off because the collector already puts References and Resources before
			// the sorted namespaces, and sorting the whole list would mix them in.
			SortChildren = false;
		}

		/// <summary>
		/// Yields nothing for a null node; otherwise one NamespaceTreeNode per descriptor, in the
		/// order the assembly item returns them.
		/// </summary>
		static IEnumerable<TreeNode> EnumerateNamespaces(AssemblyTreeNode assemblyTreeNode) {
			if (assemblyTreeNode == null) {
				yield break;
			}
			foreach (NamespaceDescriptor descriptor in assemblyTreeNode._AssemblyItem.EnumerateNamespaces()) {
				TreeNode node = new NamespaceTreeNode(descriptor, assemblyTreeNode._AssemblyItem);
				yield return node;
			}
		}
		/// <summary>
		/// Order is fixed: References, then Resources, each only when present, then namespaces
		/// sorted by TreeNodeComparer. Any node that is not an AssemblyTreeNode gets no children.
		/// </summary>
		static IEnumerable<TreeNode> AssemblyChildCollector(TreeNode info) {
			AssemblyTreeNode assemblyTreeNode = info as AssemblyTreeNode;
			if (assemblyTreeNode == null) {
				yield break;
			}
			if (assemblyTreeNode.ReferencesNode != null) {
				yield return assemblyTreeNode.ReferencesNode;
			}
			if (assemblyTreeNode.ResourcesNode != null) {
				yield return assemblyTreeNode.ResourcesNode;
			}
			List<TreeNode> sortedchildren = new List<TreeNode>(AssemblyTreeNode.EnumerateNamespaces(assemblyTreeNode));
			sortedchildren.Sort(new TreeNodeComparer());
			foreach (NamespaceTreeNode node in sortedchildren) {
				yield return node;
			}
		}
		DetailsTreeNode GetReferencesNode() {
			if (_ReferencesNode != null) {
				return _ReferencesNode;
			}
			// Only the first module's references are listed. With no modules, a null first module
			// or no references there is no References node, and because null is not stored, the
			// check runs again on every access.
			if (_Assembly.Modules == null || _Assembly.Modules.Length == 0) {
				return null;
			}
			IModuleInfo module = _Assembly.Modules[0];
			if (module == null) {
				return null;
			}
			IAssemblyReferenceInfo[] references = module.AssemblyReferences;
			if (references == null || references.Length == 0) {
				return null;
			}
			_ReferencesNode = new DetailsTreeNode("References", 82);
			_ReferencesNode.SetParent(this);
			foreach (IAssemblyReferenceInfo reference in references) {
				if (reference == null) {
					continue;
				}
				AssemblyReferenceTreeNode referenceNode = new AssemblyReferenceTreeNode(reference);
				_ReferencesNode.AddChild(referenceNode);
			}
			return _ReferencesNode;
		}
		DetailsTreeNode GetResourcesNode() {
			if (_ResourcesNode != null) {
				return _ResourcesNode;
			}
			IManifestResourceInfo[] resources = _Assembly.ManifestResources;
			if (resources == null || resources.Length == 0) {
				return null;
			}
			_ResourcesNode = new DetailsTreeNode("Resources", 87);
			_ResourcesNode.SetParent(this);
			foreach (IManifestResourceInfo resource in resources) {
				DetailsTreeNode resourceNode = new ResourceTreeNode(resource);
				_ResourcesNode.AddChild(resourceNode);
			}
			return _ResourcesNode;
		}

		protected override LanguageElement GetElement(ParserLanguageID languageID, InstructionProcessor processor, out ElementsCache cache) {
			cache = new ElementsCache();
			ElementList list = new ElementList();
			DevExpress.CodeRush.StructuralParser.Comment comment = new DevExpress.CodeRush.StructuralParser.Comment();
			// The header reads "Assembly " plus the name, then ", Version " plus the version's
			// string form.
			comment.Name = string.Format("Assembly {0}, Version {1}", _Assembly.Name, _Assembly.Version);
			list.AddNode(comment);
			foreach (ICustomAttributeInfo customAttribute in _Assembly.GetCustomAttributes(true)) {
				if (customAttribute == null) {
					continue;
				}
				LanguageElement attribute = MetaDataHelper.GetLanguageElement(customAttribute, languageID, cache);
				if (attribute != null) {
					list.AddNode(attribute);
				}
				// Each attribute element is recorded in the cache against the attribute's Method,
				// which maps the rendered element back to metadata.
				cache.Add(attribute, customAttribute.Method);
			}
			return list;
		}

		/// <summary>
		/// Passes this node rather than the parent, as the base does, because
		/// AssemblyChildCollector needs the assembly node itself.
		/// </summary>
		protected override IEnumerable<TreeNode> CallCollector() {
			if (_Collector == null) return null;
			return _Collector(this);
		}

		/// <summary>
		/// Once a group node is built it is kept; a null result is recomputed on the next read.
		/// </summary>
		protected DetailsTreeNode ReferencesNode { get { return _ReferencesNode ?? (_ReferencesNode = GetReferencesNode()); } }
		protected DetailsTreeNode ResourcesNode { get { return _ResourcesNode ?? (_ResourcesNode = GetResourcesNode()); } }
		internal AssemblyItem AssemblyItem { get { return _AssemblyItem; } }
		public override IAssemblyInfo Assembly { get { return _AssemblyItem.Assembly; } }
		public override string AssemblyPath { get { return _AssemblyPath; } }
		public override IMetaDataInfo Info { get { return _AssemblyItem.Assembly; } }

		/// <summary>
		/// Reloads before every enumeration, so namespace nodes are rebuilt each time while the
		/// stored group nodes are returned again.
		/// </summary>
		public override IEnumerable<TreeNode> Children {
			get {
				LoadChildren();
				return base.Children;
			}
		}

		public TreeNode FindTreeNode(IMetaDataInfo info) {
			return _AssemblyItem.FindTreeNode(info);
		}
		public IMetaDataInfo FindAppropriateInfo(IElement element) {
			return _AssemblyItem.FindAppropriateInfo(element);
		}
		internal IEnumerable<IDescriptor> CalculateTreeNodesPath(IMetaDataInfo info) {
			return _AssemblyItem.CalculateTreeNodesPath(info);
		}
	}
}
