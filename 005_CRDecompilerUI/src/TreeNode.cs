using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Decompiler;
using DevExpress.ZenmeRix.MetaData;

namespace CR_DecompilerUI {
	/// <summary>
	/// A node of the decompiler window's tree (an assembly, a namespace, a type, a member or a
	/// folder of them): its name, icon and children, the metadata it stands for, and the code
	/// element that the code browser shows for it.
	/// </summary>
	public abstract class TreeNode {
		protected TreeNode _Parent;

		public void SetParent(TreeNode parent) {
			_Parent = parent;
		}

		/// <summary>The element shown for the node in the language, with the map from its parts back to their metadata.</summary>
		protected abstract LanguageElement GetElement(ParserLanguageID languageID, InstructionProcessor processor, out ElementsCache cache);

		public LanguageElement GetLanguageElement(ParserLanguageID languageID, InstructionProcessor processor, out ElementsCache cache) {
			return GetElement(languageID, processor, out cache);
		}

		/// <summary>Makes the element the parent of the element's attribute sections, so that they are generated with it.</summary>
		protected static void SetAttributesParent(LanguageElement parent, IHasAttributes element) {
			LanguageElement member = element as LanguageElement;
			if (member == null || parent == null || element.Attributes == null)
				return;
			foreach (object attribute in element.Attributes) {
				LanguageElement attributeElement = attribute as LanguageElement;
				if (attributeElement != null && attributeElement.Parent == null)
					attributeElement.SetParent(member);
			}
		}

		/// <summary>Adds the member to the parent's nodes.</summary>
		protected static void AddMemberSurroundedIfNeed(LanguageElement parent, LanguageElement member) {
			if (parent == null || member == null)
				return;
			parent.AddNode(member);
		}

		public virtual void Clear() {
		}

		public virtual TreeNode FindChildByName(string name) {
			foreach (TreeNode child in Children)
				if (child != null && child.Name == name)
					return child;
			return null;
		}

		public TreeNode Parent { get { return _Parent; } }
		public abstract string Name { get; }
		public abstract string FullName { get; }
		public abstract int ImageIndex { get; }
		public abstract IEnumerable<TreeNode> Children { get; }
		public virtual IMetaDataInfo Info { get { return null; } }
		/// <summary>The assembly the node belongs to: its parent's.</summary>
		public virtual IAssemblyInfo Assembly { get { return _Parent == null ? null : _Parent.Assembly; } }
		/// <summary>The path of the assembly file the node belongs to: its parent's.</summary>
		public virtual string AssemblyPath { get { return _Parent == null ? null : _Parent.AssemblyPath; } }
	}
}
