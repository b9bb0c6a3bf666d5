/*
 * Shows one namespace of an assembly as a tree node whose children are that namespace's top-level
 * types. The types are found by matching namespace hash codes and skipping nested types, wrapped
 * in type nodes, sorted, and kept until Clear. The base class reaches them through a static
 * collector delegate. When asked for code, it builds a namespace element with a body-less
 * declaration for each non-module type, recording each declaration against its type info. The
 * unnamed namespace is shown as "-" and becomes a plain element list.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.Decompiler;

namespace CR_DecompilerUI {
	class NamespaceTreeNode : DetailsTreeNode {
		const string STR_DefaultNamespace = "-";
		const int NamespaceImageIndex = 80;
		string _Name;
		AssemblyItem _AssemblyItem;
		List<TreeNode> _Types;
		NamespaceDescriptor _NamespaceDescriptor;

		public NamespaceTreeNode(NamespaceDescriptor descriptor, AssemblyItem assemblyItem)
			: base(descriptor.Name, NamespaceImageIndex, new ChildCollector(NamespaceChildCollector)) {
			// The base receives the raw, possibly empty name, while this node shows "-";
			// GetElement relies on that marker to emit an ElementList instead of a Namespace.
			_Name = string.IsNullOrEmpty(descriptor.Name) ? STR_DefaultNamespace : descriptor.Name;
			_AssemblyItem = assemblyItem;
			_NamespaceDescriptor = descriptor;
			SortChildren = true;
		}
		static IEnumerable<TreeNode> EnumerateTypes(NamespaceTreeNode namespaceTreeNode) {
			if(namespaceTreeNode == null) yield break;
			AssemblyItem ai = namespaceTreeNode._AssemblyItem;
			if(ai == null || ai.Assembly == null) yield break;
			// Types are matched by namespace hash code, and any type whose parent token is not nil
			// is nested and skipped, so only top-level types appear here.
			int nsHashCode = namespaceTreeNode.Descriptor.NamespaceHashCode;
			foreach(TypeDescriptor td in ai.EnumerateTypes()) {
				if(td.NamespaceHashCode != nsHashCode) continue;
				if(!AssemblyItem.IsNilToken(td.ParentToken)) continue;
				ITypeInfo type = ai.Assembly.FindInfoByToken(td.Token) as ITypeInfo;
				if(type == null) continue;
				yield return new TypeTreeNode(type, td, ai);
			}
		}
		/// <summary>
		/// Static so it can be handed to the base constructor before the instance exists; it is
		/// called with this node as its argument.
		/// </summary>
		static IEnumerable<TreeNode> NamespaceChildCollector(TreeNode info) {
			NamespaceTreeNode nsTreeNode = info as NamespaceTreeNode;
			foreach(TreeNode child in nsTreeNode.GetTypes()) {
				yield return child;
			}
		}
		protected override IEnumerable<TreeNode> CallCollector() {
			if(_Collector == null)
				return null;
			return _Collector(this);
		}
		protected override LanguageElement GetElement(ParserLanguageID languageID, InstructionProcessor processor, out ElementsCache cache) {
			cache = new ElementsCache();
			LanguageElement nsElement;
			if (_Name == STR_DefaultNamespace)
				nsElement = new ElementList();
			else
				nsElement = new Namespace(_Name);
			foreach (var child in GetTypes()) {
				var childTypeNode = child as TypeTreeNode;
				if(childTypeNode == null) continue;
				if(childTypeNode.IsModuleClass) continue;
				var typeDeclaration = MetaDataHelper.GetTypeDeclaration(childTypeNode.Info as ITypeInfo, languageID, cache) as TypeDeclaration;
				if(typeDeclaration == null) continue;
				// Only the type signature is wanted at namespace level, so the body and trailing
				// semicolon are suppressed.
				typeDeclaration.GenerateCodeBlock = false;
				typeDeclaration.HasEndingSemicolon = false;
				SetAttributesParent(nsElement, typeDeclaration);
				AddMemberSurroundedIfNeed(nsElement, typeDeclaration);
				// Each emitted declaration is mapped to its type info so the resulting code can be
				// traced back to metadata.
				cache.Add(typeDeclaration, childTypeNode.Info);
			}
			return nsElement;
		}
		public override void Clear() {
			base.Clear();
			_Name = null;
			_AssemblyItem = null;
			if(_Types != null)
				_Types.Clear();
			_Types = null;
		}
		/// <summary>
		/// The list is built and sorted once, and the same instance is returned until Clear
		/// releases it.
		/// </summary>
		public List<TreeNode> GetTypes() {
			if(_Types != null)
				return _Types;
			_Types = new List<TreeNode>(EnumerateTypes(this));
			_Types.Sort(new TreeNodeComparer());
			return _Types;
		}
		public override string Name {
			get { return _Name; }
		}
		public override string FullName {
			get { return _Name; }
		}
		public override IEnumerable<TreeNode> Children {
			get {
				LoadChildren();
				return base.Children;
			}
		}
		public NamespaceDescriptor Descriptor {
			get { return _NamespaceDescriptor; }
			protected set { _NamespaceDescriptor = value; }
		}
	}

}
